/*
 * Collects what one action did: who was hit, who died, who struck back, damage totals, and flags
 * and counters that callers fill in while resolving it. Hits are recorded through TryAddHitter,
 * which appends the target and latches the success flags; once a flag is true it never turns back
 * to false.
 */
using System.Collections.Generic;

namespace Survivor
{
	public class CharacterExecuteResult
	{
		public CharacterBase executer;
		public List<CharacterUnderAttackInfo> dieList = new List<CharacterUnderAttackInfo>();
		public List<CharacterUnderAttackInfo> targetList = new List<CharacterUnderAttackInfo>();
		public List<CharacterUnderAttackInfo> returnAttackList = new List<CharacterUnderAttackInfo>();

		public int totalAttackDmg;
		public int totalReturnDmg;

		/// <summary>
		/// Kept as the largest single hit by UpdateOnceMaxDmg. Example: 5, then 3, then 8 leaves 8.
		/// </summary>
		public int onceMaxDmg;
		public int successOfAttack;
		public bool isSuccessAttack; // this flag was judged by total(each card)
		public bool isSuccessHit;
		public int addStunCardCnt;
		public int excecuteCount = 1;

		public CharacterExecuteResult(CharacterBase executer = null)
		{
			this.executer = executer;
		}

		public void UpdateOnceMaxDmg(int dmg)
		{
			if (onceMaxDmg >= dmg) return;

			onceMaxDmg = dmg;
		}

		public int GetHitCount()
		{
			return targetList.Count;
		}

		public int GetDieCount()
		{
			return dieList.Count;
		}

		/// <summary>
		/// Counts deaths, leaving out the executer's own and any marked isNoTriggerKill. Example:
		/// dieList holding the executer, a normal enemy and a no-trigger enemy gives 1.
		/// </summary>
		public int GetKillCount()
		{
			int killCount = 0;
			foreach (var dieInfo in dieList)
			{
				if (dieList != null && dieInfo.underAttacker == this.executer) continue;

				if (!dieInfo.underAttacker.isNoTriggerKill)
					killCount++;
			}
			return killCount;
		}

		public void AddDieInfo(CharacterUnderAttackInfo underAttInfo)
		{
			dieList.Add(underAttInfo);
		}

		/// <summary>
		/// There is no duplicate check, so GetHitCount counts hits, while GetUniqueUnderAttackers
		/// collapses repeats of the same character.
		/// </summary>
		public void TryAddHitter(CharacterUnderAttackInfo underAttInfo)
		{
			targetList.Add(underAttInfo);
			UpdateIsSuccessAttack(underAttInfo);
			UpdateIsSuccessHit(underAttInfo);
		}

		void UpdateIsSuccessAttack(CharacterUnderAttackInfo underAttInfo)
		{
			if (isSuccessAttack) return;
			if (underAttInfo.IsNotAttackAction()) return;

			isSuccessAttack = true;
		}

		void UpdateIsSuccessHit(CharacterUnderAttackInfo underAttInfo)
		{
			if (isSuccessHit) return;
			if (underAttInfo.IsSuccessHit()) isSuccessHit = true;
		}

		public void AddReturnAttackerInfo(CharacterUnderAttackInfo returnAttInfo)
		{
			returnAttackList.Add(returnAttInfo);
		}

		/// <summary>
		/// Keeps the order of first appearance and skips null under-attackers.
		/// </summary>
		public List<CharacterBase> GetUniqueUnderAttackers()
		{
			var result = new List<CharacterBase>();
			foreach (var targetInfo in targetList)
			{
				CharacterBase underAttacker = targetInfo.underAttacker;
				if (underAttacker == null) continue;

				if (!result.Contains(underAttacker))
					result.Add(underAttacker);
			}
			return result;
		}
	}
}
