/*
 * Builds one view model per supported process-data entry for a single direction, using a factory
 * supplied by the caller, and indexes the view models by their entry. If the direction is Tx, the
 * constructor fills the I_ properties; for any other value it fills the O_ properties, and the
 * other set stays at default(VM). It then uses reflection to pick out the properties that carry
 * that direction's name prefix and adds each one's value to EntryToVM, keyed by Info.Entry. The
 * static EntryDisplayInfo objects are shared by all repositories of the same closed VM type, so
 * the two view-model types each have their own copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport {
	/// <summary>
	/// The IEntryDisplayInfoProvider constraint is what lets the constructor read vm.Info.Entry to
	/// build the dictionary key.
	/// </summary>
	public class EntryDisplayInfoProviderRepository<VM> : PropertyChangedBase where VM : IEntryDisplayInfoProvider {
		/// <summary>
		/// Holds the entries of one direction only. Dictionary.Add throws ArgumentException if two
		/// properties report the same entry.
		/// </summary>
		public Dictionary<KSSupportedEntry, VM> EntryToVM { get; } = new Dictionary<KSSupportedEntry, VM>();

		/// <summary>
		/// Calls createVM once per entry of the chosen direction: 14 times for Tx and 16 times
		/// otherwise. If createVM returns null, vm.Info below throws.
		/// </summary>
		public EntryDisplayInfoProviderRepository(PdoDir dir, Func<EntryDisplayInfo, VM> createVM) {
			if(dir == PdoDir.Tx) {
				I_ActualCurrent = createVM(_I_ActualCurrent);
				I_ActualPosition = createVM(_I_ActualPosition);
				I_ActualTorque = createVM(_I_ActualTorque);
				I_ActualVelocity = createVM(_I_ActualVelocity);
				I_MopDisplay = createVM(_I_MopDisplay);
				I_ProbePositiveEdge = createVM(_I_ProbePositiveEdge);
				I_ProbeNegativeEdge = createVM(_I_ProbeNegativeEdge);
				I_DriveDigitalInputs = createVM(_I_DriveDigitalInputs);
				I_SecondEncode = createVM(_I_SecondEncode);
				I_StatusWord = createVM(_I_StatusWord);
				I_TouchProbe = createVM(_I_TouchProbe);
				I_FollowingError = createVM(_I_FollowingError);
				I_CustomInput1 = createVM(_I_CustomInput1);
				I_CustomInput2 = createVM(_I_CustomInput2);
			} else {
				O_TargetPosition = createVM(_O_TargetPosition);
				O_TargetTorque = createVM(_O_TargetTorque);
				O_TargetVelocity = createVM(_O_TargetVelocity);
				O_Mop = createVM(_O_Mop);
				O_ControlWord = createVM(_O_ControlWord);
				O_DriveDigitalOutputs = createVM(_O_DriveDigitalOutputs);
				O_TouchProbe = createVM(_O_TouchProbe);
				O_MaxTorque = createVM(_O_MaxTorque);
				O_ProfileVelocity = createVM(_O_ProfileVelocity);
				O_ProfileAcceleration = createVM(_O_ProfileAcceleration);
				O_ProfileDeceleration = createVM(_O_ProfileDeceleration);
				O_TorqueOffset = createVM(_O_TorqueOffset);
				O_MaxCurrent = createVM(_O_MaxCurrent);
				O_HomingMethod = createVM(_O_HomingMethod);
				O_CustomOutput1 = createVM(_O_CustomOutput1);
				O_CustomOutput2 = createVM(_O_CustomOutput2);
			}

			// The prefix comes from the property names themselves:
			// nameof(I_StatusWord).Substring(0, 2) is "I_" and nameof(O_ControlWord).Substring(0,
			// 2) is "O_". EntryToVM and VMs do not match either prefix. A property renamed without
			// the prefix silently drops out of the dictionary. A new prefixed public property that
			// the constructor does not assign yields default(VM), which throws at vm.Info when VM
			// is a reference type. GetProperties does not guarantee an order, so the order of VMs
			// should not be relied on.
			foreach (var p in GetType().GetProperties().Where(p => p.Name.StartsWith(dir == PdoDir.Tx ? nameof(I_StatusWord).Substring(0, 2) : nameof(O_ControlWord).Substring(0, 2)))) {
				var vm = (VM)p.GetValue(this);
				EntryToVM.Add(vm.Info.Entry, vm);
			}
		}

		/// <summary>
		/// A live view of the dictionary's values, so it only ever lists the view models of the
		/// constructed direction.
		/// </summary>
		public IEnumerable<VM> VMs => EntryToVM.Values;

		#region Input
		/// <summary>
		/// Each static info is created once per closed generic type, and every factory call for the
		/// same entry receives that same instance.
		/// </summary>
		private static readonly EntryDisplayInfo _I_ActualCurrent = new EntryDisplayInfo(KSSupportedEntry.I_ActualCurrent);
		/// <summary>
		/// The I_ properties are get-only and are assigned only when dir is Tx; in an output
		/// repository they stay default(VM).
		/// </summary>
		public VM I_ActualCurrent { get; }

		private static readonly EntryDisplayInfo _I_ActualPosition = new EntryDisplayInfo(KSSupportedEntry.I_ActualPosition);
		public VM I_ActualPosition { get; }

		private static readonly EntryDisplayInfo _I_ActualTorque = new EntryDisplayInfo(KSSupportedEntry.I_ActualTorque);
		public VM I_ActualTorque { get; }

		private static readonly EntryDisplayInfo _I_ActualVelocity = new EntryDisplayInfo(KSSupportedEntry.I_ActualVelocity);
		public VM I_ActualVelocity { get; }

		private static readonly EntryDisplayInfo _I_MopDisplay = new EntryDisplayInfo(KSSupportedEntry.I_MopDisplay);
		public VM I_MopDisplay { get; }

		private static readonly EntryDisplayInfo _I_ProbePositiveEdge = new EntryDisplayInfo(KSSupportedEntry.I_ProbePositiveEdge);
		public VM I_ProbePositiveEdge { get; }

		private static readonly EntryDisplayInfo _I_ProbeNegativeEdge = new EntryDisplayInfo(KSSupportedEntry.I_ProbeNegativeEdge);
		public VM I_ProbeNegativeEdge { get; }

		private static readonly EntryDisplayInfo _I_DriveDigitalInputs = new EntryDisplayInfo(KSSupportedEntry.I_DriveDigitalInputs);
		public VM I_DriveDigitalInputs { get; }

		private static readonly EntryDisplayInfo _I_SecondEncode = new EntryDisplayInfo(KSSupportedEntry.I_SecondEncode);
		public VM I_SecondEncode { get; }

		private static readonly EntryDisplayInfo _I_StatusWord = new EntryDisplayInfo(KSSupportedEntry.I_StatusWord);
		public VM I_StatusWord { get; }

		private static readonly EntryDisplayInfo _I_TouchProbe = new EntryDisplayInfo(KSSupportedEntry.I_TouchProbe);
		public VM I_TouchProbe { get; }

		private static readonly EntryDisplayInfo _I_FollowingError = new EntryDisplayInfo(KSSupportedEntry.I_FollowingError);
		public VM I_FollowingError { get; }

		private static readonly EntryDisplayInfo _I_CustomInput1 = new EntryDisplayInfo(KSSupportedEntry.I_CustomInput1);
		public VM I_CustomInput1 { get; }

		private static readonly EntryDisplayInfo _I_CustomInput2 = new EntryDisplayInfo(KSSupportedEntry.I_CustomInput2);
		public VM I_CustomInput2 { get; }

		#endregion Input
		#region Output
		/// <summary>
		/// The O_ properties are assigned only when dir is not Tx; in an input repository they stay
		/// default(VM).
		/// </summary>
		private static readonly EntryDisplayInfo _O_TargetPosition = new EntryDisplayInfo(KSSupportedEntry.O_TargetPosition);
		public VM O_TargetPosition { get; }

		private static readonly EntryDisplayInfo _O_TargetTorque = new EntryDisplayInfo(KSSupportedEntry.O_TargetTorque);
		public VM O_TargetTorque { get; }

		private static readonly EntryDisplayInfo _O_TargetVelocity = new EntryDisplayInfo(KSSupportedEntry.O_TargetVelocity);
		public VM O_TargetVelocity { get; }

		private static readonly EntryDisplayInfo _O_Mop = new EntryDisplayInfo(KSSupportedEntry.O_Mop);
		public VM O_Mop { get; }

		private static readonly EntryDisplayInfo _O_ControlWord = new EntryDisplayInfo(KSSupportedEntry.O_ControlWord);
		public VM O_ControlWord { get; }

		private static readonly EntryDisplayInfo _O_DriveDigitalOutputs = new EntryDisplayInfo(KSSupportedEntry.O_DriveDigitalOutputs);
		public VM O_DriveDigitalOutputs { get; }

		private static readonly EntryDisplayInfo _O_TouchProbe = new EntryDisplayInfo(KSSupportedEntry.O_TouchProbe);
		public VM O_TouchProbe { get; }

		private static readonly EntryDisplayInfo _O_MaxTorque = new EntryDisplayInfo(KSSupportedEntry.O_MaxTorque);
		public VM O_MaxTorque { get; }

		private static readonly EntryDisplayInfo _O_ProfileVelocity = new EntryDisplayInfo(KSSupportedEntry.O_ProfileVelocity);
		public VM O_ProfileVelocity { get; }

		private static readonly EntryDisplayInfo _O_ProfileAcceleration = new EntryDisplayInfo(KSSupportedEntry.O_ProfileAcceleration);
		public VM O_ProfileAcceleration { get; }

		private static readonly EntryDisplayInfo _O_ProfileDeceleration = new EntryDisplayInfo(KSSupportedEntry.O_ProfileDeceleration);
		public VM O_ProfileDeceleration { get; }

		private static readonly EntryDisplayInfo _O_TorqueOffset = new EntryDisplayInfo(KSSupportedEntry.O_TorqueOffset);
		public VM O_TorqueOffset { get; }

		private static readonly EntryDisplayInfo _O_MaxCurrent = new EntryDisplayInfo(KSSupportedEntry.O_MaxCurrent);
		public VM O_MaxCurrent { get; }

		private static readonly EntryDisplayInfo _O_HomingMethod = new EntryDisplayInfo(KSSupportedEntry.O_HomingMethod);
		public VM O_HomingMethod { get; }

		private static readonly EntryDisplayInfo _O_CustomOutput1 = new EntryDisplayInfo(KSSupportedEntry.O_CustomOutput1);
		public VM O_CustomOutput1 { get; }

		private static readonly EntryDisplayInfo _O_CustomOutput2 = new EntryDisplayInfo(KSSupportedEntry.O_CustomOutput2);
		public VM O_CustomOutput2 { get; }
		#endregion Output
	}
}
