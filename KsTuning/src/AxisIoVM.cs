/*
 * Keeps a view model's two 32-entry boolean arrays in step with one axis's digital input and
 * output words, and writes single output bits back to the axis. The base class calls
 * UpdateUiValuesAsync, which refreshes only the directions that the subsystem enables. Writes go
 * through WriteOutput, which logs any failure and reports it in a message box instead of throwing.
 */
using System;
using System.Collections;
using System.Threading;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using System.Linq;
using KsLanguage;
using System.Threading.Tasks;
using System.Reflection;

namespace KsTuning
{
	public class AxisIoVM
		: OnlineValuesUpdatableViewModel
	{
		private readonly ISubsystemModel _subsystemInfo;
		private IAxisModel _axisModel;
		/// <summary>
		/// Sized 32 to match the bit count that ToBoolArray produces, so bindings have entries
		/// before the first refresh.
		/// </summary>
		private bool[] _inputData = new bool[32];
		private bool[] _outputData = new bool[32];
		
		public AxisIoVM(
            IAxisModel io,
			IAxisDownloadUploadVM axisDownloadUploadVM,
            ISubsystemModel subsystemInfo,
			IUiUpdatablesRepository uiUpdatablesRepository
			): base(uiUpdatablesRepository)
		{
			AxisModel = io;
			AxisDownloadUploadVM = axisDownloadUploadVM;
			_subsystemInfo = subsystemInfo;
		}

		public IAxisModel AxisModel
		{
			get => _axisModel;
			private set
			{
				if (Equals(_axisModel, value))
					return;
				_axisModel = value;
				RaisePropertyChanged();
			}
		}

		public IAxisDownloadUploadVM AxisDownloadUploadVM { get; }
		public bool IsAxisDiEnabled => _subsystemInfo.AxisInput;
		public bool IsAxisDoEnabled => _subsystemInfo.AxisOutput;

		public bool[] InputData
		{
			get => _inputData;
			set
			{
				// Equals on arrays compares references, and ToBoolArray always builds a new array,
				// so every refresh raises a change notification.
				if (Equals(_inputData, value))
					return;
				_inputData = value;
				RaisePropertyChanged();
			}
		}
		public bool[] OutputData
		{
            get => _outputData;
            set
            {
                if (Equals(_outputData, value))
                    return;
                _outputData = value;
				RaisePropertyChanged();
            }
        }

		public override Task UpdateUiValuesAsync(CancellationToken token)
        {
            // Skips the refresh when updates are suppressed, when the axis is not in OP, or when
            // cancellation is requested; the work is synchronous, so a completed task is returned.
            if (IsNoNeedToUpdateOnlineValues ||
                !AxisModel.IsOp ||
                token.IsCancellationRequested)
                return Task.CompletedTask;

            if (IsAxisDiEnabled)
				InputData = ToBoolArray(AxisModel.IoStatus.DigitalInputs);

			if(IsAxisDoEnabled)
                OutputData = ToBoolArray(AxisModel.IoStatus.DigitalOutputs);

			return Task.CompletedTask;
		}

		private static bool[] ToBoolArray(uint value)
		{
			// BitArray built from one int gives 32 bits with the least significant first, so value
			// 5 becomes true, false, true and then 29 false entries.
			var bitArray = new BitArray(new int[] { (int)value });
			return bitArray.Cast<bool>().ToArray();
		}

		internal void WriteOutput(int bit, bool value)
		{
			try
			{
				AxisModel.WriteDigitalOutput(bit, value);
			}
			catch (KsException ex)
			{
				_logger.Error(ex.ToString());
                KMessageBox.Show(Locator.MainWindow, $"{LAN.WRITE_FAILED} {TranslationHelper.ToTranslationWithOriginalValue(ex.Error)}");
			}
			catch (Exception ex)
			{
				_logger.Error(ex.ToString());
                KMessageBox.Show(Locator.MainWindow, LAN.WRITE_FAILED);
			}
		}
		private static readonly log4net.ILog _logger =log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
