/*
 * Single-method contract for switching an implementer's disabled state.
 */
namespace ESIBase43
{
    public interface IDisable
    {
        void SetDisable(bool value);
    }
}
