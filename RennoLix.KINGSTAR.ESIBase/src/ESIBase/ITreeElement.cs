/*
 * Generic tree node contract that accepts one child of type T per call.
 */
namespace ESIBase {
	public interface ITreeElement<T> {
		void AddChild(T child);
	}
}
