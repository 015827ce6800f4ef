/*
 * Nine log sources, implicitly numbered by declaration order from 0 (logEthercat) to 8 (logUser).
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public enum KsLogSource
  {
    logEthercat,

    logAxis,

    logGroup,

    logInput,

    logOutput,

    logSlave,

    logModule,

    logCam,

    logUser,
  };
}
