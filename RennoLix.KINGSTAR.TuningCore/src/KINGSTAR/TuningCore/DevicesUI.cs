/*
 * A UI node that watches the axes node and the I/O modules node as its children.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore {
	public class DevicesUI : UiNode {
		public DevicesUI(AxesUI axesUI, IoModulesUI ioModulesUI) : base(null) {
			WatchChildren(axesUI, ioModulesUI);
		}
	}
}
