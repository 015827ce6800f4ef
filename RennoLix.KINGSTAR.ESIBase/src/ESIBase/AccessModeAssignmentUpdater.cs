using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIBase
{
	/// <summary>
	/// Assigns PDOs to sync managers once per access mode. Each mode works on its own copies of the
	/// SM sizes, so the capacity one mode uses never limits another mode.
	/// </summary>
	public static class AccessModeAssignmentUpdater
	{
		/// <summary>
		/// Torque modes rank actual torque third. Non-torque modes rank it last, so it is the first
		/// entry dropped when space runs short.
		/// </summary>
		private static readonly KSSupportedEntry[] InputEntriesForToqueModeByPriority = { KSSupportedEntry.I_StatusWord,
			KSSupportedEntry.I_ActualPosition,
			KSSupportedEntry.I_ActualTorque,
			KSSupportedEntry.I_MopDisplay,
			KSSupportedEntry.I_DriveDigitalInputs };

		private static readonly KSSupportedEntry[] InputEntriesForNonTorqueByPriority = { KSSupportedEntry.I_StatusWord,
			KSSupportedEntry.I_ActualPosition,
			KSSupportedEntry.I_MopDisplay,
			KSSupportedEntry.I_DriveDigitalInputs,
			KSSupportedEntry.I_ActualTorque };

		/// <summary>
		/// 상태, 위치, 토크, 디스플레이, Drive 용 Input 할당을 자동 변경할 수 있도록 업데이트 합니다.
		/// </summary>
		/// <param name="pdos"></param>
		/// <param name="inputSms"></param>
		public static void UpdateInputAssignment(IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> inputSms)
		{
			// Non-torque modes use the priority list with actual torque last.
			var modeConfigs = new[]
			{
				AccessAssignType.P,
				AccessAssignType.V,
				AccessAssignType.PV,
				AccessAssignType.VP,
			};

			foreach (var accessMode in modeConfigs)
			{
				UpdateAssignments(accessMode, pdos, inputSms, false);
			}

			var torqueModeConfigs = new[]
			{
				AccessAssignType.T,
				AccessAssignType.PVT,
				AccessAssignType.VPT,
			};

			foreach (var accessMode in torqueModeConfigs)
			{
				UpdateAssignments(accessMode, pdos, inputSms, true);
			}

			// Duplicates are only removed for AccessAssignType.All, not for each mode that was
			// assigned above.
			UnassignDuplication(AccessAssignType.All, pdos);
		}

		private static void UpdateAssignments(AccessAssignType accessMode, IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> inputSms, bool torqueMode)
		{
			// Works on copies so that BitLengthLeft and the exclude sets start fresh for this
			// mode. Copy keeps only the index and the remaining size.
			var sms = inputSms.Select(b => b.Copy()).ToList();
			var assignedEntries = new HashSet<KSSupportedEntry>();

			var parameters = new AssignmentParameters(pdos.ToList(), sms, assignedEntries);

			// 의무화가 되어 있는 Pdo 를 일단 할당합니다.
			foreach (PdoAssignInfo pdo in pdos.Where(pdo => pdo.MandatorySm.HasValue))
			{
				// SingleOrDefault throws if two SMs share an index. A mandatory SM that is not in
				// the list is skipped without an error.
				var targetSm = parameters.Sms.SingleOrDefault(b => (b.Index) == pdo.MandatorySm);
				if (targetSm != null)
				{
					// Mandatory PDOs are recorded under All, not under this mode. Their entries
					// still count as assigned, so later candidates do not pick them again.
					AssignToSm(AccessAssignType.All, pdo, targetSm, parameters);
				}
			}

			// 의무화된 Pdo 에 할당된 아이템이 후보화되지 않도록 하기 위함입니다.

			var entriesByPriority = torqueMode ? InputEntriesForToqueModeByPriority : InputEntriesForNonTorqueByPriority;

			// Each offset drops the highest-priority entries from the front, and each set then
			// shrinks from the tail. The first set that succeeds ends that offset.
			for (var orderOffset = 0; orderOffset < entriesByPriority.Length; orderOffset++)
			{
				// order offset 에 따라 우선순위 집합을 만듭니다.
				var prioritySetArrays = GetPriorityEntries(entriesByPriority, orderOffset);
				foreach (var priorityEntries in prioritySetArrays)
				{
					// 확장해 볼 우선순위 set 을 선택합니다.
					if (TryIncludeEntry(accessMode, parameters, priorityEntries))
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds the prefixes of the list after skipping offset entries, longest first. For
		/// example, [A,B,C] with offset 1 gives [B,C], then [B].
		/// </summary>
		private static List<KSSupportedEntry[]> GetPriorityEntries(IEnumerable<KSSupportedEntry> entriesToInclude, int offset)
		{
			var entriesToIncludeArray = entriesToInclude.Skip(offset).ToArray();

			var sets = new List<KSSupportedEntry[]>();
			for (int i = 0; i < entriesToIncludeArray.Length; i++)
			{
				// An offset at or past the end gives an empty list, so the loop over sets does
				// nothing.
				sets.Add(entriesToIncludeArray.Take(entriesToIncludeArray.Length - i).ToArray());
			}

			return sets;
		}

		public static void UpdateOutputAssignment(IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> outputSms)
		{
			// The modes run one after another on the same PDO list. Each call clones the SMs and
			// removes duplicates only for its own mode.
			AssignOutputPdo(
				AccessAssignType.P,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetPosition);

			AssignOutputPdo(
				AccessAssignType.V,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetVelocity);

			AssignOutputPdo(
				AccessAssignType.T,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetTorque);

			AssignOutputPdo(
				AccessAssignType.PV,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetPosition,
				KSSupportedEntry.O_TargetVelocity);

			AssignOutputPdo(
				AccessAssignType.VP,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetVelocity,
				KSSupportedEntry.O_TargetPosition);

			AssignOutputPdo(
				AccessAssignType.PVT,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetPosition,
				KSSupportedEntry.O_TargetVelocity,
				KSSupportedEntry.O_TargetTorque);

			AssignOutputPdo(
				AccessAssignType.VPT,
				pdos,
				outputSms,
				KSSupportedEntry.O_TargetVelocity,
				KSSupportedEntry.O_TargetPosition,
				KSSupportedEntry.O_TargetTorque);
		}

		/// <summary>
		/// The entry order is the control word, then the mode's target entries, then Mop and drive
		/// outputs. Union removes repeats and keeps the first position.
		/// </summary>
		private static void AssignOutputPdo(AccessAssignType targetAccessModeForAssignment, IEnumerable<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> sms, params KSSupportedEntry[] targetEntries)
		{
			var assignedEntries = new HashSet<KSSupportedEntry>();
			var cloned = sms.Select(b => b.Copy()).ToList();
			var parameters = new AssignmentParameters(pdos.ToList(), cloned, assignedEntries);

			// 의무화가 되어 있는 Pdo 를 일단 할당합니다.
			foreach (PdoAssignInfo pdo in pdos.Where(pdo => pdo.MandatorySm.HasValue))
			{
				var targetSm = parameters.Sms.SingleOrDefault(b => (b.Index) == pdo.MandatorySm);
				if (targetSm != null)
				{
					AssignToSm(AccessAssignType.All, pdo, targetSm, parameters);
				}
			}

			// 의무화된 Pdo 에 할당된 아이템이 후보화되지 않도록.

			// Command entries, Mop, Drive Output

			var entriesByPriority = new List<KSSupportedEntry>()
				.Union(new[] { TopPriorityOutputEntry })
				.Union(targetEntries)
				.Union(OutputEntriesByPriority).ToList();
			for (var orderOffset = 0; orderOffset < entriesByPriority.Count; orderOffset++)
			{
				// order offset 에 따라 우선순위 집합을 만듭니다.
				var prioritySetArrays = GetPriorityEntries(entriesByPriority, orderOffset);
				foreach (var priorityEntries in prioritySetArrays)
				{
					// 확장해 볼 우선순위 set 을 선택합니다.
					if (TryIncludeEntry(targetAccessModeForAssignment, parameters, priorityEntries))
					{
						break;
					}
				}
			}

			// 중복 검사 및 반환.

			UnassignDuplication(targetAccessModeForAssignment, pdos);
		}

		private enum InclusionResult
		{
			/// <summary>
			/// 성공
			/// </summary>
			Success,

			/// <summary>
			/// sm 최대 크기 초과 (sm Enable 상황에서도)
			/// 최종적으로 Assigned 되지 않음
			/// </summary>
			NotEnoughSmSize,

			/// <summary>
			/// TargetSm 에 포함할 수 없는 Pdo (Exclude 됨)
			/// </summary>
			Excluded,
		}

		private static readonly KSSupportedEntry TopPriorityOutputEntry = KSSupportedEntry.O_ControlWord;

		private static readonly KSSupportedEntry[] OutputEntriesByPriority = { KSSupportedEntry.O_Mop,
			KSSupportedEntry.O_DriveDigitalOutputs };

		/// <summary>
		/// targetEntries 들을 모두 포함한 Pdo 들 중, 하나라도 포함할 수 있다면 포함시킵니다.
		/// </summary>
		/// <param name="targetAccessModeForAssignment"></param>
		/// <param name="parameters"></param>
		/// <param name="targetEntries"></param>
		/// <returns></returns>
		private static bool TryIncludeEntry(AccessAssignType targetAccessModeForAssignment, AssignmentParameters parameters, params KSSupportedEntry[] targetEntries)
		{
			// 이미 포함된 Entry 일 경우
			if (targetEntries.All(entry => parameters.AssignedEntries.Contains(entry)))
			{
				// Returns true when every entry is already covered, so the caller stops trying
				// smaller sets.
				return true;
			}

			// 후보군에 매칭되는 Pdo 가 없는 경우
			var candidatePdos = parameters.PdosToAssign.Where(pdo => targetEntries.All(entry => pdo.SupportedEntries.Contains(entry)));
			if (!candidatePdos.Any())
			{
				return false;
			}

			// 이후 시침핀과 Sm 에 넣을 수 있는 경우 Assigned 추가, Sm TotaBitLen 줄임
			// 여러 개일 경우, min length Pdo 할당 합니다.
			return TryAssignOneOfThePdoToSm(targetAccessModeForAssignment, candidatePdos, parameters);
		}

		/// <summary>
		/// 입력 Pdo 를 할당할 수 있는 Sm 들을 구해, Pdo 들 중
		/// Bit 길이가 가장 작은 Pdo 를 Sm 에 할당합니다.
		/// </summary>
		/// <param name="targetAccessModeForAssignment"></param>
		/// <param name="candidatePdos"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		private static bool TryAssignOneOfThePdoToSm(AccessAssignType targetAccessModeForAssignment, IEnumerable<PdoAssignInfo> candidatePdos, AssignmentParameters parameters)
		{
			// Sm 에 할당할 수 있는 Pdo 중, 가장 Size 가 작은 Pdo 를 하나 선택합니다.
			var enablePdos = candidatePdos.Where(pdo => parameters.Sms.Any(sm => sm.CanAssign(pdo)));
			if (!enablePdos.Any())
			{
				return false;
			}

			// Among the PDOs that fit, the one with the fewest bits is taken, and it goes into the
			// first SM that accepts it.
			var targetPdo = enablePdos.MinBy(pdo => pdo.BitLength);
			var targetSm = parameters.Sms.First(sm => sm.CanAssign(targetPdo));

			AssignToSm(targetAccessModeForAssignment, targetPdo, targetSm, parameters);

			return true;
		}

		private static void AssignToSm(AccessAssignType targetAccessModeForAssignment, PdoAssignInfo targetPdo, SmSizeLeft targetSm, AssignmentParameters parameters)
		{
			// This call may run under All for mandatory PDOs, or under the current mode.
			targetPdo.AccessModeSm.SetSm(targetAccessModeForAssignment, targetSm.Index);

			foreach (KSSupportedEntry entry in targetPdo.SupportedEntries)
			{
				parameters.AssignedEntries.Add(entry);
			}

			// CanAssign has already checked that BitLength is no more than BitLengthLeft, so the
			// subtraction cannot wrap. Mandatory assignment skips that check.
			targetSm.BitLengthLeft -= (uint)targetPdo.BitLength;
			targetSm.AssignedPdos.Add(targetPdo.Index);
			foreach (uint exclude in targetPdo.Exclude)
			{
				targetSm.Excludes.Add(exclude);
			}

			// The PDO is removed before the scan so that it cannot mark itself as excluded.
			parameters.PdosToAssign.Remove(targetPdo);
			// Blocks every remaining PDO that excludes a PDO already in this SM, so the exclusion
			// works in both directions.
			foreach (PdoAssignInfo pdoWillExclude in parameters.PdosToAssign.Where(pdo => pdo.Exclude.Any(exclude => targetSm.AssignedPdos.Contains(exclude))))
			{
				targetSm.PdoWillExcludeAlreadyAssingedPdos.Add(pdoWillExclude.Index);
			}
		}

		private static void UnassignDuplication(AccessAssignType type, IEnumerable<PdoAssignInfo> pdos)
		{
			// -1 means the PDO is not assigned for this type.
			var assigned = pdos.Where(b => b.AccessModeSm.GetSm(type) != -1);

			// entry, devicetype 당, Count 계산
			var entryToCount = new Dictionary<KSSupportedEntry, int>();
			foreach (PdoAssignInfo pdo in assigned)
			{
				foreach (KSSupportedEntry entry in pdo.SupportedEntries)
				{
					if (!entryToCount.ContainsKey(entry))
					{
						entryToCount.Add(entry, 1);
						continue;
					}

					entryToCount[entry] += 1;
				}
			}

			// 모두 Count 가 있는 경우, 삭제 목록에 추가
			var targetPdos = new List<PdoAssignInfo>();
			// PDOs with no entries are never removed, because All over an empty set would always
			// be true.
			foreach (PdoAssignInfo pdo in assigned.Where(b => b.SupportedEntries.Any()))
			{
				// A PDO is removed only if every one of its entries is still covered by another
				// assigned PDO. The count is then lowered so the last copy of an entry survives.
				if (pdo.SupportedEntries.All(entry => entryToCount[entry] > 1))
				{
					foreach (KSSupportedEntry entry in pdo.SupportedEntries)
					{
						entryToCount[entry] -= 1;
					}

					targetPdos.Add(pdo);
				}
			}

			// 삭제 목록에 있는 Pdo 들에게, 삭제 표시 (-1)
			// 단 의무화 pdo는 에러 발생 표시 핀을 살리기 위해 취소.
			foreach (PdoAssignInfo pdo in targetPdos.Where(pdo => !pdo.MandatorySm.HasValue))
			{
				pdo.AccessModeSm.SetSm(type, -1);
			}
		}

		private class AssignmentParameters
		{
			public AssignmentParameters(List<PdoAssignInfo> pdos, IEnumerable<SmSizeLeft> sms, HashSet<KSSupportedEntry> assignedEntries)
			{
				PdosToAssign = pdos;
				Sms = sms;
				AssignedEntries = assignedEntries;
			}

			public List<PdoAssignInfo> PdosToAssign { get; }

			public IEnumerable<SmSizeLeft> Sms { get; }

			public HashSet<KSSupportedEntry> AssignedEntries { get; }
		}
	}
}
