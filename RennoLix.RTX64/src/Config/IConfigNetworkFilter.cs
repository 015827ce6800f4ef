/*
 * Declares a settable filter entry: driver name, enabled flag and an order number.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigNetworkFilter
	{
		string FilterDriver { get; set; }
		bool FilterEnabled { get; set; }
		uint FilterOrder { get; set; }
	}
}
