namespace RennoLix.KINGSTAR.VersionInternal
{
  using System;

  /// <summary>
  /// Class defining version for Kingstar product and subproduct.
  /// </summary>
  static internal class ProductVersion
  {
    /// <summary>
    /// Version informations end copyrights.
    /// </summary>
    internal const String COPYRIGHT = "Copyright © 2025 Example Vendor, Inc.";
    internal const String COMPANYNAME = "Example Vendor";
    internal const String PRODUCTNAME = "KINGSTAR";

    /// <summary>
    /// The build searches only this pattern, so keep the verbatim string form and the name VERSION
    /// on one line.
    /// </summary>
    public const String VERSION = @"4.5.5.5326";      // NMake will search only this pattern @"(?<=\bVERSION\s*=\s*@"")\d+(\.\d+)+" in this file to fullfill the version informations

    /// <summary>
    /// NET Assembly binaries have their assembly version in the form: "Major.Minor".
    /// For .NET assemblies, no fine .NET granularity is enhanced to not make NET Nuget package not compatible when patch/build are applied  
    /// To be updated at least when assemblies breaking APIs changes. Compatibility with non breaking changes is not affected.
    /// </summary>
    public const String NETVERSION = VERSION;

    /// <summary>
    /// Major version number of the Kingstar.
    /// This version number split Kingstar specific software release.
    /// </summary>

    public static String MAJOR
    {
      // The version parts are split on '.', so VERSION needs at least four parts or an
      // IndexOutOfRangeException is thrown; for "4.5.5.5326" this gives "4".
      get { return VERSION.Split(new char[] { '.' })[0]; }
    }

    /// <summary>
    /// Minor version number of the product.
    /// This version number split Major version number in a specific software release.
    /// </summary>

    public static String MINOR
    {
      // Second part, "5" for "4.5.5.5326".
      get { return VERSION.Split(new char[] { '.' })[1]; }
    }

    /// <summary>
    /// Patch version number of the product.
    /// This version number split Minor version number in a specific software release.
    /// </summary>

    public static String PATCH
    {
      get { return VERSION.Split(new char[] { '.' })[2]; }
    }

    /// <summary>
    /// Build version number of the product.
    /// This version number split Patch version number in a specific software release.
    /// </summary>

    public static String BUILD
    {
      // Fourth part, "5326" for "4.5.5.5326".
      get { return VERSION.Split(new char[] { '.' })[3]; }
    }

    /// <summary>
    /// Major.Minor version number of the product
    /// o Major version number split Kingstar specific software release.
    /// o Minor version number split Major version number in a specific software release.
    /// </summary>

    public static String MAJOR_MINOR
    {
      // For "4.5.5.5326" this gives "4.5".
      get { return MAJOR + "." + MINOR; }
    }
  }
}
