/*
 * Extension methods for axes that seed the default unit conversion, motion profile and PID
 * settings, derive default step, distance and motion values, and wrap halt and power commands in
 * async waits. Initialization replaces an axis's configuration while holding
 * SubsystemModel.ConfigurationLock. The default getters scale from the unit denominator when units
 * are enabled, or from the raw resolution otherwise. The halt and power helpers issue a command,
 * then poll the axis state at 50 ms steps until it settles or a time limit passes, and can block
 * input to the main window meanwhile.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using log4net;
using RennoLix.KINGSTAR.Base.Class;
// extension methods must be defined in a top level static class
// log4net wil work with or without the namespace specified here

namespace KsTuning
{
  public static class AxisExtensions
  {
    private static ILog _logger =
      LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

    /// <summary>
    /// All settings are replaced while holding the configuration lock. The unit ratio starts as
    /// Resolution/360, or Resolution/1 when offline.
    /// </summary>
    public static void InitWithDefaultValues( this IAxis axis, bool isOffline = false )
    {
      lock ( SubsystemModel.ConfigurationLock )
      {
        axis.Unit = new UnitConversion
        {
          Numerator = axis.Resolution,
          Denominator = 360,
          Enable = true
        };
        if (isOffline) {
          axis.Unit.Denominator = 1;   
        }
        // The numbers tie together. An acceleration of 36000 reaches the 3600 maximum velocity in
        // 0.1 s, and a jerk of 3600000 reaches that acceleration in 0.01 s.
        axis.MotionProfile = new MotionProfile( MotionProfileType.Trapezoidal, 3600 )
                               {
                                 MinimumVelocity = 0,
                                 MaximumVelocity = 3600,
                                 Acceleration = 360*100, // 0.1 s * maximum vel @360
                                 Deceleration = 360 * 100,
                                 Jerk = 360 * 10000, // 0.01s * accel
                                 Jolt = 0
                               }; // avoid divide by 0
        axis.VelocityPid = GetDefaultVelPid();
        axis.TorquePid = GetDefaultTorPid( axis );

        // This runs after both PIDs are assigned, so it overrides the feedback delays that the
        // default PIDs carry. It applies only to a simulated axis that is not offline.
        if ( axis.IsSimulated() && ( axis.SlaveState != EcatState.Offline ) )
        {
          axis.VelocityPid.FeedbackDelay = 0;
          axis.TorquePid.FeedbackDelay = 0;
        }
      }
    }

    /// <summary>
    /// The gains and limits are fixed, and the Pid is built with a null Axis and the false flag. By
    /// contrast, GetDefaultTorPid passes the real axis and true.
    /// </summary>
    public static Pid GetDefaultVelPid()
    {
      return new Pid( default( Axis ), false )
               {
                 // From KsTuning 2.0
                 FeedbackDelay = 3,
                 ProportionalGain = 1,
                 IntegralGain = 0,
                 IntegralErrorLimit = 0,
                 DerivativeGain = 0,
                 VelocityFeedforwardGain = 1,
                 AccelerationFeedforwardGain = 0.003,
                 DecelerationFeedforwardGain = 0.003,
                 JerkFeedforwardGain = 0,
                 ReducedGainDelay = 0.2,
                 ReducedGainFactor = 0.1,
                 IntegralGainReducedOnly = false,
                 DerivativeUseInternalPosition = false,
                 // added to ease motion done state considering 3 mdeg per mm of squiggle model                       
                 InTargetErrorLimit = 3, // KS2.0 was 1
                 PositionLagErrorLimit = 360, // KS 2.0 was 540
                 // limit added per disscussion and to avoid excessive motor heating
                 MaximumOutput = 5000 // 2.5/5A legacy max
               };
    }

    public static Pid GetDefaultTorPid( IAxis axis )
    {
      return new Pid( axis, true );
    }

    /// <summary>
    /// The halt command is started without awaiting it. Completion is judged by polling for the
    /// axis to stop, for up to 1 s with the UI disabled. Deceleration and jerk come from the
    /// profile-dependent defaults below.
    /// </summary>
    public static async Task Halt( this IAxisModel axis )
    {
      _logger.Info( "Halt start" );

      var motionHalt = new MotionHalt( axis.InternalOnlineAxis )
      {
        Deceleration = axis.GetDefaultDeceleration(),
        Jerk = axis.GetDefaultJerk(),
      };
      motionHalt.RunCommandAsync();
      await axis.WaitForStop( true );
    }

    /// <summary>
    /// The limit is picked per control mode, and the comparison is strict. With a limit of 3 and a
    /// target of 100, an actual position of 102.9 counts as in target, but 103 does not. Any other
    /// mode throws.
    /// </summary>
    public static bool InTargetPosition( this IAxisModel axis )
    {
      double inTargetErrorLimit;
      switch ( axis.ControlMode )
      {
        case ControlMode.PositionTorque:
        case ControlMode.Sync:
          inTargetErrorLimit = axis.TorquePid.InTargetErrorLimit;
          break;
        case ControlMode.Position:
        case ControlMode.Pulse:
          inTargetErrorLimit = axis.VelocityPid.InTargetErrorLimit;
          break;
        default:
          throw new Exception( String.Format( "Control mode {0} is not supported", axis.ControlMode ) );
      }

      return Math.Abs( axis.Live.ActualPosition - axis.Live.TargetPosition ) < inTargetErrorLimit;
    }

    /// <summary>
    /// This polls at most 20 times, 50 ms apart, and returns as soon as the state is not moving. A
    /// timeout only logs a warning and throws nothing.
    /// </summary>
    private static async Task WaitForStop( this IAxis axis )
    {
      _logger.Info( "WaitForStop start" );
      const int timeLimit = 1000;
      const int stepTime = 50;
      var waitTime = timeLimit;
      while ( waitTime > 0 )
      {
        if ( !axis.State.IsMoving() )
          break;

        await Task.Delay( stepTime );
        waitTime -= stepTime;
      }
      if ( waitTime <= 0 )
        _logger.Warn( String.Format( "WaitForStop timeout ({0} milliseconds)", timeLimit ) );
      _logger.Info( "WaitForStop end" );
    }

    /// <summary>
    /// When disableUi is true, the wait runs through UiHelper.DisableHitTestAndInvoke so the UI
    /// ignores input until it finishes.
    /// </summary>
    public static async Task WaitForStop( this IAxis axis, bool disableUi )
    {
      if ( !disableUi )
      {
        await axis.WaitForStop();
        return;
      }

      await UiHelper.DisableHitTestAndInvoke( async() => await axis.WaitForStop() );
    }

    /// <summary>
    /// PowerAsync is fired without awaiting. The wait happens on a thread-pool thread that sleeps
    /// 50 ms between checks of PowerOn, for up to 3000 ms. Timing out only logs.
    /// </summary>
    public static async Task PowerAsync2( this IAxis axis, bool enable, bool enablePositive, bool enableNegative )
    {
      axis.PowerAsync( enable, enablePositive, enableNegative );
      await Task.Run( () =>
                      {
                        const int timeLimit = 3000;
                        const int stepTime = 50;
                        var waitTime = timeLimit;
                        while ( waitTime > 0 )
                        {
                          if ( axis.PowerOn == enable )
                            break;
                          System.Threading.Thread.Sleep( stepTime );
                          waitTime -= stepTime;
                        }

                        if ( waitTime <= 0 )
                          _logger.Warn( "PowerAsync2 wait exceed 3 second limit" );
                      } );
    }

    /// <summary>
    /// Input to the main window is blocked while the power change is awaited, and restored
    /// afterwards.
    /// </summary>
    public static async Task PowerAsyncWithHitTestDisabled( this IAxis axis, bool enable, bool enablePositive, bool enableNegative )
    {
      Locator.MainWindow.IsHitTestVisible = false;
      await axis.PowerAsync2( enable, enablePositive, enableNegative );
      Locator.MainWindow.IsHitTestVisible = true;
    }

    // following used for UI step/distance
    public static double GetDefaultStepDistance( this IAxis axis, CycleTime cycleTime )
    {
      // The step is 5.5% of one unit span, so a denominator of 360 gives 19.8.
      if ( axis.Unit.Enable )
        return axis.Unit.Denominator * 0.055;
      return axis.Resolution * 0.055;      
    }

    public static double GetDefaultDistance( this IAxis axis )
    {
      // One full denominator, or the raw resolution when units are off.
      if ( axis.Unit.Enable )
        return axis.Unit.Denominator;
      return axis.Resolution;
    }

    public static double GetDefaultVelocity( this IAxis axis )
    {
      // This is the same value as GetDefaultDistance, for example 360 per second with the default
      // units.
      if ( axis.Unit.Enable )
        return axis.Unit.Denominator;
      return axis.Resolution;
    }

    public static double GetDefaultAcceleration( this IAxis axis, double? velocity = null )
    {
      // A trapezoidal profile takes ten times the velocity, so 360 gives 3600. Other profile types
      // get a fixed 0.1.
      if ( axis.MotionProfile.Type == MotionProfileType.Trapezoidal )
        return ( velocity ?? axis.GetDefaultVelocity() ) * 10;
      return 0.1;
    }

    public static double GetDefaultDeceleration( this IAxis axis, double? velocity = null )
    {
      // Deceleration mirrors acceleration exactly.
      if ( axis.MotionProfile.Type == MotionProfileType.Trapezoidal )
        return ( velocity ?? axis.GetDefaultVelocity() ) * 10;
      return 0.1;
    }

    public static double GetDefaultJerk( this IAxis axis, double? velocity = null )
    {
      // A trapezoidal profile takes 1000 times the velocity, so 360 gives 360000.
      if ( axis.MotionProfile.Type == MotionProfileType.Trapezoidal )
        return ( velocity ?? axis.GetDefaultVelocity() ) * 1000;

      // avoid div by zero when using // motionProfile.Jolt / motionProfile.Acceleration when Trapezoidal
      return 0.01;
    }

    public static double GetDefaultJolt( this IAxis axis )
    {
      // Jolt reuses the jerk default.
      return axis.GetDefaultJerk();
    }

    public static async Task PowerOffandInvoke( this IAxis axis, Action action, bool restorePowerStatus, bool bockUIWhenInvoking )
    {
      if ( bockUIWhenInvoking )
        Locator.MainWindow.IsHitTestVisible = false;

      // The power state is captured before anything changes, so the restore step follows the
      // original state. If the axis started powered off, it stays off.
      var poweredOn = axis.PowerOn;
      try
      {
        if ( axis.PowerOn == true ) 
          await axis.PowerAsync( false, false, false ); 

        action.Invoke();

        // The restore always enables both directions, whatever flags were in use before.
        if ( restorePowerStatus & poweredOn )
          await axis.PowerAsync( true, true, true );
      }
      finally
      {
        // A failed power call or action leaves the power as it is; the window is unblocked either way.
        if ( bockUIWhenInvoking )
          Locator.MainWindow.IsHitTestVisible = true;
      }
    }
  }
}
