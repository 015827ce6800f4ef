/*
 * One settable flag for cable redundancy licensing; Locator maps it to LicenseStatus.
 */
namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public interface ILicenseStatus
    {
        bool IsCableRedundancyLicensed { get; set; }
    }
}
