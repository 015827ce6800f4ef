/*
 * Immutable message carrying the Page given to its constructor.
 */
namespace RennoLix.KINGSTAR.ControlPanel
{
    public class OnPageChanged
    {
        public OnPageChanged(Page page)
        {
            Page = page;
        }

        public Page Page { get; }
    }
}
