using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace ESIParser {
	/// <summary>
	/// Sets how entries are placed within a PDO.
	/// </summary>
	public enum PdoConfigType {
		Default, // entry in a PDO flow its order as it described in the ESI/XML 
		Manual, // entry has a priority over other entry according to Sync Manager setting: FreeRun,DC Sync0,DC Sync1
		API, // entry input index considered as an API.
		AccessMode,// situation that error of multi setting of entry in the PDO a tree 
	}

	/// <summary>
	/// The two process data directions come first, followed by the two mailbox directions.
	/// </summary>
	public enum SmType {
		Inputs,
		Outputs,
		MBoxOut,
		MBoxIn

	}
		/// <summary>
		/// The comments give the letter codes for how data is assigned; VPT and All carry none.
		/// </summary>
		public enum AccessAssignType {
		P, //periodic process data
		V, //event-driven process data
		T, //time-driven process data
		PV, //priority to periodic data
		VP, //priority to event-driven data
		PVT, //priority to time/periodic/event-driven data
		VPT,
		All
	};

	/// <summary>
	/// 실제 프로파일을 만들기 위해서, Slave Module 마다 레벨이 발생한다.
	/// Top Level -> Module 2 -> Use Build in -> OK 클릭
	/// Top Level -> Module 2 -> Add custom -> OK 클릭
	/// </summary>
	public enum ModularDeviceProfileType {
		/// <summary>
		/// Each slave module gets its own profile level when a profile is built, for example top
		/// level, then module 2, then use built-in or add custom.
		/// </summary>
		None,
		/// <summary>
		/// Standard is fixed to the KINGSTAR G version.
		/// </summary>
		Standard,				 //Standard는 현재 KINGSTAR G 버전 Fix로 사용
		IoLink,
		CANopen,
		EL6695SecondarySide,
		EL6695PrimarySide,
		Profibus,
	}

	public enum MotionProtocol {
		None,
		CANopenDS402,
		MDP741,
		SercosOverEtherCAT,
		BeckhoffKBus
	}

	
	 /// <summary>
	 /// Unkown is 0 and is the default. It is used by the not-supported and custom entries.
	 /// </summary>
	 public enum NumericType
	 {
		 Unkown = 0,
		 SINT,
		 UINT
	 }
}
