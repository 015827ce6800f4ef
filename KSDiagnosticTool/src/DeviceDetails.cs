/*
 * Holds the diagnostic snapshot of one EtherCAT slave as bindable properties and turns it into
 * display text. Create decodes a raw SlaveDiagnostics2 record into a new instance by unpacking its
 * bit fields. SetBy copies one instance into another, so a long-lived bound object can take each
 * fresh reading. Every setter compares through Set and, only on a change, raises notifications for
 * the text and flag properties derived from it, so a State change fans out to many display
 * members. Many texts and flags go blank or false unless State is OP or at least Init, and
 * GetErrors folds the counters and the AL status code into one summary line.
 */
namespace DiagnosticTool
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using RennoLix.KINGSTAR.AppCore;
	using RennoLix.KINGSTAR.Base;
	using KsLanguage;
	using static RennoLix.KINGSTAR.AppCore.GetBitHelper;

	/// <summary> 슬레이브 하나의 상세 정보. </summary>
	public class DeviceDetails : PropertyChangedBase
	{
		/// <summary> ECAT 에러 코드별 설명 </summary>
		static readonly Dictionary<ushort, string> _errorDescriptions = new Dictionary<ushort, string>
		{
			[0x0000] = LAN.AL_CODE_0000,
			[0x0001] = LAN.AL_CODE_0001,
			[0x0002] = LAN.AL_CODE_0002,
			[0x0011] = LAN.AL_CODE_0011,
			[0x0012] = LAN.AL_CODE_0012,
			[0x0013] = LAN.AL_CODE_0013,
			[0x0014] = LAN.AL_CODE_0014,
			[0x0015] = LAN.AL_CODE_0015,
			[0x0016] = LAN.AL_CODE_0016,
			[0x0017] = LAN.AL_CODE_0017,
			[0x0018] = LAN.AL_CODE_0018,
			[0x0019] = LAN.AL_CODE_0019,
			[0x001A] = LAN.AL_CODE_001A,
			[0x001B] = LAN.AL_CODE_001B,
			[0x001C] = LAN.AL_CODE_001C,
			[0x001D] = LAN.AL_CODE_001D,
			[0x001E] = LAN.AL_CODE_001E,
			[0x001F] = LAN.AL_CODE_001F,
			[0x0020] = LAN.AL_CODE_0020,
			[0x0021] = LAN.AL_CODE_0021,
			[0x0022] = LAN.AL_CODE_0022,
			[0x0023] = LAN.AL_CODE_0023,
			[0x0024] = LAN.AL_CODE_0024,
			[0x0025] = LAN.AL_CODE_0025,
			[0x0026] = LAN.AL_CODE_0026,
			[0x0027] = LAN.AL_CODE_0027,
			[0x0028] = LAN.AL_CODE_0028,
			[0x0029] = LAN.AL_CODE_0029,
			[0x002A] = LAN.AL_CODE_002A,
			[0x002B] = LAN.AL_CODE_002B,
			[0x002C] = LAN.AL_CODE_002C,
			[0x002D] = LAN.AL_CODE_002D,
			[0x0030] = LAN.AL_CODE_0030,
			[0x0031] = LAN.AL_CODE_0031,
			[0x0032] = LAN.AL_CODE_0032,
			[0x0033] = LAN.AL_CODE_0033,
			[0x0034] = LAN.AL_CODE_0034,
			[0x0035] = LAN.AL_CODE_0035,       
			[0x0036] = LAN.AL_CODE_0036,
			[0x0037] = LAN.AL_CODE_0037,
			[0x0041] = LAN.AL_CODE_0041,
			[0x0042] = LAN.AL_CODE_0042,
			[0x0043] = LAN.AL_CODE_0043,
			[0x0044] = LAN.AL_CODE_0044,
			[0x0045] = LAN.AL_CODE_0045,
			[0x004F] = LAN.AL_CODE_004F,
			[0x0050] = LAN.AL_CODE_0050,
			[0x0051] = LAN.AL_CODE_0051,
			[0x0060] = LAN.AL_CODE_0060,
		};

		/// <summary>
		/// Backing fields for the properties below; each is assigned only through its property
		/// setter, so the change notifications fire.
		/// </summary>
		int _slaveIndex;
		string _name;
		ushort _aliasAddress;
		uint _vendorId;
		uint _productCode;
		uint _revisionNo;
		uint _serialNo;
		EthercatState _state;
		EthercatState _requestedState;
		string _deviceType;
		LoopControl _port0LoopControl;
		LoopControl _port1LoopControl;
		LoopControl _port2LoopControl;
		LoopControl _port3LoopControl;
		/// <summary>
		/// Port open flags hold the inverse of the DlStatus bits read in Create, and each feeds the
		/// matching PortNStatus text.
		/// </summary>
		bool _port0Opened;
		bool _port1Opened;
		bool _port2Opened;
		bool _port3Opened;
		ushort _mailboxInputBytes;
		ushort _mailboxOutputBytes;
		ushort _address;
		/// <summary>
		/// Per-port collections are indexed 0 to 3 for ports A to D throughout this class, so each
		/// must hold four elements before any getter, Create or SetBy reads them.
		/// </summary>
		SmartCollection<ushort> _portExpectAddresses = new SmartCollection<ushort>(4);
		/// <summary>
		/// A plain array, unlike its neighbours: element writes raise no notification, and SetBy
		/// overwrites it in place.
		/// </summary>
		bool[] _portSlaveConnected = new bool[4];
		SmartCollection<bool> _portConnected = new SmartCollection<bool>(4);
		/// <summary>
		/// Expectation flags exist only for ports 1 to 3; port 0 has no counterpart and is handled
		/// separately in Port0Link and GetPortsUnexpectedDisconnected.
		/// </summary>
		bool _p1ExpectSlaveConnected;
		bool _p2ExpectSlaveConnected;
		bool _p3ExpectSlaveConnected;
		bool _p1ExpectConnected;
		bool _p2ExpectConnected;
		bool _p3ExpectConnected;
		RedundancyFlag _redundancyFlag;
		uint _workingCounterError;
		uint _abnormalStateChange;
		uint _slaveNotPresent;
		ushort _alStatusCode;
		/// <summary>
		/// Each per-port byte counter is paired with a string collection that the constructor's
		/// handlers keep in step, one element per port.
		/// </summary>
		SmartCollection<byte> _portFrameError = new SmartCollection<byte>(4);
		public SmartCollection<string> PortFrameErrorText { get; } = new SmartCollection<string>(4);
		SmartCollection<byte> _portPhysicalLayerError = new SmartCollection<byte>(4);
		public SmartCollection<string> PortPhysicalLayerErrorText { get; } = new SmartCollection<string>(4);
		SmartCollection<byte> _portLostLink = new SmartCollection<byte>(4);
		public SmartCollection<string> PortLostLinkText { get; } = new SmartCollection<string>(4);

		/// <summary>
		/// Wires element-level change handlers on the initial collection instances. For the three
		/// error counters, a replaced element rewrites the same index of its text collection. It
		/// writes the counter value in OP and an empty string otherwise. The text reflects IsOp at
		/// the moment of the replacement, and a later State change alone does not rewrite it.
		/// </summary>
		public DeviceDetails()
		{
			_portFrameError.CollectionChanged += (s, e) =>
			{
				// Only Replace actions are handled; Add, Remove or Reset leave the text collection
				// as it was.
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
					PortFrameErrorText[e.NewStartingIndex] = IsOp ? _portFrameError[e.NewStartingIndex].ToString() : "";
			};
			_portPhysicalLayerError.CollectionChanged += (s, e) =>
			{
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
					PortPhysicalLayerErrorText[e.NewStartingIndex] = IsOp ? _portPhysicalLayerError[e.NewStartingIndex].ToString() : "";
			};
			_portLostLink.CollectionChanged += (s, e) =>
			{
				if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
					PortLostLinkText[e.NewStartingIndex] = IsOp ? _portLostLink[e.NewStartingIndex].ToString() : "";
			};
			// One handler is shared by the expected-address and connected collections, because
			// both feed the same link text. Replacing element n raises PortNLink, and indices
			// above 3 raise nothing.
			System.Collections.Specialized.NotifyCollectionChangedEventHandler portLinkChanged = (s, e) =>
			{
				if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
					return;
				switch (e.NewStartingIndex)
				{
					case 0: RaisePropertyChanged(nameof(Port0Link)); break;
					case 1: RaisePropertyChanged(nameof(Port1Link)); break;
					case 2: RaisePropertyChanged(nameof(Port2Link)); break;
					case 3: RaisePropertyChanged(nameof(Port3Link)); break;
				}
			};
			_portExpectAddresses.CollectionChanged += portLinkChanged;
			_portConnected.CollectionChanged += portLinkChanged;
		}

		/// <summary> 허브를 제외한 슬레이브 순서를 0부터 표시. </summary>
		public int SlaveIndex { get => _slaveIndex; set => Set(ref _slaveIndex, value); }

		public string Name { get => _name; set => Set(ref _name, value, StringComparison.Ordinal); }

		/// <summary> 별칭(StationAdress) </summary>
		public ushort AliasAddress { get => _aliasAddress; set => Set(ref _aliasAddress, value); }
		public uint VendorId { get => _vendorId; set { if (Set(ref _vendorId, value)) RaisePropertyChanged(nameof(VendorIdText)); } }
		public uint ProductCode { get => _productCode; set { if (Set(ref _productCode, value)) RaisePropertyChanged(nameof(ProductCodeText)); } }
		public uint RevisionNo { get => _revisionNo; set { if (Set(ref _revisionNo, value)) RaisePropertyChanged(nameof(RevisionNoText)); } }
		/// <summary>
		/// Formats as the literal prefix "#x" followed by uppercase hex with no padding, e.g. 418
		/// becomes "#x1A2".
		/// </summary>
		public string VendorIdText => string.Format("{0}{1:X}", "#x", VendorId);
		public string ProductCodeText => string.Format("{0}{1:X}", "#x", ProductCode);
		public string RevisionNoText => string.Format("{0}{1:X}", "#x", RevisionNo);
		public uint SerialNo { get => _serialNo; set => Set(ref _serialNo, value); }

		/// <summary> 디바이스 상태 </summary>
		public EthercatState State
		{
			get => _state;
			// Raises every State-dependent member, because the gating checks IsOp and
			// IsInitOrAbove are computed rather than stored. Dropping one of these lines leaves
			// that member showing stale text after a state transition.
			set
			{
				if (Set(ref _state, value))
				{
					RaisePropertyChanged(nameof(StateText));
					RaisePropertyChanged(nameof(IsOp));
					RaisePropertyChanged(nameof(Port0Status));
					RaisePropertyChanged(nameof(Port1Status));
					RaisePropertyChanged(nameof(Port2Status));
					RaisePropertyChanged(nameof(Port3Status));
					RaisePropertyChanged(nameof(WorkingCounterErrorAny));
					RaisePropertyChanged(nameof(WorkingCounterErrorText));
					RaisePropertyChanged(nameof(GetPortFrameErrorAny));
					RaisePropertyChanged(nameof(GetPortPhysicalLayerErrorAny));
					RaisePropertyChanged(nameof(GetPortLostLinkAny));
					RaisePropertyChanged(nameof(IsInitOrAbove));
					RaisePropertyChanged(nameof(RequestedStateText));
					RaisePropertyChanged(nameof(AlStatusCodeText));
					RaisePropertyChanged(nameof(AlStatusError));
					RaisePropertyChanged(nameof(AlStatusErrorDescription));
					RaisePropertyChanged(nameof(State));
				}
			}
		}
		public EthercatState RequestedState
		{
			get => _requestedState;
			set
			{
				// RequestedStateText also depends on State, which is why the State setter raises
				// it too.
				if (Set(ref _requestedState, value))
				{
					RaisePropertyChanged(nameof(RequestedStateText));
					RaisePropertyChanged(nameof(RequestedState));
				}
			}
		}

		/// <summary> 디바이스 상태에 대한 번역 </summary>
		public string StateText => TranslationHelper.ToTranslation(State);
		/// <summary> 목표 상태에 대한 번역 </summary>
		public string RequestedStateText => IsInitOrAbove ? TranslationHelper.ToTranslation(RequestedState) : "";

		/// <summary> 장치 유형(하위 16비트:상위 16비트) </summary>
		public string DeviceType { get => _deviceType; set => Set(ref _deviceType, value, StringComparison.Ordinal); }

		/// <summary>
		/// Loop control and the open flag together build PortNStatus, so each setter re-raises that
		/// text as well as itself.
		/// </summary>
		public LoopControl Port0LoopControl { get => _port0LoopControl; set { if (Set(ref _port0LoopControl, value)) { RaisePropertyChanged(nameof(Port0Status)); RaisePropertyChanged(nameof(Port0LoopControl)); } } }
		public LoopControl Port1LoopControl { get => _port1LoopControl; set { if (Set(ref _port1LoopControl, value)) { RaisePropertyChanged(nameof(Port1Status)); RaisePropertyChanged(nameof(Port1LoopControl)); } } }
		public LoopControl Port2LoopControl { get => _port2LoopControl; set { if (Set(ref _port2LoopControl, value)) { RaisePropertyChanged(nameof(Port2Status)); RaisePropertyChanged(nameof(Port2LoopControl)); } } }
		public LoopControl Port3LoopControl { get => _port3LoopControl; set { if (Set(ref _port3LoopControl, value)) { RaisePropertyChanged(nameof(Port3Status)); RaisePropertyChanged(nameof(Port3LoopControl)); } } }

		public bool Port0Opened { get => _port0Opened; set { if (Set(ref _port0Opened, value)) { RaisePropertyChanged(nameof(Port0Status)); RaisePropertyChanged(nameof(Port0Opened)); } } }
		public bool Port1Opened { get => _port1Opened; set { if (Set(ref _port1Opened, value)) { RaisePropertyChanged(nameof(Port1Status)); RaisePropertyChanged(nameof(Port1Opened)); } } }
		public bool Port2Opened { get => _port2Opened; set { if (Set(ref _port2Opened, value)) { RaisePropertyChanged(nameof(Port2Status)); RaisePropertyChanged(nameof(Port2Opened)); } } }
		public bool Port3Opened { get => _port3Opened; set { if (Set(ref _port3Opened, value)) { RaisePropertyChanged(nameof(Port3Status)); RaisePropertyChanged(nameof(Port3Opened)); } } }

		/// <summary>
		/// Empty unless State is OP; otherwise the translated loop-control label followed by the
		/// opened or closed word.
		/// </summary>
		public string Port0Status => GetPortStatus(Port0LoopControl, Port0Opened);
		public string Port1Status => GetPortStatus(Port1LoopControl, Port1Opened);
		public string Port2Status => GetPortStatus(Port2LoopControl, Port2Opened);
		public string Port3Status => GetPortStatus(Port3LoopControl, Port3Opened);

		/// <summary> 해당 Port의 상태 문자열. 비-OP면 공백 반환. </summary>
		/// <param name="loopControl"> 해당 포트의 LoopControl </param>
		/// <param name="opened"> 해당 포트가 열려 있는지 </param>
		string GetPortStatus(LoopControl loopControl, bool opened) => !IsOp ? "" : $"{ToTranslation(loopControl)} {(opened ? LAN.OPENED : LAN.CLOSED)}";

		/// <summary> 입력 우편함 크기(바이트) </summary>
		public ushort MailboxInputBytes { get => _mailboxInputBytes; set => Set(ref _mailboxInputBytes, value); }
		/// <summary> 출력 우편함 크기(바이트) </summary>
		public ushort MailboxOutputBytes { get => _mailboxOutputBytes; set => Set(ref _mailboxOutputBytes, value); }

		/// <summary> FixedAddress </summary>
		public ushort Address { get => _address; set => Set(ref _address, value); }

		#region "링크"
		/// <summary> A, B, C, D에 연결된 Fixed Addresses </summary>
		public SmartCollection<ushort> PortExpectAddresses
		{
			get => _portExpectAddresses;
			// The constructor's element handler stays attached to the initial collection instance,
			// so replacing the whole collection raises the four link notifications here instead.
			set { if (Set(ref _portExpectAddresses, value)) { RaisePropertyChanged(nameof(Port0Link)); RaisePropertyChanged(nameof(Port1Link)); RaisePropertyChanged(nameof(Port2Link)); RaisePropertyChanged(nameof(Port3Link)); } }
		}

		/// <summary> A포트 연결 </summary>
		public string Port0Link
		{
			get
			{
				// Port 0 is the only port that can return the disconnected note on its own:
				// address 0 with no physical link yields just that note. Address 0 with a link
				// means the master side, so PortConnected[0] true gives the master label. A
				// nonzero address such as 1001 without a link gives "1001" plus the note.
				if (PortExpectAddresses[0] == 0 && !PortConnected[0])
					return LAN.DISCONNECTED_NOTE;
				string ea = PortExpectAddresses[0] == 0 ? LAN.MASTER : PortExpectAddresses[0].ToString();
				return GetLinkMessage(ea, 0);
			}
		}

		/// <summary> B포트 연결 </summary>
		public string Port1Link
		{
			get
			{
				// For ports 1 to 3 the master label wins when a master is expected. Otherwise
				// address 0 gives an empty string, which GetLinkMessage turns into an empty result
				// whatever the link state.
				string ea = P1ExpectMasterConnected ? LAN.MASTER : PortExpectAddresses[1] == 0 ? "" : PortExpectAddresses[1].ToString();
				return GetLinkMessage(ea, 1);
			}
		}

		/// <summary> C포트 연결 </summary>
		public string Port2Link
		{
			get
			{
				string ea = P2ExpectMasterConnected ? LAN.MASTER : PortExpectAddresses[2] == 0 ? "" : PortExpectAddresses[2].ToString();
				return GetLinkMessage(ea, 2);
			}
		}

		/// <summary> D포트 연결 </summary>
		public string Port3Link
		{
			get
			{
				string ea = P3ExpectMasterConnected ? LAN.MASTER : PortExpectAddresses[3] == 0 ? "" : PortExpectAddresses[3].ToString();
				return GetLinkMessage(ea, 3);
			}
		}

		/// <summary> 연결이 끊긴 슬레이브라는 메시지 포함 </summary>
		string GetLinkMessage(string expectedLink, int portNumber)
		{
			// Appends a space and the disconnected note when the port has no physical link, e.g.
			// "1002" on an unlinked port becomes "1002 " plus the note. An empty or null label
			// returns "" without checking the link.
			return string.IsNullOrEmpty(expectedLink) ? "" : expectedLink + (PortConnected[portNumber] ? "" : " " + LAN.DISCONNECTED_NOTE);
		}

		/// <summary>
		/// Only ports 1 to 3 carry slave expectations; 0 or any other number throws
		/// NotSupportedException.
		/// </summary>
		public bool GetPort123ExpectSlaveConnected(int portNumber)
		{
			switch (portNumber)
			{
				case 1: return P1ExpectSlaveConnected;
				case 2: return P2ExpectSlaveConnected;
				case 3: return P3ExpectSlaveConnected;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary> B포트 다음에 슬레이브가 연결되도록 기대되는 경우. </summary>
		public bool P1ExpectSlaveConnected
		{
			get => _p1ExpectSlaveConnected;
			set
			{
				// The derived master flag and the link text depend on this flag, so both are
				// raised with it.
				if (Set(ref _p1ExpectSlaveConnected, value))
				{
					RaisePropertyChanged(nameof(P1ExpectMasterConnected));
					RaisePropertyChanged(nameof(Port1Link));
					RaisePropertyChanged(nameof(P1ExpectSlaveConnected));
				}
			}
		}
		/// <summary> C포트 다음에 슬레이브가 연결되도록 기대되는 경우. </summary>
		public bool P2ExpectSlaveConnected
		{
			get => _p2ExpectSlaveConnected;
			set
			{
				if (Set(ref _p2ExpectSlaveConnected, value))
				{
					RaisePropertyChanged(nameof(P2ExpectMasterConnected));
					RaisePropertyChanged(nameof(Port2Link));
					RaisePropertyChanged(nameof(P2ExpectSlaveConnected));
				}
			}
		}
		/// <summary> D포트 다음에 슬레이브가 연결되도록 기대되는 경우. </summary>
		public bool P3ExpectSlaveConnected
		{
			get => _p3ExpectSlaveConnected;
			set
			{
				if (Set(ref _p3ExpectSlaveConnected, value))
				{
					RaisePropertyChanged(nameof(P3ExpectMasterConnected));
					RaisePropertyChanged(nameof(Port3Link));
					RaisePropertyChanged(nameof(P3ExpectSlaveConnected));
				}
			}
		}
		/// <summary> 해당 포트(1~3) 다음에 어떤 기기가 연결되도록 기대되는지 반환. </summary>
		public bool GetPort123ExpectConnected(int portNumber)
		{
			// Same port range as GetPort123ExpectSlaveConnected; any value outside 1 to 3 throws
			// NotSupportedException.
			switch (portNumber)
			{
				case 1: return P1ExpectConnected;
				case 2: return P2ExpectConnected;
				case 3: return P3ExpectConnected;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary> 연결이 기대되지만 <see cref="PortConnected"/>가 false인 포트 번호를 반환. A포트는 연결되지 않았으면 항상 포함. </summary>
		public List<int> GetPortsUnexpectedDisconnected()
		{
			// Ports 1 to 3 are listed only when a connection is expected and the link is absent.
			// Port 0 is then put first whenever it has no link, expected or not. Example: with
			// only P2ExpectConnected set and PortConnected false, false, false, true, the result
			// is 0, 2.
			var result = Enumerable.Range(1, 3).Where(port => GetPort123ExpectConnected(port) ? !PortConnected[port] : false).ToList();
			if (!PortConnected[0])
				result.Insert(0, 0);
			return result;
		}
		/// <summary> B포트 다음에 어떤 기기가 연결되도록 기대되는 경우(슬레이브 또는 마스터). </summary>
		public bool P1ExpectConnected
		{
			get => _p1ExpectConnected;
			set
			{
				if (Set(ref _p1ExpectConnected, value))
				{
					RaisePropertyChanged(nameof(P1ExpectMasterConnected));
					RaisePropertyChanged(nameof(Port1Link));
					RaisePropertyChanged(nameof(P1ExpectConnected));
				}
			}
		}
		/// <summary> C포트 다음에 어떤 기기가 연결되도록 기대되는 경우(슬레이브 또는 마스터). </summary>
		public bool P2ExpectConnected
		{
			get => _p2ExpectConnected;
			set
			{
				if (Set(ref _p2ExpectConnected, value))
				{
					RaisePropertyChanged(nameof(P2ExpectMasterConnected));
					RaisePropertyChanged(nameof(Port2Link));
					RaisePropertyChanged(nameof(P2ExpectConnected));
				}
			}
		}
		/// <summary> D포트 다음에 어떤 기기가 연결되도록 기대되는 경우(슬레이브 또는 마스터). </summary>
		public bool P3ExpectConnected
		{
			get => _p3ExpectConnected;
			set
			{
				if (Set(ref _p3ExpectConnected, value))
				{
					RaisePropertyChanged(nameof(P3ExpectMasterConnected));
					RaisePropertyChanged(nameof(Port3Link));
					RaisePropertyChanged(nameof(P3ExpectConnected));
				}
			}
		}


		/// <summary> B포트 다음에 마스터(PC)가 연결됨이 기대되는 경우. P1ExpectConnected가 true이고 P1ExpectSlaveConnected가 false인 경우 표시된다. </summary>
		public bool P1ExpectMasterConnected => P1ExpectConnected && !P1ExpectSlaveConnected;
		/// <summary> C포트 다음에 마스터(PC)가 연결됨이 기대되는 경우. P2ExpectConnected가 true이고 P2ExpectSlaveConnected가 false인 경우 표시된다. </summary>
		public bool P2ExpectMasterConnected => P2ExpectConnected && !P2ExpectSlaveConnected;
		/// <summary> D포트 다음에 마스터(PC)가 연결됨이 기대되는 경우. P3ExpectConnected가 true이고 P3ExpectSlaveConnected가 false인 경우 표시된다. </summary>
		public bool P3ExpectMasterConnected => P3ExpectConnected && !P3ExpectSlaveConnected;

		/// <summary> A, B, C, D포트에 슬레이브가 링크되어있는지. </summary>
		public bool[] PortSlaveConnected { get => _portSlaveConnected; set => Set(ref _portSlaveConnected, value); }

		/// <summary> A, B, C, D포트에 물리링크가 인식되었는지. </summary>
		public SmartCollection<bool> PortConnected { get => _portConnected; set { if (Set(ref _portConnected, value)) { RaisePropertyChanged(nameof(Port0Link)); RaisePropertyChanged(nameof(Port1Link)); RaisePropertyChanged(nameof(Port2Link)); RaisePropertyChanged(nameof(Port3Link)); } } }
		#endregion "링크"

		/// <summary> 이중화 상태(PCP, SCP 등) </summary>
		public RedundancyFlag RedundancyFlag { get => _redundancyFlag; set => Set(ref _redundancyFlag, value); }

		/// <summary>
		/// Gates most display texts and the working-counter and per-port error flags; any state
		/// other than OP blanks them.
		/// </summary>
		bool IsOp => State == EthercatState.ecatOP;
		/// <summary>
		/// Compares the enum's numeric values, so the result follows EthercatState's numbering. It
		/// gates the AL status members and RequestedStateText.
		/// </summary>
		bool IsInitOrAbove => (int)State >= (int)EthercatState.ecatInit;

		#region "Errors"
		/// <summary> 통신 에러 카운터 </summary>
		/// <remarks> Unmanaged 구조체(<see cref="SlaveDiagnostics2"/>의 멤버이므로 별도 갱신해주어야 한다. </remarks>
		public uint WorkingCounterError { get => _workingCounterError; set { if (Set(ref _workingCounterError, value)) { RaisePropertyChanged(nameof(WorkingCounterErrorAny)); RaisePropertyChanged(nameof(WorkingCounterErrorText)); } } }
		/// <summary>
		/// Unlike AbnormalStateChangeAny and SlaveNotPresentAny, this flag and its text are
		/// suppressed outside OP, which is why the State setter raises them.
		/// </summary>
		public bool WorkingCounterErrorAny => IsOp && WorkingCounterError != 0;
		/// <summary>
		/// N0 adds group separators with no decimals, e.g. 12345 shows as "12,345" under a culture
		/// that groups with commas.
		/// </summary>
		public string WorkingCounterErrorText => IsOp ? string.Format("{0:N0}", WorkingCounterError) : "";

		/// <summary> 비정상 상태 전이 카운터 </summary>
		public uint AbnormalStateChange { get => _abnormalStateChange; set { if (Set(ref _abnormalStateChange, value)) { RaisePropertyChanged(nameof(AbnormalStateChangeAny)); RaisePropertyChanged(nameof(AbnormalStateChangeText)); } } }
		/// <summary>
		/// Not gated by state, so a nonzero count is flagged in every state.
		/// </summary>
		public bool AbnormalStateChangeAny => AbnormalStateChange != 0;
		public string AbnormalStateChangeText => $"{AbnormalStateChange:N0}";

		/// <summary> 슬레이브 수 불일치 카운터 </summary>
		public uint SlaveNotPresent { get => _slaveNotPresent; set { if (Set(ref _slaveNotPresent, value)) { RaisePropertyChanged(nameof(SlaveNotPresentAny)); RaisePropertyChanged(nameof(SlaveNotPresentText)); } } }
		public bool SlaveNotPresentAny => SlaveNotPresent != 0;
		public string SlaveNotPresentText => $"{SlaveNotPresent:N0}";

		/// <summary> 슬레이브가 보고한 에러코드 </summary>
		public ushort AlStatusCode { get => _alStatusCode; set { if (Set(ref _alStatusCode, value)) { RaisePropertyChanged(nameof(AlStatusCodeText)); RaisePropertyChanged(nameof(AlStatusError)); RaisePropertyChanged(nameof(AlStatusErrorDescription)); } } }
		public string AlStatusCodeText => IsInitOrAbove ? AlStatusCode.ToString() : "";
		/// <summary>
		/// True only for a nonzero code at or above Init; code 0 is treated as no error.
		/// </summary>
		public bool AlStatusError => IsInitOrAbove && AlStatusCode != 0;

		public string AlStatusErrorDescription
		{
			get
			{
				// Below Init nothing is shown. Otherwise a known code maps through
				// _errorDescriptions, and any other code is formatted as four uppercase hex digits
				// into the ERROR_CODE_SIMICOLON template; for example, 0x0003, absent from the
				// table, passes "0003". Code 0 also returns its table text, so GetErrors checks
				// AlStatusError before using this.
				if (!IsInitOrAbove)
					return "";

				string desc;
				if (!_errorDescriptions.TryGetValue(AlStatusCode, out desc))
				{
					desc = string.Format(LAN.ERROR_CODE_SIMICOLON, AlStatusCode.ToString("X4"));
				}
				return desc;
			}
		}

		// A, B, C, D포트의 프레임 검사 에러 카운터
		public SmartCollection<byte> PortFrameError { get => _portFrameError; set { if (Set(ref _portFrameError, value)) RaisePropertyChanged(nameof(GetPortFrameErrorAny)); } }
		/// <summary> 프레임 에러 있는지 </summary>
		public bool GetPortFrameErrorAny => IsOp && Enumerable.Range(0, 4).Any(port => PortFrameError[port] > 0);

		// A, B, C, D포트의 물리계층 에러 카운터
		public SmartCollection<byte> PortPhysicalLayerError { get => _portPhysicalLayerError; set { if (Set(ref _portPhysicalLayerError, value)) RaisePropertyChanged(nameof(GetPortPhysicalLayerErrorAny)); } }
		/// <summary> 물리 계층 에러 있는지 </summary>
		public bool GetPortPhysicalLayerErrorAny => IsOp && Enumerable.Range(0, 4).Any(port => PortPhysicalLayerError[port] > 0);

		// A, B, C, D포트의 링크 카운터
		public SmartCollection<byte> PortLostLink { get => _portLostLink; set { if (Set(ref _portLostLink, value)) RaisePropertyChanged(nameof(GetPortLostLinkAny)); } }
		/// <summary> 물리 링크 끊기는 문제 있는지 </summary>
		public bool GetPortLostLinkAny => IsOp && Enumerable.Range(0, 4).Any(port => PortLostLink[port] > 0);
		#endregion "Errors"


		/// <summary>
		/// Builds a fresh instance from one raw diagnostics record, taking slaveIndex as given.
		/// State is assigned before the per-port counters are copied, so the constructor's text
		/// handlers, which read IsOp, format those counters against the new state.
		/// </summary>
		public static DeviceDetails Create(int slaveIndex, SlaveDiagnostics2 slaveDiag)
		{
			var device = new DeviceDetails();

			device.SlaveIndex = slaveIndex;
			device.Name = slaveDiag.Name;
			device.State = DeviceDetails.GetEcatState(slaveDiag.AlStatus);
			device.RequestedState = DeviceDetails.GetEcatState(slaveDiag.AlControl);
			device.Address = slaveDiag.FixedAddress;
			device.AliasAddress = slaveDiag.StationAddress;
			device.VendorId = slaveDiag.VendorId;
			device.ProductCode = slaveDiag.ProductCode;
			device.RevisionNo = slaveDiag.RevisionNo;
			device.SerialNo = slaveDiag.SerialNo;
			// Splits DeviceType into its low and high 16-bit halves, shown in decimal, e.g.
			// 0x00020191 gives "401:2".
			device.DeviceType = $"{slaveDiag.DeviceType & 0xffff:d}:{slaveDiag.DeviceType / 0x10000:d}";
			device.MailboxInputBytes = slaveDiag.MailboxIn;
			device.MailboxOutputBytes = slaveDiag.MailboxOut;
			// LinkConnControl packs a two-bit loop-control field per port, starting at bits 0, 2,
			// 4 and 6 for ports 0 to 3.
			device.Port0LoopControl = (LoopControl)Bits(slaveDiag.LinkConnControl, 0, 2);
			device.Port1LoopControl = (LoopControl)Bits(slaveDiag.LinkConnControl, 2, 2);
			device.Port2LoopControl = (LoopControl)Bits(slaveDiag.LinkConnControl, 4, 2);
			device.Port3LoopControl = (LoopControl)Bits(slaveDiag.LinkConnControl, 6, 2);
			// DlStatus bits 8, 10, 12 and 14 are read per port and inverted, so a set bit means
			// closed.
			device.Port0Opened = !Bit(slaveDiag.DlStatus, 8);
			device.Port1Opened = !Bit(slaveDiag.DlStatus, 10);
			device.Port2Opened = !Bit(slaveDiag.DlStatus, 12);
			device.Port3Opened = !Bit(slaveDiag.DlStatus, 14);

			// Indexed writes go into the existing collection, so the link handler attached in the
			// constructor sees them.
			device.PortExpectAddresses[0] = slaveDiag.PortAddress[0];
			device.PortExpectAddresses[1] = slaveDiag.PortAddress[1];
			device.PortExpectAddresses[2] = slaveDiag.PortAddress[2];
			device.PortExpectAddresses[3] = slaveDiag.PortAddress[3];
			// The low nibble of LinkConnStatus feeds PortSlaveConnected and the high nibble feeds
			// PortConnected, using bit n and bit n+4 for port n.
			device.PortSlaveConnected[0] = Bit(slaveDiag.LinkConnStatus, 0);
			device.PortSlaveConnected[1] = Bit(slaveDiag.LinkConnStatus, 1);
			device.PortSlaveConnected[2] = Bit(slaveDiag.LinkConnStatus, 2);
			device.PortSlaveConnected[3] = Bit(slaveDiag.LinkConnStatus, 3);
			device.PortConnected[0] = Bit(slaveDiag.LinkConnStatus, 4);
			device.PortConnected[1] = Bit(slaveDiag.LinkConnStatus, 5);
			device.PortConnected[2] = Bit(slaveDiag.LinkConnStatus, 6);
			device.PortConnected[3] = Bit(slaveDiag.LinkConnStatus, 7);
			// LinkPreset bits 0 to 2 set the slave expectations and bits 4 to 6 the any-device
			// expectations for ports 1 to 3; bits 3 and 7 are not read.
			device.P1ExpectSlaveConnected = Bit(slaveDiag.LinkPreset, 0);
			device.P2ExpectSlaveConnected = Bit(slaveDiag.LinkPreset, 1);
			device.P3ExpectSlaveConnected = Bit(slaveDiag.LinkPreset, 2);
			device.P1ExpectConnected = Bit(slaveDiag.LinkPreset, 4);
			device.P2ExpectConnected = Bit(slaveDiag.LinkPreset, 5);
			device.P3ExpectConnected = Bit(slaveDiag.LinkPreset, 6);
			// Only the low two bits of Flags become the redundancy flag.
			device.RedundancyFlag = (RedundancyFlag)(slaveDiag.Flags & 3);
			device.WorkingCounterError = slaveDiag.CyclicWc;

			device.AbnormalStateChange = slaveDiag.AbnormalState;
			device.SlaveNotPresent = slaveDiag.NotPresent;
			device.AlStatusCode = slaveDiag.AlStatusCode;

			// Each raw counter is cast to byte, which in an unchecked context keeps the low eight
			// bits, e.g. 300 becomes 44.
			SmartCollection<byte>.CopyAllElements(slaveDiag.FrameCrc.Select(a => (byte)a).ToList(), device.PortFrameError);
			SmartCollection<byte>.CopyAllElements(slaveDiag.PhyCrc.Select(a => (byte)a).ToList(), device.PortPhysicalLayerError);
			SmartCollection<byte>.CopyAllElements(slaveDiag.LostLink.Select(a => (byte)a).ToList(), device.PortLostLink);


			return device;
		}


		/// <summary> 기대되는 연결 정보가 같은지 비교. </summary>
		/// <param name="device"> 새로 모니터링된 기기 </param>
		/// <returns> 같으면 true </returns>
		public bool IsExpectConnectionSameAs(DeviceDetails device)
		{
			// Compares only the configured expectations, namely the expected addresses and the six
			// expectation flags, and ignores live link state. A null argument throws
			// NullReferenceException on its first member access.
			return
				PortExpectAddresses.SequenceEqual(device.PortExpectAddresses) &&
				P1ExpectSlaveConnected == device.P1ExpectSlaveConnected &&
				P2ExpectSlaveConnected == device.P2ExpectSlaveConnected &&
				P3ExpectSlaveConnected == device.P3ExpectSlaveConnected &&
				P1ExpectConnected == device.P1ExpectConnected &&
				P2ExpectConnected == device.P2ExpectConnected &&
				P3ExpectConnected == device.P3ExpectConnected;
		}

		/// <summary> 포트 연결 상태가 같은지 비교. </summary>
		/// <param name="device"> 새로 모니터링된 기기 </param>
		/// <returns> 같으면 true </returns>
		public bool IsConnectedSameAs(DeviceDetails device)
		{
			// Compares the live link bits only. SequenceEqual checks element by element in order,
			// so both sides need the same four-port layout.
			return PortSlaveConnected.SequenceEqual(device.PortSlaveConnected) && PortConnected.SequenceEqual(device.PortConnected);
		}

		/// <summary> 에러 카운터(Working Counter, Abnormal State Change, Slave Not Present, AL Status Code, 포트별 에러)가 같은지 비교. </summary>
		/// <param name="device"> 새로 모니터링된 기기 </param>
		/// <returns> 같으면 true </returns>
		public bool IsErrorsSameAs(DeviceDetails device)
		{
			// Covers the raw counters and the AL code, not the state-gated flags, so two instances
			// with equal counts compare equal even in different states.
			return WorkingCounterError == device.WorkingCounterError && SlaveNotPresent == device.SlaveNotPresent && AbnormalStateChange == device.AbnormalStateChange && AlStatusCode == device.AlStatusCode &&
				PortFrameError.SequenceEqual(device.PortFrameError) && PortPhysicalLayerError.SequenceEqual(device.PortPhysicalLayerError) && PortLostLink.SequenceEqual(device.PortLostLink);
		}

		/// <summary> AL 상태 값의 하위 4비트를 EtherCAT 상태로 변환. 정의되지 않은 값이면 0. </summary>
		/// <param name="alStatus"> AL 상태 값 </param>
		static EthercatState GetEcatState(ushort alStatus)
		{
			// Keeps the low four bits, e.g. 0x0012 gives 2. That value is returned only if
			// EthercatState defines it; anything else becomes 0.
			var result = (EthercatState)(alStatus & 0x0f);
			return Enum.IsDefined(typeof(EthercatState), result) ? result : 0;
		}

		/// <summary> The bit readers of GetBitHelper, called by name. </summary>
		static bool Bit(byte value, int bitNumber) => GetBitHelper.Bit(value, bitNumber);
		static bool Bit(ushort value, int bitNumber) => GetBitHelper.Bit(value, bitNumber);
		static byte Bits(byte value, int startBit, int length) => GetBitHelper.Bits(value, startBit, length);


		/// <summary> UI에 표시할 에러 문구 </summary>
		public string GetErrors()
		{
			// Working-counter and per-port frame or physical errors count only in OP.
			// SlaveNotPresent counts in any state and also triggers the lost-link message.
			// Example: SlaveNotPresent 1 alone outside OP yields the communication and lost-link
			// texts joined by ", ".
			bool checkPhysicalLayerError = WorkingCounterErrorAny || SlaveNotPresentAny || GetPortFrameErrorAny || GetPortPhysicalLayerErrorAny;
			bool checkLostLink = SlaveNotPresentAny || GetPortLostLinkAny;
			// null when there is no AL error; the filter below drops null and empty entries alike.
			string desc = AlStatusError ? AlStatusErrorDescription : null;
			var errors = new List<String>
			{
				checkPhysicalLayerError ? LAN.DEVICE_ERR_COMMUNICATION : "",
				checkLostLink ? LAN.DEVICE_ERR_LOST_LINK : "",
				AbnormalStateChangeAny ? LAN.DEVICE_ERR_ABNORMAL : "",
				desc,
			};
			// Returns an empty string when nothing applies. Otherwise the entries keep the fixed
			// order communication, lost link, abnormal, AL description.
			return string.Join(", ", errors.Where(error => !string.IsNullOrEmpty(error)));
		}

		/// <summary>
		/// Copies every field from another instance through the setters, so only changed values
		/// raise notifications and bindings to this object stay attached. State is copied before
		/// the error collections for the same reason as in Create.
		/// </summary>
		public void SetBy(DeviceDetails deviceDetails)
		{
			if (deviceDetails is null)
				throw new ArgumentNullException(nameof(deviceDetails));

			this.SlaveIndex = deviceDetails.SlaveIndex;
			this.Name = deviceDetails.Name;
			this.State = deviceDetails.State;
			this.RequestedState = deviceDetails.RequestedState;
			this.Address = deviceDetails.Address;
			this.AliasAddress = deviceDetails.AliasAddress;
			this.VendorId = deviceDetails.VendorId;
			this.ProductCode = deviceDetails.ProductCode;
			this.RevisionNo = deviceDetails.RevisionNo;
			this.SerialNo = deviceDetails.SerialNo;
			this.DeviceType = deviceDetails.DeviceType;
			this.MailboxInputBytes = deviceDetails.MailboxInputBytes;
			this.MailboxOutputBytes = deviceDetails.MailboxOutputBytes;
			this.Port0LoopControl = deviceDetails.Port0LoopControl;
			this.Port1LoopControl = deviceDetails.Port1LoopControl;
			this.Port2LoopControl = deviceDetails.Port2LoopControl;
			this.Port3LoopControl = deviceDetails.Port3LoopControl;
			this.Port0Opened = deviceDetails.Port0Opened;
			this.Port1Opened = deviceDetails.Port1Opened;
			this.Port2Opened = deviceDetails.Port2Opened;
			this.Port3Opened = deviceDetails.Port3Opened;

			// Collections are copied element-wise into the existing instances, which keeps the
			// constructor's handlers attached to them.
			SmartCollection<ushort>.CopyAllElements(deviceDetails.PortExpectAddresses, this.PortExpectAddresses);
			// Writes into the existing array rather than swapping it, and Array.Copy raises no
			// notification. The source must hold at least as many elements as this array.
			Array.Copy(deviceDetails.PortSlaveConnected, this.PortSlaveConnected, this.PortSlaveConnected.Length);
			SmartCollection<bool>.CopyAllElements(deviceDetails.PortConnected, PortConnected);
			this.P1ExpectSlaveConnected = deviceDetails.P1ExpectSlaveConnected;
			this.P2ExpectSlaveConnected = deviceDetails.P2ExpectSlaveConnected;
			this.P3ExpectSlaveConnected = deviceDetails.P3ExpectSlaveConnected;
			this.P1ExpectConnected = deviceDetails.P1ExpectConnected;
			this.P2ExpectConnected = deviceDetails.P2ExpectConnected;
			this.P3ExpectConnected = deviceDetails.P3ExpectConnected;
			this.RedundancyFlag = deviceDetails.RedundancyFlag;
			WorkingCounterError = deviceDetails.WorkingCounterError;
			AbnormalStateChange = deviceDetails.AbnormalStateChange;
			SlaveNotPresent = deviceDetails.SlaveNotPresent;
			AlStatusCode = deviceDetails.AlStatusCode;

			SmartCollection<byte>.CopyAllElements(deviceDetails.PortFrameError, PortFrameError);
			SmartCollection<byte>.CopyAllElements(deviceDetails.PortPhysicalLayerError, PortPhysicalLayerError);
			SmartCollection<byte>.CopyAllElements(deviceDetails.PortLostLink, PortLostLink);

		}

		/// <summary> 번역 문구 반환 </summary>
		string ToTranslation(LoopControl value)
		{
			// Maps the four named values to their labels; any other value returns the enum's
			// ToString text after the KDebugger call.
			switch (value)
			{
				case LoopControl.Auto: return LAN.LOOP_AUTO_COLON;
				case LoopControl.AutoClose: return LAN.LOOP_AUTO_CLOSE_COLON;
				case LoopControl.Open: return LAN.LOOP_OPEN_COLON;
				case LoopControl.Close: return LAN.LOOP_CLOSE_COLON;
				default:
					KDebugger.ThrowExceptionIfDebugOrUnitTest();
					return value.ToString();
			}
		}

		/// <summary>
		/// Shows the fixed address and the name separated by a space, e.g. 1001 followed by the
		/// name.
		/// </summary>
		public override string ToString() => $"{Address} {Name}";
	}
}
