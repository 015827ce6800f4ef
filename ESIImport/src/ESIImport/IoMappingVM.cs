/*
 * Edits how process data for one PDO direction is mapped: Tx drives the input texts and fields,
 * and any other direction drives the output ones. Visibility flags and headers are computed from
 * three cached sources: the drive flag from isDriveInfo, the selected PDO from PdoTableVM, and the
 * selected PDO config type from CoeModel. Each cache setter raises change notifications for the
 * properties derived from it. The PdoIndex and SmForApi settings are seeded from the matching
 * KSProcessData fields, and edits are written back to those fields through BindSetting callbacks.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using ESIBase;
using KsLanguage;
using ESIParser;

namespace ESIImport
{
	public class IoMappingVM : InputErrorRevertableVM
	{
		public IoMappingVM(IIsDriveInfo isDriveInfo, ESIBase.PdoDir pdoDir, PdoCommonVM pdoCommonVM, PdoTableVM pdoTableVM,
							SmUsageVM smUsageVM, VariablesSummaryVM entriesSummaryVM, ICoeModel coeModel, KSProcessData kSProcessData,
							AvailableEntriesVMCreator availableEntriesVMCreator, EntriesViewVM entriesViewVM)
		{
			PdoDir = pdoDir;
			PdoCommonVM = pdoCommonVM;
			PdoTableVM = pdoTableVM;
			SmUsageVM = smUsageVM;
			EntriesSummaryVM = entriesSummaryVM;
			CoeModel = coeModel;
			AvailableEntriesVMCreator = availableEntriesVMCreator;
			EntriesViewVM= entriesViewVM;

			// Keeps IsDriveCache in step with the IsDrive value of isDriveInfo, so its setter can
			// re-raise every drive-dependent flag.
			this.SyncFromSource("IsDriveCache", isDriveInfo, "IsDrive");
			// The first value is copied directly. After that, a change to either listed CoeModel
			// property re-reads SelectedPdoConfigType.
			SelectedPdoConfigTypeCache = CoeModel.SelectedPdoConfigType;
			CoeModel.DoWhenPropertyChanged(() => SelectedPdoConfigTypeCache = CoeModel.SelectedPdoConfigType,
				"SelectedPdoConfigType", "IsPdoEntriesSelectionByUserAllowed");

			// With no PDO selected the header is empty. Otherwise the direction-specific text is
			// formatted with the PDO index in hex, and it is recomputed whenever SelectedPdo
			// changes.
			IoPdoEntriesHeader = pdoTableVM.SelectedPdo == null
				? String.Empty
				: String.Format(pdoDir == ESIBase.PdoDir.Tx ? LAN.INPUT_ITEMS : LAN.OUTPUT_ITEMS, pdoTableVM.SelectedPdo.Index.ToUiHexText());
			PdoTableVM.DoWhenPropertyChanged(() => IoPdoEntriesHeader = pdoTableVM.SelectedPdo == null
				? String.Empty
				: String.Format(pdoDir == ESIBase.PdoDir.Tx ? LAN.INPUT_ITEMS : LAN.OUTPUT_ITEMS, pdoTableVM.SelectedPdo.Index.ToUiHexText()), "SelectedPdo");

			// These four flags read SelectedPdo directly, so they must be raised here.
			// IsDriveCache changes do not cover them.
			PdoTableVM.DoWhenPropertyChanged(() =>
			{
				RaisePropertyChanged("IsDriveSelectedPdoControlsVisible");
				RaisePropertyChanged("IsDriveInputEntriesVisible");
				RaisePropertyChanged("IsDriveOutputEntriesVisible");
				RaisePropertyChanged("IsIoPdoEntriesVisible");
			}, "SelectedPdo");

			// Accepts only hex unsigned input. It starts from the Tx or Rx API PDO value, and each
			// accepted value is stored back into the field of the same direction.
			PdoIndex = Setting<uint>.CreateHexUintSetting("PdoIndex", input => RuleResultHelper.AssertUintHex(input));
			PdoIndex.SetConfigAndInput(PdoDir == ESIBase.PdoDir.Tx ? kSProcessData.TxPdoForApiType : kSProcessData.RxPdoForApiType);
			BindSetting(PdoIndex, "PdoIndexInput", (val) =>
			{
				if (PdoDir == ESIBase.PdoDir.Tx)
				{
					kSProcessData.TxPdoForApiType = val;
				}
				else
				{
					kSProcessData.RxPdoForApiType = val;
				}
			});

            // Valid input is an integer from -1 to 1000, with both limits included. It maps to the
            // input or output SM field by direction, the same way PdoIndex does.
            SmForApi = Setting<uint>.CreateIntSetting(
				"SmForApi",
				input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), -1, 1000, IncludeLimit.MinAndMax));
			SmForApi.SetConfigAndInput(PdoDir == ESIBase.PdoDir.Tx ? kSProcessData.InputSmForApiType : kSProcessData.OutputSmForApiType);
			BindSetting(SmForApi, "SmForApiInput", (val) =>
			{
				if (PdoDir == ESIBase.PdoDir.Tx)
				{
					kSProcessData.InputSmForApiType = val;
				}
				else
				{
					kSProcessData.OutputSmForApiType = val;
				}
			});

			ProcessData = kSProcessData;

			// Collected last, once both settings have been assigned.
			Settings = this.GetSettings();
		}

		private bool _isDriveCache;
		/// <summary>
		/// The equality check means a repeated value raises nothing. A real change raises every
		/// flag that reads IsDriveCache, including the two entries flags that also depend on
		/// SelectedPdo.
		/// </summary>
		private bool IsDriveCache
		{
			get { return _isDriveCache; }
			set
			{
				if (_isDriveCache == value)
				{
					return;
				}

				_isDriveCache = value;
				RaisePropertyChanged("IsDriveControlsVisible");
				RaisePropertyChanged("IsDriveInputSummaryVisible");
				RaisePropertyChanged("IsDriveInputEntriesVisible");
				RaisePropertyChanged("IsDriveOutputSummaryVisible");
				RaisePropertyChanged("IsDriveOutputEntriesVisible");
				RaisePropertyChanged("IsDriveSelectedPdoControlsVisible");
				RaisePropertyChanged("IsIoPdoEntriesVisible");
				RaisePropertyChanged("IsDriveCache");
			}
		}

		public ESIBase.PdoDir PdoDir { get; }
		public PdoCommonVM PdoCommonVM { get; }
		public PdoTableVM PdoTableVM { get; }
		public SmUsageVM SmUsageVM { get; }
		public VariablesSummaryVM EntriesSummaryVM { get; }
		public ICoeModel CoeModel { get; }
		public KSProcessData ProcessData { get; }
		public EntriesViewVM EntriesViewVM { get; }


		private PdoConfigType _selectedPdoConfigTypeCache;
		/// <summary>
		/// Raises each property whose value depends on the config type, so the summary header, the
		/// API-only controls and the access-mode flag refresh together.
		/// </summary>
		private PdoConfigType SelectedPdoConfigTypeCache {
			get { return _selectedPdoConfigTypeCache; }
			set {
				if (_selectedPdoConfigTypeCache == value)  return;

				_selectedPdoConfigTypeCache = value;
				
				RaisePropertyChanged("IsApiMappingTypeSelected");
				RaisePropertyChanged("IsPdoIndexInputVisible");
				RaisePropertyChanged("IsAccessModeMappingTypeSelected");
				RaisePropertyChanged("EntriesSummaryHeader");
				RaisePropertyChanged("IsSetAvailableButtonVisible");
				RaisePropertyChanged("SelectedPdoConfigTypeCache");
			}
		}

		public bool IsDriveControlsVisible { get { return IsDriveCache; } }
		/// <summary>
		/// Example: for a Tx drive with a PDO selected, the input summary and input entries are
		/// visible and both output flags are false. When the device is not a drive, only
		/// IsIoPdoEntriesVisible can be true.
		/// </summary>
		public bool IsDriveInputSummaryVisible { get { return IsDriveControlsVisible && PdoDir == PdoDir.Tx; } }
		public bool IsDriveOutputSummaryVisible { get { return IsDriveControlsVisible && PdoDir == PdoDir.Rx; } }
		public bool IsDriveSelectedPdoControlsVisible { get { return IsDriveControlsVisible && PdoTableVM.SelectedPdo != null; } }
		public bool IsDriveInputEntriesVisible { get { return IsDriveInputSummaryVisible && PdoTableVM.SelectedPdo != null; } }
		public bool IsDriveOutputEntriesVisible { get { return IsDriveOutputSummaryVisible && PdoTableVM.SelectedPdo != null; } }
		public bool IsIoPdoEntriesVisible { get { return !IsDriveCache && PdoTableVM.SelectedPdo != null; } }
		public bool IsApiMappingTypeSelected { get { return SelectedPdoConfigTypeCache == PdoConfigType.API; } }
		public bool IsAccessModeMappingTypeSelected { get { return SelectedPdoConfigTypeCache == PdoConfigType.AccessMode; } }


		private string _ioPdoEntriesHeader;
		public string IoPdoEntriesHeader
		{
			get { return _ioPdoEntriesHeader; }
			private set
			{
				if (string.Equals(_ioPdoEntriesHeader, value, StringComparison.Ordinal))  return;

				_ioPdoEntriesHeader = value;
				RaisePropertyChanged("IoPdoEntriesHeader");
			}
		}

		/// <summary>
		/// API gets the "can be sent" texts, and every other config type uses the default pair. It
		/// refreshes through the SelectedPdoConfigTypeCache setter.
		/// </summary>
		public string EntriesSummaryHeader
		{
			get
			{
				switch (SelectedPdoConfigTypeCache)
				{
					case PdoConfigType.API:
						return PdoDir == ESIBase.PdoDir.Tx ? LAN.INPUT_VARIABLES_CAN_BE_SENT : LAN.OUTPUT_VARIABLES_CAN_BE_SENT;
					default:
						return PdoDir == ESIBase.PdoDir.Tx ? LAN.INPUT_VARIABLES_SENT_TO_KINGSTAR_FROM_ETHERCAT_SLAVE_DEVICES : LAN.OUTPUT_VARIABLES_SENT_TO_ETHERCAT_SLAVE_DEVICES_FROM_KINGSTAR;
				}
			}
		}


		private Setting<uint> _pdoIndex;
		public Setting<uint> PdoIndex
		{
			get { return _pdoIndex; }
			private set
			{
				if (Equals(_pdoIndex, value))  return;

				_pdoIndex = value;
				RaisePropertyChanged("PdoIndex");
			}
		}

		private string _pdoIndexInput;
		/// <summary>
		/// Raw text for PdoIndex, bound in the constructor; SmForApiInput plays the same role for
		/// SmForApi.
		/// </summary>
		public string PdoIndexInput
		{
			get { return _pdoIndexInput; }
			set
			{
				if (string.Equals(_pdoIndexInput, value, StringComparison.Ordinal))  return;

				_pdoIndexInput = value;
				RaisePropertyChanged("PdoIndexInput");
			}
		}

		/// <summary>
		/// Both this and IsSetAvailableButtonVisible are true only when the API mapping type is
		/// selected.
		/// </summary>
		public bool IsPdoIndexInputVisible { get { return IsApiMappingTypeSelected; } }


		private Setting<int> _smForApi;
		public Setting<int> SmForApi
		{
			get { return _smForApi; }
			private set
			{
				if (Equals(_smForApi, value))  return;

				_smForApi = value;
				RaisePropertyChanged("SmForApi");
			}
		}

		private string _smForApiInput;
		public string SmForApiInput
		{
			get { return _smForApiInput; }
			set
			{
				if (string.Equals(_smForApiInput, value, StringComparison.Ordinal))  return;

				_smForApiInput = value;
				RaisePropertyChanged("SmForApiInput");
			}
		}

		public bool IsSetAvailableButtonVisible
		{
			get { return SelectedPdoConfigTypeCache == PdoConfigType.API; }
		}

		public AvailableEntriesVMCreator AvailableEntriesVMCreator { get; }
	}
}
