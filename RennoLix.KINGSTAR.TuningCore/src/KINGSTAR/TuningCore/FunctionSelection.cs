/*
 * Tracks which page of the tuning UI is selected as a three-level choice: a main function, a
 * project-config sub-function and a device function, kept in private fields. It exposes that
 * choice as bindable boolean flags. Each flag's getter is worked out from those fields, and the
 * axis-specific and I/O-specific flags also depend on whether an axis or an I/O module is
 * selected. Setting a flag to true writes the enum levels beneath it, and every change raises
 * PropertyChanged for each flag that depends on it. The constructor wires three triggers: a
 * subsystem stop resets the selection, while a module-selection change or a motion/manual switch
 * on the selected axis re-checks that the current device function is still supported.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
	using System;
	using System.Linq;

	using RennoLix.KINGSTAR.AppCore;
	using RennoLix.KINGSTAR.Base;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Messaging;

	/// <summary>
	/// Registers itself with Messenger.Default as the recipient, so the messenger holds a
	/// registration keyed on this instance.
	/// </summary>
	public sealed class FunctionSelection : ViewModelBase, IFunctionSelection
    {
        private readonly IModules _modules;

        public FunctionSelection(ISubsystemModel subsystemInfo, IModules modules)
        {
			// Fires only when Started flips to false; the project-config sub-function is left as
			// it was, so the user returns to whichever project-config page was last open.
			subsystemInfo.PropertyChanged += (s, e) =>
			{
				if ((e.PropertyName == nameof(ISubsystemModel.Started)) && (!subsystemInfo.Started))
				{
					SelectedMainFunction = MainFuntion.ProjectConfig;
					SelectedDeviceFunction = DeviceFunction.Config;
				}
			};

			_modules = modules;
			// Reacts only to SelectedModule changes; the re-check also copies the axis and I/O
			// flags, so the axis-specific and I/O-specific flags refresh when the module changes.
			_modules.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(IModules.SelectedModule))
				{
					ModifySelectedFunctionIfNeeded();
				}
			};

			// Messages for any axis other than the selected one are ignored; with no axis selected
			// the right side is null, so the message is acted on only if its Axis is also null.
			Messenger.Default
				.Register<AxisMotionOrManualModeChangedMessage>(this, a => { if (a.Axis == _modules.SelectedAxis?.Axis) { ModifySelectedFunctionIfNeeded(); } });
		}

		/// <summary>
		/// Resets all three levels; the first project-config page is ConnectionSettings when an
		/// EtherCAT connection exists and Devices otherwise.
		/// </summary>
		public void InitFunctionSelection(bool isEcatConnectionExists)
		{
			SelectedDeviceFunction = DeviceFunction.Config;
			SelectedMainFunction = MainFuntion.ProjectConfig;
			SelectedProjectConfigFunction = isEcatConnectionExists ? ProjectConfigFunction.ConnectionSettings : ProjectConfigFunction.Devices;
		}

		/// <summary>
		/// The module flags are copied before the null check, so deselecting a module still clears
		/// the axis and I/O flags even though no function check follows.
		/// </summary>
		private void ModifySelectedFunctionIfNeeded()
		{
			IsAxisSelected = _modules.IsAxisSelected;
			IsIoSelected = _modules.IsIoSelected;

			if (_modules.SelectedModule == null)
			{
				return;
			}

			// Axis selected and in motion mode gives Motion, axis selected and not in motion mode
			// gives Manual, and any non-axis module gives NA. For example, switching an axis to
			// manual while a function whose Support rejects Manual is shown makes the check below
			// fall back to another function.
			var licenseMode = _modules.IsAxisSelected
				? _modules.SelectedAxis.Axis.IsInMotionMode
					? AxisLicenseMode.Motion
					: AxisLicenseMode.Manual
				: AxisLicenseMode.NA;

			// Casts without checking, so the selected module's Module must implement
			// IEtherCatState or an InvalidCastException is thrown.
			var ecatState = ((IEtherCatState)_modules.SelectedModule.Module).SlaveState;

			if (!SelectedDeviceFunction.Support(licenseMode, ecatState))
			{
				SelectedDeviceFunction = GetFirstSupportedFunction(licenseMode, ecatState);
			}
		}

		/// <summary>
		/// Enum.GetValues returns the values sorted by numeric value, so the lowest-valued
		/// supported function wins; First throws InvalidOperationException if no value supports the
		/// given mode and state.
		/// </summary>
		private DeviceFunction GetFirstSupportedFunction(
			AxisLicenseMode licenseMode,
			EthercatState ecatState)
		{
			return
				Enum.GetValues(typeof(DeviceFunction))
					.OfType<DeviceFunction>()
					.First(a => a.Support(licenseMode, ecatState));
		}

		#region Projects

		/// <summary>
		/// The setter also notifies the public flags that combine the device function with axis
		/// selection, because they read this value.
		/// </summary>
		private bool IsAxisSelected
		{
			get => _isAxisSelected;
			set
			{
				if (_isAxisSelected == value)
				{
					return;
				}
				_isAxisSelected = value;

				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisSelected));
			}
		}
		private bool _isAxisSelected;

		/// <summary>
		/// The setter notifies only the I/O-specific input/output flag, the one public flag that
		/// reads this value.
		/// </summary>
		private bool IsIoSelected
		{
			get => _isIoSelected;
			set
			{
				if (_isIoSelected == value)
				{
					return;
				}
				_isIoSelected = value;

				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoSelected));
			}
		}
		private bool _isIoSelected;

		/// <summary>
		/// Every public flag reads the main function directly or through IsProjectConfigSelected,
		/// so a change notifies all of them.
		/// </summary>
		private MainFuntion SelectedMainFunction
		{
			get => _selectedMainFunction;
			set
			{
				if (_selectedMainFunction == value)
				{
					return;
				}
				_selectedMainFunction = value;

				RaisePropertyChanged(nameof(IsProjectConfigSelected));
				RaisePropertyChanged(nameof(IsConnectionSettingsSelected));
				RaisePropertyChanged(nameof(IsDevicesFunctionSelected));
				RaisePropertyChanged(nameof(IsDeviceConfigSelected));
				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsSdoFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisTestingSelected));
				RaisePropertyChanged(nameof(IsAxisTuningSelected));
				RaisePropertyChanged(nameof(IsCamFunctionSelected));
				RaisePropertyChanged(nameof(IsExportSettingsSelected));
				RaisePropertyChanged(nameof(IsStartPageSelected));
				RaisePropertyChanged(nameof(SelectedMainFunction));
            }
		}
		private MainFuntion _selectedMainFunction;

		/// <summary>
		/// The setter notifies each flag under project config; IsExportSettingsSelected and
		/// IsStartPageSelected read only the main function, so they are left out.
		/// </summary>
		private ProjectConfigFunction SelectedProjectConfigFunction
		{
			get => _selectedProjectConfigFunction;
			set
			{
				if (_selectedProjectConfigFunction == value)
				{
					return;
				}
				_selectedProjectConfigFunction = value;

				RaisePropertyChanged(nameof(IsConnectionSettingsSelected));
				RaisePropertyChanged(nameof(IsDevicesFunctionSelected));
				RaisePropertyChanged(nameof(IsDeviceConfigSelected));
				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsSdoFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
				RaisePropertyChanged(nameof(IsCamFunctionSelected));
				RaisePropertyChanged(nameof(SelectedProjectConfigFunction));
			}
		}
		private ProjectConfigFunction _selectedProjectConfigFunction;

		/// <summary>
		/// The setter notifies only the flags that compare against the device function, plus the
		/// axis-specific and I/O-specific flags built on them.
		/// </summary>
		private DeviceFunction SelectedDeviceFunction
		{
			get => _selectedDeviceFunction;
			set
			{
				if (_selectedDeviceFunction == value)
				{
					return;
				}
				_selectedDeviceFunction = value;

				RaisePropertyChanged(nameof(IsDeviceConfigSelected));
				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsSdoFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
                RaisePropertyChanged(nameof(SelectedDeviceFunction));
			}
		}
		private DeviceFunction _selectedDeviceFunction;

		/// <summary>
		/// All public flag setters follow one pattern. True writes the enum levels beneath the
		/// flag, while false changes no state and only re-raises notifications, so a binding set to
		/// false snaps back to the true value until another flag is selected.
		/// </summary>
		public bool IsProjectConfigSelected
		{
			get => SelectedMainFunction == MainFuntion.ProjectConfig;
			set
			{
				if (IsProjectConfigSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedMainFunction = MainFuntion.ProjectConfig;
				}

				RaisePropertyChanged(nameof(IsConnectionSettingsSelected));
				RaisePropertyChanged(nameof(IsDevicesFunctionSelected));
				RaisePropertyChanged(nameof(IsDeviceConfigSelected));
				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsSdoFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
				RaisePropertyChanged(nameof(IsCamFunctionSelected));
				RaisePropertyChanged(nameof(IsProjectConfigSelected));
            }
		}

		public bool IsExportSettingsSelected
		{
			get => SelectedMainFunction == MainFuntion.ExportSettings;
			set
			{
				if (IsExportSettingsSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedMainFunction = MainFuntion.ExportSettings;
				}

				RaisePropertyChanged(nameof(IsExportSettingsSelected));
			}
		}

		public bool IsStartPageSelected
		{
			get => SelectedMainFunction == MainFuntion.StartPage;
			set
			{
				if (IsStartPageSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedMainFunction = MainFuntion.StartPage;
				}

				RaisePropertyChanged(nameof(IsStartPageSelected));
			}
		}

		/// <summary>
		/// True only when the main function is ProjectConfig and the sub-function is
		/// ConnectionSettings; the setter writes both levels, main first.
		/// </summary>
		public bool IsConnectionSettingsSelected
		{
			get => IsProjectConfigSelected && (SelectedProjectConfigFunction == ProjectConfigFunction.ConnectionSettings);
			set
			{
				if (IsConnectionSettingsSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedMainFunction = MainFuntion.ProjectConfig;
					SelectedProjectConfigFunction = ProjectConfigFunction.ConnectionSettings;
				}

				RaisePropertyChanged(nameof(IsConnectionSettingsSelected));
			}
		}

		/// <summary>
		/// The setter also notifies every device-level flag, because they all require the Devices
		/// sub-function.
		/// </summary>
		public bool IsDevicesFunctionSelected
		{
			get => IsProjectConfigSelected && (SelectedProjectConfigFunction == ProjectConfigFunction.Devices);
			set
			{
				if (IsDevicesFunctionSelected == value)
				{
					return;
				}
				if (value)
				{
					SelectedMainFunction = MainFuntion.ProjectConfig;
					SelectedProjectConfigFunction = ProjectConfigFunction.Devices;
				}

				RaisePropertyChanged(nameof(IsDeviceConfigSelected));
				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsSdoFunctionSelected));
				RaisePropertyChanged(nameof(IsAxisTestingSelected));
                RaisePropertyChanged(nameof(IsAxisTuningSelected));
				RaisePropertyChanged(nameof(IsDevicesFunctionSelected));
            }
		}

		public bool IsCamFunctionSelected
		{
			get => IsProjectConfigSelected && (SelectedProjectConfigFunction == ProjectConfigFunction.Cam);
			set
			{
				if (IsCamFunctionSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedMainFunction = MainFuntion.ProjectConfig;
					SelectedProjectConfigFunction = ProjectConfigFunction.Cam;
				}

				RaisePropertyChanged(nameof(IsCamFunctionSelected));
			}
		}

		/// <summary>
		/// Chains through IsDevicesFunctionSelected, so it is true only when main is ProjectConfig,
		/// the sub-function is Devices and the device function is Config; the setter writes only
		/// the sub-function and device levels.
		/// </summary>
		public bool IsDeviceConfigSelected
		{
			get => IsDevicesFunctionSelected && (SelectedDeviceFunction == DeviceFunction.Config);
			set
			{
				if (IsDeviceConfigSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedProjectConfigFunction = ProjectConfigFunction.Devices;
					SelectedDeviceFunction = DeviceFunction.Config;
				}

				RaisePropertyChanged(nameof(IsAxisConfigSelected));
				RaisePropertyChanged(nameof(IsDeviceConfigSelected));
			}
		}

		/// <summary>
		/// Has no setter; it is kept current by the notifications raised in the setters of the
		/// values it reads.
		/// </summary>
		public bool IsAxisConfigSelected => IsDeviceConfigSelected && IsAxisSelected;

		public bool IsInputOutputFunctionSelected
		{
			get => IsDevicesFunctionSelected && (SelectedDeviceFunction == DeviceFunction.InputOutput);
			set
			{
				if (IsInputOutputFunctionSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedProjectConfigFunction = ProjectConfigFunction.Devices;
					SelectedDeviceFunction = DeviceFunction.InputOutput;
				}

				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
				RaisePropertyChanged(nameof(IsInputOutputFunctionSelected));
			}
		}

		/// <summary>
		/// The axis-specific and I/O-specific variants share one device function and differ only by
		/// module type. With an axis selected, setting either one to true selects InputOutput,
		/// which makes this flag true and the I/O flag false.
		/// </summary>
		public bool IsAxisInputOutputFunctionSelected
		{
			get => IsInputOutputFunctionSelected && IsAxisSelected;
			set
			{
				if (IsAxisInputOutputFunctionSelected == value)
				{
					return;
				}

				// Delegates to the shared input/output flag, so false again changes nothing.
				IsInputOutputFunctionSelected = value;

				RaisePropertyChanged(nameof(IsAxisInputOutputFunctionSelected));
			}
		}

		public bool IsIoInputOutputFunctionSelected
		{
			get => IsInputOutputFunctionSelected && IsIoSelected;
			set
			{
				if (IsIoInputOutputFunctionSelected == value)
				{
					return;
				}

				IsInputOutputFunctionSelected = value;

				RaisePropertyChanged(nameof(IsIoInputOutputFunctionSelected));
			}
		}

		public bool IsSdoFunctionSelected
		{
			get => IsDevicesFunctionSelected && (SelectedDeviceFunction == DeviceFunction.SDO);
			set
			{
				if (IsSdoFunctionSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedProjectConfigFunction = ProjectConfigFunction.Devices;
					SelectedDeviceFunction = DeviceFunction.SDO;
				}

				RaisePropertyChanged(nameof(IsSdoFunctionSelected));
			}
		}

		public bool IsAxisTestingSelected
		{
			get => IsDevicesFunctionSelected && (SelectedDeviceFunction == DeviceFunction.Testing);
			set
			{
				if (IsAxisTestingSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedProjectConfigFunction = ProjectConfigFunction.Devices;
					SelectedDeviceFunction = DeviceFunction.Testing;
				}

				RaisePropertyChanged(nameof(IsAxisTestingSelected));
			}
		}

		public bool IsAxisTuningSelected
		{
			get => IsDevicesFunctionSelected && (SelectedDeviceFunction == DeviceFunction.Tuning);
			set
			{
				if (IsAxisTuningSelected == value)
				{
					return;
				}

				if (value)
				{
					SelectedProjectConfigFunction = ProjectConfigFunction.Devices;
					SelectedDeviceFunction = DeviceFunction.Tuning;
				}

				RaisePropertyChanged(nameof(IsAxisTuningSelected));
			}
		}

		#endregion
	}
}
