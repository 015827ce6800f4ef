/*
 * Declares reading ST scripts and writing KsMain and KsAxes.
 */
namespace KsTuning.RennoTo
{
	public interface IKLabData
	{
		void ReadStScripts();
		void WriteKsMain();
		void WriteKsAxes();
	}
}
