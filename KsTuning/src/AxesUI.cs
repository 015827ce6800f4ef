using System.Linq;

namespace KsTuning
{
	public class AxesUI : UiNode
	{
		ISlaves _slaves;

		public AxesUI(ISlaves slaves)
		: base(null) //KMotion doesn't have axes in tuning. So we set the parent null.
		{
			_slaves = slaves;

			watchAxes();

			_slaves.Axes.CollectionChanged += (s, e) =>
			{
				watchAxes();
			};
		}

		/// <summary>
		/// Re-registers every current axis's AxisUI as a child. It runs again on each collection
		/// change.
		/// </summary>
		void watchAxes() {
			WatchChildren(_slaves.Axes.Select(d => d.AxisUI).ToArray());
		}
	}
}
