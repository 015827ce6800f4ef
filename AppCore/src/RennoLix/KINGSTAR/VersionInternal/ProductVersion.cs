using System;

namespace RennoLix.KINGSTAR.VersionInternal
{

	static class ProductVersion
	{
		internal const string COPYRIGHT = "Copyright © 2025 RennoLix, Inc.";
		internal const string COMPANYNAME = "RennoLix";
		internal const string PRODUCTNAME = "KINGSTAR";

		public const string VERSION = "4.5.5.5326";
		public const string NETVERSION = "4.5.5.5326";

		/// <summary>
		/// On "4.5.5.5326", index 0 gives "4" and BUILD at index 3 gives "5326"; MAJOR_MINOR joins
		/// the first two parts into "4.5".
		/// </summary>
		public static string MAJOR { get { return VERSION.Split('.')[0]; } }
		public static string MINOR { get { return VERSION.Split('.')[1]; } }
		public static string PATCH { get { return VERSION.Split('.')[2]; } }
		public static string BUILD { get { return VERSION.Split('.')[3]; } }
		public static string MAJOR_MINOR { get { return MAJOR + "." + MINOR; } }
	}

}
