/*
 * Runs a command-line tool that starts, stops or checks four layers: the real-time subsystem, a
 * KINGSTAR subsystem instance, the PLC runtime process and the PLC OPC UA server. Program.Execute
 * matches the first argument, has ParameterParser check the options after it, and routes to
 * RtxHelper, KingStarInvoker and KingStarHelper, PlcHelper or OpcUaHelper; the ExitCode returned
 * becomes the process exit code. The layers depend on each other. Starting the PLC first starts
 * KINGSTAR instance 0, which starts the real-time subsystem if needed, and may then start the OPC
 * UA server. Stopping instance 0 first stops the PLC, which first kills the OPC UA server.
 * Failures are printed through ErrorPrinter and returned as codes instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.RTAPI.Threading;
using KsLanguage;

namespace KINGSTAR
{
	/// <summary>
	/// Holds one accepted option: for a flag, Value is the flag's own argument text; for a value
	/// option, it is the argument that follows it.
	/// </summary>
	public class CmdParameterInfo
	{
		public CmdParameter Parameter { get; }

		public string Value { get; }

		public CmdParameterInfo(CmdParameter parameter, string value)
		{
			Parameter = parameter;
			Value = value;
		}
	}

	/// <summary>
	/// Read by ParameterParser on CmdParameter members: IsFlag true means the option takes no
	/// value, so the next argument is not consumed.
	/// </summary>
	public sealed class CmdParamTypeAttribute : Attribute
	{
		public bool IsFlag { get; }

		public CmdParamTypeAttribute(bool isFlag)
		{
			IsFlag = isFlag;
		}
	}

	internal static class ErrorPrinter
	{
		public static void WriteLine(string error)
		{
			Console.WriteLine(LAN.ERROR_CAPITAL_WITH_COLON + " " + error);
		}

		public static void WriteLine(Exception ex)
		{
			// An AggregateException is printed through ToString so that its inner exceptions are
			// shown; any other exception prints only its Message.
			WriteLine((ex is AggregateException) ? ex.ToString() : ex.Message);
		}

		public static void WriteLineForInvalidParameter(string invalidParameter)
		{
			WriteLine("Invalid parameter: " + invalidParameter);
		}
	}

	internal class KingStarHelper : IKingStarHelper
	{
		/// <summary>
		/// Starts the real-time subsystem if it is down, then creates the Api for the instance. A
		/// null idealProcessor is filled from the registry affinity for that instance. The returned
		/// Api is null only when the subsystem start failed; on a Create error it is still returned
		/// along with KS_START_FAILED.
		/// </summary>
		public (ExitCode, IApi) StartKsSubsystem(int instance, int? idealProcessor = null)
		{
			if (!RtxHelper.SubsystemStarted)
			{
				ExitCode startCode = RtxHelper.StartSubsystem();
				// Any nonzero code is treated as a failure and passed up unchanged.
				if (startCode != 0)
				{
					return (startCode, null);
				}
			}
			if (!idealProcessor.HasValue)
			{
				idealProcessor = RennoLix.KINGSTAR.AppCore.RegistryHelper.GetAffinity(instance);
			}
			Api api = new Api();
			KsError error = api.Create(instance, idealProcessor.Value);
			if (error != KsError.errNoError)
			{
				ErrorPrinter.WriteLine(TranslationHelper.ToTranslation(error));
				return (ExitCode.KS_START_FAILED, api);
			}
			return (ExitCode.SUCCESS, api);
		}

		/// <summary>
		/// Instance 0 is tied to the PLC, so the PLC is stopped first and its error code ends the
		/// stop. If no one holds the instance mutex, there is nothing to stop. Otherwise the method
		/// obtains an Api through StartKsSubsystem, calls Destroy on it, and waits for the mutex to
		/// be released.
		/// </summary>
		public ExitCode StopKsSubsystem(int instance)
		{
			if (instance == 0)
			{
				ExitCode plcCode = PlcHelper.StopPlc();
				if (plcCode != 0)
				{
					return plcCode;
				}
			}
			if (!CheckIfKsMutexOccupied(instance))
			{
				return ExitCode.SUCCESS;
			}
			(ExitCode, IApi) startResult = StartKsSubsystem(instance);
			ExitCode startCode = startResult.Item1;
			IApi api = startResult.Item2;
			if (startCode != 0)
			{
				return startCode;
			}
			KsError error = api.Destroy();
			if (error != KsError.errNoError)
			{
				ErrorPrinter.WriteLine(TranslationHelper.ToTranslation(error));
				return ExitCode.KS_STOP_FAILED;
			}
			// Polls up to 10 times at 50 ms each, about 500 ms in all.
			for (int i = 0; i < 10; i++)
			{
				Thread.Sleep(50);
				if (!CheckIfKsMutexOccupied(instance))
				{
					break;
				}
			}
			// Checks again after the loop, so a mutex that is still held after the polls is
			// reported as a timeout.
			if (CheckIfKsMutexOccupied(instance))
			{
				ErrorPrinter.WriteLine(LAN.OPERATION_TIMED_OUT);
				return ExitCode.KS_STOP_FAILED;
			}
			return ExitCode.SUCCESS;
		}

		/// <summary>
		/// Any exception from the mutex probe becomes OPERATION_FAILED with a null state.
		/// </summary>
		public (ExitCode, bool?) CheckStarted(int instance)
		{
			try
			{
				return (ExitCode.SUCCESS, CheckIfKsMutexOccupied(instance));
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return (ExitCode.OPERATION_FAILED, null);
			}
		}

		/// <summary>
		/// Treats the instance as running when its named real-time mutex is held elsewhere.
		/// WaitOne(0) probes without blocking. If the probe acquires the mutex, it is released at
		/// once and the result is false. When the real-time subsystem is down, false is returned
		/// without touching RTX objects.
		/// </summary>
		private bool CheckIfKsMutexOccupied(int instance)
		{
			if (!RtxHelper.SubsystemStarted)
			{
				return false;
			}
			RTMutex mutex = new RTMutex(false, AppConstants.GetKsMutexName(instance));
			bool acquired = mutex.WaitOne(0);
			if (acquired)
			{
				mutex.ReleaseMutex();
			}
			mutex.Close();
			mutex.Dispose();
			return !acquired;
		}
	}

	/// <summary>
	/// Parses each KINGSTAR command's options and hands the work to the injected IKingStarHelper,
	/// so Execute can be driven with other implementations.
	/// </summary>
	public class KingStarInvoker : IKingStarInvoker
	{
		private readonly IKingStarHelper kingStarHelper;

		public KingStarInvoker(IKingStarHelper kingStarHelper)
		{
			this.kingStarHelper = kingStarHelper;
		}

		/// <summary>
		/// Accepts only -instanceid and -idealprocessor. For example, "start-kingstarsubsystem
		/// -instanceid 2 -idealprocessor 3" gives instance 2 on processor 3. With no options,
		/// instance 0 is used and the processor comes from the registry.
		/// </summary>
		public ExitCode InvokeStart(params string[] args)
		{
			(ExitCode, IEnumerable<CmdParameterInfo>) parseResult = ParameterParser.ParseParameters(args, CmdParameter.instanceid, CmdParameter.idealprocessor);
			ExitCode parseCode = parseResult.Item1;
			IEnumerable<CmdParameterInfo> parameters = parseResult.Item2;
			if (parseCode != 0)
			{
				return parseCode;
			}
			(bool, int) instanceParamValue = GetInstanceParamValue(parameters);
			bool instanceValid = instanceParamValue.Item1;
			int instance = instanceParamValue.Item2;
			if (!instanceValid)
			{
				return ExitCode.NOT_A_VALID_COMMAND;
			}
			(bool, int?) idealProcessorParamValue = GetIdealProcessorParamValue(parameters);
			bool idealProcessorValid = idealProcessorParamValue.Item1;
			int? idealProcessor = idealProcessorParamValue.Item2;
			if (!idealProcessorValid)
			{
				return ExitCode.NOT_A_VALID_COMMAND;
			}
			return kingStarHelper.StartKsSubsystem(instance, idealProcessor).Item1;
		}

		/// <summary>
		/// Accepts only -instanceid; without it, instance 0 is stopped.
		/// </summary>
		public ExitCode InvokeStop(params string[] args)
		{
			(ExitCode, IEnumerable<CmdParameterInfo>) parseResult = ParameterParser.ParseParameters(args, CmdParameter.instanceid);
			ExitCode parseCode = parseResult.Item1;
			IEnumerable<CmdParameterInfo> parameters = parseResult.Item2;
			if (parseCode != 0)
			{
				return parseCode;
			}
			(bool, int) instanceParamValue = GetInstanceParamValue(parameters);
			bool instanceValid = instanceParamValue.Item1;
			int instance = instanceParamValue.Item2;
			if (!instanceValid)
			{
				return ExitCode.NOT_A_VALID_COMMAND;
			}
			return kingStarHelper.StopKsSubsystem(instance);
		}

		/// <summary>
		/// On a parse or value error the state is null; otherwise the helper's result is passed
		/// through.
		/// </summary>
		public (ExitCode, bool?) CheckStarted(params string[] args)
		{
			(ExitCode, IEnumerable<CmdParameterInfo>) parseResult = ParameterParser.ParseParameters(args, CmdParameter.instanceid);
			ExitCode parseCode = parseResult.Item1;
			IEnumerable<CmdParameterInfo> parameters = parseResult.Item2;
			if (parseCode != 0)
			{
				return (parseCode, null);
			}
			(bool, int) instanceParamValue = GetInstanceParamValue(parameters);
			bool instanceValid = instanceParamValue.Item1;
			int instance = instanceParamValue.Item2;
			if (!instanceValid)
			{
				return (ExitCode.NOT_A_VALID_COMMAND, null);
			}
			return kingStarHelper.CheckStarted(instance);
		}

		/// <summary>
		/// A missing option means instance 0 and is valid. A non-integer such as "abc" prints an
		/// error and returns false.
		/// </summary>
		private static (bool, int) GetInstanceParamValue(IEnumerable<CmdParameterInfo> parameters)
		{
			string value = parameters.FirstOrDefault((CmdParameterInfo s) => s.Parameter == CmdParameter.instanceid)?.Value;
			if (value == null)
			{
				return (true, 0);
			}
			if (int.TryParse(value, out var result))
			{
				return (true, result);
			}
			ErrorPrinter.WriteLine(string.Format(LAN.NOT_VALID_FOR_INSTANCEID, value));
			return (false, 0);
		}

		/// <summary>
		/// A missing option returns null, which tells StartKsSubsystem to read the registry
		/// affinity. On a parse failure the 0 is never used, because callers stop on false.
		/// </summary>
		private static (bool, int?) GetIdealProcessorParamValue(IEnumerable<CmdParameterInfo> parameters)
		{
			string value = parameters.FirstOrDefault((CmdParameterInfo s) => s.Parameter == CmdParameter.idealprocessor)?.Value;
			if (value == null)
			{
				return (true, null);
			}
			if (int.TryParse(value, out var result))
			{
				return (true, result);
			}
			ErrorPrinter.WriteLine(string.Format(LAN.NOT_VALID_FOR_IDEALPROCESSOR, value));
			return (false, 0);
		}
	}

	/// <summary>
	/// A license read failure does not throw: the error is printed and a default LicenseInfo is
	/// used.
	/// </summary>
	public class LicenseInfoOwner : ILicenseInfoOwner
	{
		public LicenseInfo LicenseInfo { get; }

		public LicenseInfoOwner()
		{
			try
			{
				LicenseInfo = RtLicenseGetter.GetValidLicenseInfo();
			}
			catch (Exception ex)
			{
				LicenseInfo = new LicenseInfo();
				ErrorPrinter.WriteLine(ex);
			}
		}
	}

	internal static class OpcUaHelper
	{
		/// <summary>
		/// The PLC is started before the server. If StartPlc already launched the server because of
		/// the registry setting, StartOpcUaCore finds it running and returns SUCCESS without a
		/// second launch.
		/// </summary>
		public static ExitCode StartOpcUa()
		{
			try
			{
				ExitCode plcCode = PlcHelper.StartPlc();
				if (plcCode != 0)
				{
					return plcCode;
				}
				return StartOpcUaCore();
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return ExitCode.OPCUA_START_FAILED;
			}
		}

		/// <summary>
		/// Launches the server hidden, with the PLC bin folder as working directory, unless a
		/// matching process already exists.
		/// </summary>
		private static ExitCode StartOpcUaCore()
		{
			if (IsOpcUaExists())
			{
				return ExitCode.SUCCESS;
			}
			System.Diagnostics.Process.Start(new ProcessStartInfo
			{
				FileName = KsRuntimeConstants.OPC_UA_SERVER_PATH,
				WorkingDirectory = KsRuntimeConstants.PLC_Bin_Dir,
				WindowStyle = ProcessWindowStyle.Hidden
			});
			// Polls every 100 ms, with at most 60 sleeps (about 6 seconds), until the process
			// shows up.
			int attempts;
			for (attempts = 0; !IsOpcUaExists() && attempts < 60; attempts++)
			{
				Thread.Sleep(100);
			}
			if (attempts == 60)
			{
				ErrorPrinter.WriteLine(LAN.OPERATION_TIMED_OUT);
				return ExitCode.OPCUA_START_FAILED;
			}
			return ExitCode.SUCCESS;
		}

		/// <summary>
		/// Kills every process named exactly AlOPCUAServer; when none is running, this succeeds.
		/// The first Kill that throws ends the loop with OPCUA_STOP_FAILED.
		/// </summary>
		internal static ExitCode StopOpcUa()
		{
			try
			{
				System.Diagnostics.Process[] processesByName = System.Diagnostics.Process.GetProcessesByName("AlOPCUAServer");
				for (int i = 0; i < processesByName.Length; i++)
				{
					processesByName[i].Kill();
				}
				return ExitCode.SUCCESS;
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return ExitCode.OPCUA_STOP_FAILED;
			}
		}

		/// <summary>
		/// Matches any process whose name contains the server name, which is looser than the
		/// exact-name lookup in StopOpcUa.
		/// </summary>
		private static bool IsOpcUaExists()
		{
			return System.Diagnostics.Process.GetProcesses().Any((System.Diagnostics.Process s) => HasName(s, "AlOPCUAServer"));
		}

		/// <summary>A process that ends while the list is read has no name any more, and is not the one looked for.</summary>
		private static bool HasName(System.Diagnostics.Process process, string name)
		{
			try
			{
				return process.ProcessName.Contains(name);
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		internal static (ExitCode, bool?) CheckStarted()
		{
			try
			{
				return (ExitCode.SUCCESS, IsOpcUaExists());
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return (ExitCode.OPERATION_FAILED, null);
			}
		}
	}

	/// <summary>
	/// args[0] is the command name, so parsing starts at index 1. An argument that is not a known
	/// option, not in allowedParameters, or a repeat of one already accepted ends parsing with
	/// NOT_A_VALID_COMMAND and the options gathered so far. When allowedParameters is empty, any
	/// extra argument fails.
	/// </summary>
	public static class ParameterParser
	{
		public static (ExitCode, IEnumerable<CmdParameterInfo>) ParseParameters(string[] args, params CmdParameter[] allowedParameters)
		{
			List<CmdParameterInfo> validParams = new List<CmdParameterInfo>();
			for (int i = 1; i < args.Length; i++)
			{
				if (!ParseCmdParameter(args[i], out var paramType) || !allowedParameters.Contains(paramType) || validParams.Any((CmdParameterInfo s) => s.Parameter == paramType))
				{
					var (exitCode, reportedParams) = ReportError(args[i], validParams);
					return (exitCode, reportedParams);
				}
				if (EnumHelper.GetAttributeOfType<CmdParamTypeAttribute>(paramType).IsFlag)
				{
					validParams.Add(new CmdParameterInfo(paramType, args[i]));
				}
				else
				{
					// A value option given as the last argument has no value. For example,
					// "stop-kingstarsubsystem -instanceid" fails here with i = 1 and Length - 1 =
					// 1.
					if (i >= args.Length - 1)
					{
						var (missingValueCode, reportedParamsForMissingValue) = ReportError(args[i], validParams);
						return (missingValueCode, reportedParamsForMissingValue);
					}
					validParams.Add(new CmdParameterInfo(paramType, args[i + 1]));
					// Skips the consumed value. In "x -instanceid 2", i goes from 1 to 2 here,
					// then to 3 in the loop, which ends it.
					i++;
				}
			}
			return (ExitCode.SUCCESS, validParams);
		}

		private static (ExitCode, List<CmdParameterInfo>) ReportError(string arg, List<CmdParameterInfo> validParams)
		{
			ErrorPrinter.WriteLineForInvalidParameter(arg);
			return (ExitCode.NOT_A_VALID_COMMAND, validParams);
		}

		/// <summary>
		/// Drops the first character whatever it is, so "-instanceid" and "/InstanceId" both become
		/// "instanceid". Lowercasing means the enum member names must be lowercase to match.
		/// </summary>
		private static bool ParseCmdParameter(string argument, out CmdParameter paramType)
		{
			return Enum.TryParse<CmdParameter>(argument.ToLower().Substring(1), out paramType);
		}
	}

	/// <summary>
	/// The static constructor builds the shared lock, control subsystem, network, async operator
	/// and stopper once per process. The starter is created only on the first StartPlc, so stopping
	/// or checking never loads the license.
	/// </summary>
	internal static class PlcHelper
	{
		private static IPlcStarter _plcStarter;

		private static readonly IPlcStopper _plcStopper;

		private static readonly RtApiLock _rtApiLock;

		private static readonly RtControlSubsystem _rtControlSubsystem;

		private static readonly RtNetwork _rtNetwork;

		private static readonly RtAsyncOperator _rtAsyncOperator;

		private static readonly LicenseInfoOwner _licenseInfoOwner;

		static PlcHelper()
		{
			_rtApiLock = new RtApiLock();
			_rtControlSubsystem = new RtControlSubsystem(_rtApiLock);
			_rtNetwork = new RtNetwork(_rtApiLock);
			_rtAsyncOperator = new RtAsyncOperator(_rtControlSubsystem, _rtNetwork);
			_plcStopper = new PlcStopper(_rtNetwork);
		}

		private static void CreateStarterIfNotExist()
		{
			if (_plcStarter != null)
			{
				return;
			}
			LicenseInfoOwner licenseInfoOwner = new LicenseInfoOwner();
			_plcStarter = new PlcStarter(_rtAsyncOperator, _rtNetwork, licenseInfoOwner);
		}

		/// <summary>
		/// Runs in order: create the starter, start KINGSTAR instance 0 (and with it the real-time
		/// subsystem), skip the start if the PLC process already runs, start it, then start the OPC
		/// UA server if the registry asks for it. Any exception, including one raised from waiting
		/// on the start task, becomes PLC_START_FAILED.
		/// </summary>
		public static ExitCode StartPlc()
		{
			try
			{
				CreateStarterIfNotExist();
				ExitCode ksCode = new KingStarHelper().StartKsSubsystem(0).Item1;
				if (ksCode != 0)
				{
					return ksCode;
				}
				if (IsLLexecExists())
				{
					return ExitCode.SUCCESS;
				}
				// Blocks on the start task. A null or empty string means success; any other string
				// is the error text to print.
				string result = _plcStarter.Start(IsLLexecExists, null).Result;
				if (!string.IsNullOrEmpty(result))
				{
					ErrorPrinter.WriteLine(result);
					return ExitCode.PLC_START_FAILED;
				}
				if (RennoLix.KINGSTAR.AppCore.RegistryHelper.IsStartOpcUaWithPlcRegExists())
				{
					return OpcUaHelper.StartOpcUa();
				}
				return ExitCode.SUCCESS;
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return ExitCode.PLC_START_FAILED;
			}
		}

		/// <summary>
		/// Kills the OPC UA server before the PLC. If the PLC process is not found, the stop
		/// succeeds without calling the stopper.
		/// </summary>
		public static ExitCode StopPlc()
		{
			try
			{
				ExitCode opcUaCode = OpcUaHelper.StopOpcUa();
				if (opcUaCode != 0)
				{
					return opcUaCode;
				}
				if (!IsLLexecExists())
				{
					return ExitCode.SUCCESS;
				}
				// Blocks on the stop task. A non-empty result string is treated as the error text.
				string result = _plcStopper.Stop(IsLLexecExists, null).Result;
				if (!string.IsNullOrEmpty(result))
				{
					ErrorPrinter.WriteLine(result);
					return ExitCode.PLC_STOP_FAILED;
				}
				return ExitCode.SUCCESS;
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return ExitCode.PLC_STOP_FAILED;
			}
		}

		/// <summary>
		/// Looks for the PLC runtime among real-time processes by substring of the name. When the
		/// real-time subsystem is down, false is returned without enumerating.
		/// </summary>
		private static bool IsLLexecExists()
		{
			if (RtxHelper.SubsystemStarted)
			{
				return (from s in RTProcess.EnumerateProcesses()
					select s?.ProcessName).Any((string s) => s.Contains("LLExec_RTX64.rtss"));
			}
			return false;
		}

		internal static (ExitCode, bool?) CheckStarted()
		{
			try
			{
				return (ExitCode.SUCCESS, IsLLexecExists());
			}
			catch (Exception ex)
			{
				ErrorPrinter.WriteLine(ex);
				return (ExitCode.OPERATION_FAILED, null);
			}
		}
	}

	/// <summary>
	/// When UnitTest is true, commands still parse and check their options but skip the real action
	/// and return SUCCESS. The KINGSTAR start and stop commands are the exception: they always go
	/// through the injected invoker.
	/// </summary>
	public static class Program
	{
		public static bool UnitTest = false;

		private static int Main(string[] args)
		{
			// The ExitCode value is cast to int and becomes the process exit code.
			return (int)Execute(new KingStarInvoker(new KingStarHelper()), args);
		}

		/// <summary>
		/// Sets the language to English on each call. With no arguments, help is printed and
		/// SUCCESS returned. The command name is matched in lowercase, so any casing works.
		/// Commands parsed with no allowed parameters reject any extra argument.
		/// </summary>
		public static ExitCode Execute(IKingStarInvoker kingStarInvoker, params string[] args)
		{
			LanManager.Initialize(LanManager.SupportedLanguages.en_us);
			if (args.Count() == 0)
			{
				PrintHelp();
				return ExitCode.SUCCESS;
			}
			switch (args[0].ToLower())
			{
			default:
				ErrorPrinter.WriteLine(string.Format(LAN.NOT_A_VALID_COMMAND, args[0]));
				return ExitCode.NOT_A_VALID_COMMAND;
			case "-help":
			case "/help":
			case "-?":
			case "/?":
				PrintHelp();
				return ExitCode.SUCCESS;
			case "start-realtimesubsystem":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (!UnitTest)
				{
					return RtxHelper.StartSubsystem();
				}
				return ExitCode.SUCCESS;
			}
			case "stop-realtimesubsystem":
			{
				(ExitCode, IEnumerable<CmdParameterInfo>) parseResult = ParameterParser.ParseParameters(args, CmdParameter.force);
				ExitCode parseCode = parseResult.Item1;
				IEnumerable<CmdParameterInfo> source = parseResult.Item2;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (!UnitTest)
				{
					// The -force flag is the only accepted option, and its presence alone is
					// passed as true.
					return RtxHelper.StopSubsystem(source.Any((CmdParameterInfo s) => s.Parameter == CmdParameter.force));
				}
				return ExitCode.SUCCESS;
			}
			case "start-plcprocess":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (!UnitTest)
				{
					return PlcHelper.StartPlc();
				}
				return ExitCode.SUCCESS;
			}
			case "start-plcopcuaserver":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (!UnitTest)
				{
					return OpcUaHelper.StartOpcUa();
				}
				return ExitCode.SUCCESS;
			}
			case "stop-plcprocess":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (!UnitTest)
				{
					return PlcHelper.StopPlc();
				}
				return ExitCode.SUCCESS;
			}
			case "stop-plcopcuaserver":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (!UnitTest)
				{
					return OpcUaHelper.StopOpcUa();
				}
				return ExitCode.SUCCESS;
			}
			case "start-kingstarsubsystem":
				return kingStarInvoker.InvokeStart(args);
			case "stop-kingstarsubsystem":
				return kingStarInvoker.InvokeStop(args);
			case "check-realtimesubsystem":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (UnitTest)
				{
					return ExitCode.SUCCESS;
				}
				(ExitCode, bool?) checkResult = RtxHelper.GetSubsystemStarted();
				ExitCode checkCode = checkResult.Item1;
				bool? started = checkResult.Item2;
				if (checkCode != 0)
				{
					return checkCode;
				}
				// Each check command prints True or False and returns FALSE when not running, so
				// callers can use either the output or the exit code; a null state counts as not
				// running.
				Console.WriteLine(started == true);
				if (started != true)
				{
					return ExitCode.FALSE;
				}
				return ExitCode.SUCCESS;
			}
			case "check-kingstarsubsystem":
			{
				// Options are checked here so that bad arguments fail even under UnitTest;
				// CheckStarted parses the same arguments again.
				ExitCode parseCode = ParameterParser.ParseParameters(args, CmdParameter.instanceid).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (UnitTest)
				{
					return ExitCode.SUCCESS;
				}
				(ExitCode, bool?) checkResult = kingStarInvoker.CheckStarted(args);
				ExitCode checkCode = checkResult.Item1;
				bool? started = checkResult.Item2;
				if (checkCode != 0)
				{
					return checkCode;
				}
				Console.WriteLine(started == true);
				if (started != true)
				{
					return ExitCode.FALSE;
				}
				return ExitCode.SUCCESS;
			}
			case "check-plcprocess":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (UnitTest)
				{
					return ExitCode.SUCCESS;
				}
				(ExitCode, bool?) checkResult = PlcHelper.CheckStarted();
				ExitCode checkCode = checkResult.Item1;
				bool? started = checkResult.Item2;
				if (checkCode != 0)
				{
					return checkCode;
				}
				Console.WriteLine(started == true);
				if (started != true)
				{
					return ExitCode.FALSE;
				}
				return ExitCode.SUCCESS;
			}
			case "check-plcopcuaserver":
			{
				ExitCode parseCode = ParameterParser.ParseParameters(args).Item1;
				if (parseCode != 0)
				{
					return parseCode;
				}
				if (UnitTest)
				{
					return ExitCode.SUCCESS;
				}
				(ExitCode, bool?) checkResult = OpcUaHelper.CheckStarted();
				ExitCode checkCode = checkResult.Item1;
				bool? started = checkResult.Item2;
				if (checkCode != 0)
				{
					return checkCode;
				}
				Console.WriteLine(started == true);
				if (started != true)
				{
					return ExitCode.FALSE;
				}
				return ExitCode.SUCCESS;
			}
			}
		}

		private static void PrintHelp()
		{
			// The help shows mixed-case command names, but matching in Execute ignores case.
			Console.WriteLine("Start/stop real time subsystem:\r\n    Start-RealtimeSubsystem\r\n    Stop-RealtimeSubsystem [-force]\r\nStart/stop KINGSTAR subsystem:\r\n    Start-KingstarSubsystem [-instanceid m] [-idealprocessor n]\r\n    Stop-KingstarSubsystem [-instanceid m]\r\nStart/stop PLC:\r\n    Start-PlcProcess\r\n    Stop-PlcProcess\r\nStart/stop PLC OPCUA server:\r\n    Start-PlcOpcuaServer\r\n    Stop-PlcOpcuaServer\r\nCheck if real time subsystem started:\r\n    Check-RealtimeSubsystem\r\nCheck if KINGSTAR subsystem started:\r\n    Check-KingstarSubsystem [-instanceid m]\r\nCheck if PLC started:\r\n    Check-PlcProcess\r\nCheck if PLC OPCUA server started:\r\n    Check-PlcOpcuaServer\r\nHelp:\r\n    -help | /help | -? | /?");
		}
	}
}
