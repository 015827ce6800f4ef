/*
 * Declares read-only product data: runtime and SDK versions and install folders, dongles, and
 * license records in two forms.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigProduct
	{
		string RuntimeVersion { get; }
		string[] SDKVersions { get; }
		string RuntimeInstallDirectory { get; }
		string[] SDKInstallDirectories { get; }
		IConfigLicenseInfo[] GetLicenseInfo();
		string[] Dongles { get; }
		Product.RT_LICENSE_INFO[] Licenses { get; }
	}
}
