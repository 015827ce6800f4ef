/*
 * Orders input and output data: inputs first, outputs first, interleaved, or none.
 */
namespace ESIBase {
	public enum IoOrder {
		InputFirst,
		OutputFirst,
		Interleaved,
		NoIO
	}
}
