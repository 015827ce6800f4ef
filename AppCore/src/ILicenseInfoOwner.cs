/*
 * Exposes a read-only LicenseInfo for the component that holds license data.
 */
namespace RennoLix.KINGSTAR.AppCore
{
	public interface ILicenseInfoOwner
	{
		LicenseInfo LicenseInfo { get; }
	}
}
