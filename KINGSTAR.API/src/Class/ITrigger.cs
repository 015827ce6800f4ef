/*
 * Declares an indexed trigger whose Source is assigned through SetTrigger, with Defined and Source
 * published via property-change notifications.
 */
using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	#region ITrigger

	public interface ITrigger : INotifyPropertyChanged
	{
		#region Properties

		int Index { get; }
		bool Defined { get; }
		TriggerSource Source { get; }
		#endregion

		#region Methods

		void SetTrigger(TriggerSource source);
		#endregion
	}

	#endregion
}
