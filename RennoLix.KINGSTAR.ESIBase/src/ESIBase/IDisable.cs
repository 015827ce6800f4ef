/*
 * Contract for objects that can be switched disabled or enabled through one boolean.
 */
namespace ESIBase {
	public interface IDisable {
		void SetDisable(bool value);
	}
}
