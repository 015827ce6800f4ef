/*
 * Maps each KSSupportedEntry value to data about it: its hard-coded entry info, its ESI object
 * name and its localized display text. GetHardCodedInfo reads the table that
 * KSSupportedEntryHardCodedInfo's static constructor builds. That constructor calls
 * ToEsiObjectName for every enum value, so the two must stay in step. ToTranslation feeds no
 * lookup; it only supplies display text. IsSupported needs no table and looks only at the enum's
 * numeric value.
 */
using System;
using ESIBase;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIParser
{
	/// <summary>
	/// Extension methods of type KSSupportedEntry
	/// </summary>
	public static class KSSupportedEntryExtensions
	{
		/// <summary>
		/// Gets the supported entry information.
		/// </summary>
		/// <param name="entry">The entry.</param>
		/// <returns>The supported entry information.</returns>
		public static SupportedEntryInfo GetHardCodedInfo(this KSSupportedEntry entry)
		{
			// The first access runs KSSupportedEntryHardCodedInfo's static constructor, which
			// builds the table from each enum value's EntryInfoAttribute. The dictionary indexer
			// throws KeyNotFoundException for a value that is not in the table, such as an integer
			// cast to the enum that names no member. The KSSupportedEntryInfo.Entry setter depends
			// on this call to set its direction.
			return KSSupportedEntryHardCodedInfo.EntryToHardCodedEntryInfo[entry];
		}

		/// <summary>
		/// Converts to esiobjectname.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The ESI object name.</returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public static string ToEsiObjectName(this KSSupportedEntry value)
		{
			// The static constructor adds every name returned here, upper-cased, to
			// CapitalNameToHardCodedEntryInfo with Dictionary.Add. So names must differ even when
			// case is ignored, or type initialization fails. A value that reaches the default case
			// throws NotSupportedException during that constructor and breaks the whole table.
			// GetSupportedEntry compares a PDO entry's name against these keys without regard to
			// case; for example "status word" becomes "STATUS WORD", which finds I_StatusWord.
			switch (value)
			{
				// The two placeholder values return their own enum names. This gives them name
				// keys in the lookup table like every other value.
				case KSSupportedEntry.I_NotSupported:
					return "I_NotSupported";

				case KSSupportedEntry.O_NotSupported:
					return "O_NotSupported";

				case KSSupportedEntry.O_ControlWord:
					return "Control Word";

				case KSSupportedEntry.O_TargetPosition:
					return "Target Position";

				case KSSupportedEntry.O_TargetVelocity:
					return "Target Velocity";

				case KSSupportedEntry.O_TargetTorque:
					return "Target Torque";

				case KSSupportedEntry.O_DriveDigitalOutputs:
					return "Digital Outputs";

				case KSSupportedEntry.O_TorqueOffset:
					return "Torque Offset";

				case KSSupportedEntry.O_Mop:
					return "Modes of Operation";

				case KSSupportedEntry.I_StatusWord:
					return "Status Word";

				case KSSupportedEntry.I_ActualPosition:
					return "Position Actual Value";

				case KSSupportedEntry.I_ActualVelocity:
					return "Velocity Actual Value";

				case KSSupportedEntry.I_ActualTorque:
					return "Torque Actual Value";

				case KSSupportedEntry.I_ActualCurrent:
					return "Current Actual Value";

				case KSSupportedEntry.I_DriveDigitalInputs:
					return "Digital Inputs";

				case KSSupportedEntry.I_MopDisplay:
					return "Modes of Operation Display";

				case KSSupportedEntry.O_TouchProbe:
					return "Touch Probe Function";

				case KSSupportedEntry.I_TouchProbe:
					return "Touch Probe Status";

				case KSSupportedEntry.I_SecondEncode:
					return "Additional Position Actual Value";

				case KSSupportedEntry.O_MaxTorque:
					return "Max Torque";

				case KSSupportedEntry.O_MaxCurrent:
					return "Max Current";

				case KSSupportedEntry.O_ProfileVelocity:
					return "Profile Velocity";

				case KSSupportedEntry.O_ProfileAcceleration:
					return "Profile Acceleration";

				case KSSupportedEntry.O_ProfileDeceleration:
					return "Profile Deceleration";

				case KSSupportedEntry.I_FollowingError:
					return "Following Error Actual Value";

				// These two names use different capitalization from their neighbours. That does
				// not matter to the lookup, because the keys are upper-cased.
				case KSSupportedEntry.I_ProbePositiveEdge:
					return "Touch probe 1 positive edge";

				case KSSupportedEntry.I_ProbeNegativeEdge:
					return "Touch probe 1 negative edge";

				case KSSupportedEntry.O_HomingMethod:
					return "Homing Method";

				case KSSupportedEntry.I_CustomInput1:
					return "Custom Input 1";

				case KSSupportedEntry.I_CustomInput2:
					return "Custom Input 2";

				case KSSupportedEntry.O_CustomOutput1:
					return "Custom Output 1";

				case KSSupportedEntry.O_CustomOutput2:
					return "Custom Output 2";

				// Any value not listed above, including an out-of-range integer cast to the enum,
				// ends here.
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Converts to translation.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The translated name.</returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public static string ToTranslation(this KSSupportedEntry value)
		{
			// Returns the localized display text held in the LAN resource properties. The result
			// depends on the current language and is not used as a lookup key, so unlike
			// ToEsiObjectName its strings need not be distinct. Unlisted values throw
			// NotSupportedException, the same as in ToEsiObjectName.
			switch (value)
			{
				// The placeholder values have no LAN entry and return their enum names
				// untranslated.
				case KSSupportedEntry.I_NotSupported:
					return "I_NotSupported";

				case KSSupportedEntry.O_NotSupported:
					return "O_NotSupported";

				case KSSupportedEntry.O_ControlWord:
					return LAN.O_CONTROL_WORD;

				case KSSupportedEntry.O_TargetPosition:
					return LAN.O_TARGET_POSITION;

				case KSSupportedEntry.O_TargetVelocity:
					return LAN.O_TARGET_VELOCITY;

				case KSSupportedEntry.O_TargetTorque:
					return LAN.O_TARGET_TORQUE;

				case KSSupportedEntry.O_DriveDigitalOutputs:
					return LAN.O_DRIVE_DIGITAL_OUTPUTS;

				case KSSupportedEntry.O_TorqueOffset:
					return LAN.O_TORQUE_OFFSET;

				case KSSupportedEntry.O_Mop:
					return LAN.O_MOP;

				case KSSupportedEntry.I_StatusWord:
					return LAN.I_STATUS_WORD;

				case KSSupportedEntry.I_ActualPosition:
					return LAN.I_ACTUAL_POSITION;

				case KSSupportedEntry.I_ActualVelocity:
					return LAN.I_ACTUAL_VELOCITY;

				case KSSupportedEntry.I_ActualTorque:
					return LAN.I_ACTUAL_TORQUE;

				case KSSupportedEntry.I_ActualCurrent:
					return LAN.I_ACTUAL_CURRENT;

				case KSSupportedEntry.I_DriveDigitalInputs:
					return LAN.I_DRIVE_DIGITAL_INPUTS;

				case KSSupportedEntry.I_MopDisplay:
					return LAN.I_MOP_DISPLAY;

				case KSSupportedEntry.O_TouchProbe:
					return LAN.I_TOUCH_PROBE;

				case KSSupportedEntry.I_TouchProbe:
					return LAN.I_TOUCH_PROBE;

				case KSSupportedEntry.I_SecondEncode:
					return LAN.I_SECOND_ENCODE;

				case KSSupportedEntry.O_MaxTorque:
					return LAN.O_MAX_TORQUE;

				case KSSupportedEntry.O_MaxCurrent:
					return LAN.O_MAX_CURRENT;

				case KSSupportedEntry.O_ProfileVelocity:
					return LAN.O_PROFILE_VELOCITY;

				case KSSupportedEntry.O_ProfileAcceleration:
					return LAN.O_PROFILE_ACCELERATION;

				case KSSupportedEntry.O_ProfileDeceleration:
					return LAN.O_PROFILE_DECELERATION;

				case KSSupportedEntry.I_FollowingError:
					return LAN.I_FOLLOWING_ERROR;

				case KSSupportedEntry.I_ProbePositiveEdge:
					return LAN.I_PROBE_POSITIVE_EDGE;

				case KSSupportedEntry.I_ProbeNegativeEdge:
					return LAN.I_PROBE_NEGATIVE_EDGE;

				case KSSupportedEntry.O_HomingMethod:
					return LAN.O_HOMING_METHOD;

				case KSSupportedEntry.I_CustomInput1:
					return LAN.I_CUSTOM_INPUT1;

				case KSSupportedEntry.I_CustomInput2:
					return LAN.I_CUSTOM_INPUT2;

				case KSSupportedEntry.O_CustomOutput1:
					return LAN.O_CUSTOM_OUTPUT1;

				case KSSupportedEntry.O_CustomOutput2:
					return LAN.O_CUSTOM_OUTPUT2;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Determines whether the specified value is supported.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		///   <c>true</c> if the specified value is supported; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsSupported(this KSSupportedEntry value)
		{
			// Only the sign of the underlying integer decides the result: a member whose value is
			// -1 counts as unsupported, while 0 and above count as supported. The hard-coded table
			// is not consulted, so a value that is supported here can still be missing from it.
			return (int)value >= 0;
		}
	}
}
