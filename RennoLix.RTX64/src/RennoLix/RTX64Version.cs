using System;

namespace RennoLix
{
	public static class RTX64Version
	{
		#region Company and product name definitions

		public const string _COPYRIGHT = "Copyright © 2010-2023 RennoLix, Inc.";
		public const string _COMPANY_NAME = "RennoLix, Inc.";

		public const string _PRODUCT_NAME = "RTX64 4.5";
		public const string _PRODUCT_NAME_SDK = "RTX64 4.5 SDK";
		public const string _PRODUCT_NAME_EVALUATION = "RTX64 4.5 Evaluation";
		public const string _RTNAL_PRODUCT_NAME_FULL = "RTX64 4.5 Network Abstraction Layer";

		public const string _NAME_SOLO = "Solo";
		public const string _NAME_ENTRY = "Entry";
		public const string _NAME_BASIC = "Basic";
		public const string _NAME_PROFESSIONAL = "Professional";
		public const string _NAME_PREMIUM = "Premium";
		public const string _NAME_ULTIMATE = "Ultimate";
		public const string _PRODUCT_NAME_FULL = "RTX64 4.5";

		/// <summary>
		/// Processor counts in edition order: Solo 1, Entry 2, Basic 3, Professional 7, Premium 15,
		/// Ultimate 63.
		/// </summary>
		public const int _NUM_RTX_PROC_SOLO = 1;
		public const int _NUM_RTX_PROC_ENTRY = 2;
		public const int _NUM_RTX_PROC_BASIC = 3;
		public const int _NUM_RTX_PROC_PROFESSIONAL = 7;
		public const int _NUM_RTX_PROC_PREMIUM = 15;
		public const int _NUM_RTX_PROC_ULTIMATE = 63;

		/// <summary>
		/// Type numbers run 1 to 6 in the same edition order as the names above. They equal the
		/// processor counts only for Solo, Entry and Basic.
		/// </summary>
		public const int _PRODUCT_TYPE_SOLO = 1;
		public const int _PRODUCT_TYPE_ENTRY = 2;
		public const int _PRODUCT_TYPE_BASIC = 3;
		public const int _PRODUCT_TYPE_PROFESSIONAL = 4;
		public const int _PRODUCT_TYPE_PREMIUM = 5;
		public const int _PRODUCT_TYPE_ULTIMATE = 6;

		public const string _RUNTIME_NAME_SOLO = "Runtime Solo";
		public const string _RUNTIME_NAME_ENTRY = "Runtime Entry";
		public const string _RUNTIME_NAME_BASIC = "Runtime Basic";
		public const string _RUNTIME_NAME_PROFESSIONAL = "Runtime Professional";
		public const string _RUNTIME_NAME_PREMIUM = "Runtime Premium";
		public const string _RUNTIME_NAME_ULTIMATE = "Runtime Ultimate";

		/// <summary>
		/// Each name is the literal "RTX64 4.5 " plus the runtime name; for example, Solo gives
		/// "RTX64 4.5 Runtime Solo". The version text is typed out here rather than built from
		/// RTX64_MAJOR and RTX64_MINOR, so a version change means editing these strings too.
		/// </summary>
		public const string _PRODUCT_NAME_SOLO = "RTX64 4.5 "+ _RUNTIME_NAME_SOLO;
		public const string _PRODUCT_NAME_ENTRY = "RTX64 4.5 " + _RUNTIME_NAME_ENTRY;
		public const string _PRODUCT_NAME_BASIC = "RTX64 4.5 " + _RUNTIME_NAME_BASIC;
		public const string _PRODUCT_NAME_PROFESSIONAL = "RTX64 4.5 " + _RUNTIME_NAME_PROFESSIONAL;
		public const string _PRODUCT_NAME_PREMIUM = "RTX64 4.5 " + _RUNTIME_NAME_PREMIUM;
		public const string _PRODUCT_NAME_ULTIMATE = "RTX64 4.5 " + _RUNTIME_NAME_ULTIMATE;

		/// <summary>
		/// For example, Professional gives "RTX64 4.5 SDK with Runtime Professional".
		/// </summary>
		public const string _PRODUCT_NAME_SDK_SOLO = "RTX64 4.5 SDK with " + _RUNTIME_NAME_SOLO;
		public const string _PRODUCT_NAME_SDK_ENTRY = "RTX64 4.5 SDK with " + _RUNTIME_NAME_ENTRY;
		public const string _PRODUCT_NAME_SDK_BASIC = "RTX64 4.5 SDK with " + _RUNTIME_NAME_BASIC;
		public const string _PRODUCT_NAME_SDK_PROFESSIONAL = "RTX64 4.5 SDK with " + _RUNTIME_NAME_PROFESSIONAL;
		public const string _PRODUCT_NAME_SDK_PREMIUM = "RTX64 4.5 SDK with " + _RUNTIME_NAME_PREMIUM;
		public const string _PRODUCT_NAME_SDK_ULTIMATE = "RTX64 4.5 SDK with " + _RUNTIME_NAME_ULTIMATE;

		/// <summary>
		/// Uses _VERSION_AS_STR, which is declared further down; C# constants may refer to later
		/// ones. The result ends in "Version 4.5.0." with the trailing dot and no build number.
		/// </summary>
		public const string RTXTCPIP_WSASTARTUP_DESCRIPTION = "RennoLix, Inc.TCP/IP Winsock2 Version " + _VERSION_AS_STR;

		/// <summary>
		/// The following are some define strings and definitions
		/// </summary>
		public const string _RTX64_BANNER = "RennoLix RTX64 4.5";         
		public const string _RUNTIME_PIECE = "RennoLix RTX64 4.5 Runtime"; 
		#endregion

		#region version identification
		/// <summary>
		/// RTX64 4.5 Version stuff
		/// </summary>
		public const int RTX64_MAJOR = 4;
		/// <summary>
		/// These integers are separate from the version strings below, so changing one does not
		/// update the other.
		/// </summary>
		public const int RTX64_MINOR = 5;
		public const int RTX64_FIXNO = 0;

		/// <summary>
		/// Evaluates to "Version 4.5.0.", keeping the trailing dot of _VERSION_AS_STR.
		/// </summary>
		public const string _PRODUCT_VERSION_STR = "Version " + _VERSION_AS_STR;
		/// <summary>
		/// The trailing dot lets a build number be appended directly, as Assembly_STR does.
		/// </summary>
		public const string _VERSION_AS_STR = "4.5.0.";
		/// <summary>
		/// Holds the same three parts as _VERSION_AS_STR, without the trailing dot.
		/// </summary>
		public const string _GENERAL_VERSION_AS_STR = "4.5.0";

		public const string _COMPANY_NAME_LICENSE = "RennoLix";
		public const string _PRODUCT_NAME_LICENSE = "RTX64";
		/// <summary>
		/// The build number is kept as both an int and a string, and the two are not linked, so
		/// they must be edited together.
		/// </summary>
		public const int RTX64_BUILD = 6850;
		public const string RTX64_BUILD_STR = "6850";

		/// <summary>
		/// Concatenates to "4.5.0.6850", a four-part version string.
		/// </summary>
		public const string Assembly_STR = _VERSION_AS_STR + RTX64_BUILD_STR;

		#endregion
	}
}
