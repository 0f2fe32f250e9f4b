/*
 * Keeps the status flags held by one character and turns them into game effects. Other systems
 * add, subtract and remove flag entries, and query them for damage, defence and multiplier
 * modifiers. They also call the round, action, attack and fight hooks, which walk each entry's
 * data functions and react by flag type. Every add goes through AddNewFlag, which applies
 * immunity, bonus amounts from the holder's and the attacker's flags, and merging with an existing
 * entry of the same name. The static helpers apply card, equipment and reaction flags across
 * several characters by reaching into each one's instance. Most hooks iterate a copy of the list,
 * because the effects they trigger add or remove entries mid-pass, and visible changes are queued
 * into ShowSymbolTextInfos and VisualActionsCommand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survivor
{
/// <summary>
/// Enumerating an instance yields the held CharacterFlagInfo entries in list order, which is
/// insertion order since new entries are only ever appended; the static members use this to walk
/// another character's flags through its usingCharaFlags.
/// </summary>
public class UsingCharacterFlags : IEnumerable<CharacterFlagInfo>
{
    /// <summary>
    /// The iterator reads by index and rechecks Count on each step, so unlike List's own enumerator
    /// it never throws when the list changes mid-loop: entries appended during a loop are visited,
    /// and removing the current or an earlier entry makes the loop skip the entry that slides into
    /// the freed index.
    /// </summary>
    public IEnumerator<CharacterFlagInfo> GetEnumerator()
    {
        for (int i = 0; i < flagInfos.Count; i++)
        {
            yield return flagInfos[i];
        }
    }

    /// <summary>
    /// Non-generic form required by IEnumerable; it hands back the same index-based iterator.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Entries in insertion order, at most one per flag name when added through AddNewFlag, since
    /// it merges by key. An entry may sit at amount 0 (SetZeroOnRoundEnter, zero-valued adds);
    /// entries leave only through the removal methods, the round hooks, Clear and
    /// SubtractAmountAndRemove.
    /// </summary>
    private List<CharacterFlagInfo> flagInfos = new List<CharacterFlagInfo>();

    /// <summary>
    /// Owner whose hp, block, activity and tile these flags act on, and the character named in the
    /// symbol text the instance queues for its own flags.
    /// </summary>
    private CharacterBase _character;


    // 建構子
    public UsingCharacterFlags(CharacterBase character)
    {
        // The owner is set once here and nothing in the class reassigns it.
        _character = character;
    }

    public void Clear()
    {
        // Drops every entry at once, without queueing symbol text or telling GameProgress.
        flagInfos.Clear();
    }

    public int Count()
    {
        // A method rather than a property; as an instance method it takes precedence over LINQ's
        // Count() extension that IEnumerable would otherwise supply.
        return flagInfos.Count;
    }

    public bool HasFlag(CharacterFlagData flagData)
    {
        // Matches on the data object with ==, not on the name key AddNewFlag merges by; false on
        // an empty list.
        return flagInfos.Any(obj => obj.data == flagData);
    }

    public bool HasFlag(CharacterFlagType flagType)
    {
        // True as soon as any function of any held entry has the given type; entries at amount 0
        // still count, and isActive is not consulted.
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                if (charaFlagFunc.type == flagType)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public List<CharacterFlagInfo> GetFlagInfos(CharacterFlagType flagType)
    {
        // Collects entries owning at least one function of the type; an entry whose data carries
        // two such functions is added once per function, so the same entry can appear twice. The
        // result is empty, never null, when nothing matches.
        List<CharacterFlagInfo> retFlags = new List<CharacterFlagInfo>();
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                if (charaFlagFunc.type == flagType)
                {
                    retFlags.Add(charaFlagInfo);
                }
            }
        }
        return retFlags;
    }

    public List<CharacterFlagInfo> GetFlagInfosByOrder()
    {
        // Sorts a copy, so the insertion order that every other method walks is left as is.
        List<CharacterFlagInfo> retFlags = new List<CharacterFlagInfo>(flagInfos);
        retFlags.Sort((a, b) => {
            // Higher showSortingOrder comes first: orders 5, 1, 3 come out as 5, 3, 1. List.Sort
            // is unstable, so entries with equal order may come out in any relative order.
            return a.data.showSortingOrder == b.data.showSortingOrder ? 0 : a.data.showSortingOrder > b.data.showSortingOrder ? -1 : 1;
        });
        return retFlags;
    }

    public CharacterFlagInfo GetFlagInfo(CharacterFlagData flagData)
    {
        // Linear search by data, returning the first match or null.
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            if (charaFlagInfo.data == flagData)
            {
                return charaFlagInfo;
            }
        }
        return null;
    }

    public CharacterFlagInfo GetFirstFlagInfo(CharacterFlagType flagType)
    {
        // Like HasFlag by type, but returns the earliest entry in insertion order that owns a
        // matching function, or null.
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                if (charaFlagFunc.type == flagType)
                {
                    return charaFlagInfo;
                }
            }
        }
        return null;
    }

    public float GetMulitplyeValueOfFlagInfo(CharacterFlagType flagType)
    {
        // Product of amount × value over every matching function, starting from 1 so that no match
        // means no change. Example: amount 2 with value 1.5 gives 3, then amount 1 with value 0.5
        // gives 1.5. One matching entry at amount 0 makes the whole product 0.
        float retValue = 1f;
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            var amount = charaFlagInfo.amount;
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                if (charaFlagFunc.type == flagType)
                {
                    retValue *= (amount * charaFlagFunc.value);
                }
            }
        }
        return retValue;
    }

    public int GetTotalValueOfFlagInfos(CharacterFlagType flagType)
    {
        // Sum of amount × value over matching functions, with value cast to int first, which
        // truncates toward zero: amount 3 with value 1.7 adds 3, not 5. No match returns 0.
        int retValue = 0;
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            var amount = charaFlagInfo.amount;
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                if (charaFlagFunc.type == flagType)
                {
                    retValue += (amount * (int)charaFlagFunc.value);
                }
            }
        }
        return retValue;
    }

    public bool IsActive(CharacterFlagType flagType)
    {
        // True only when some entry owning a function of this type currently has isActive set; a
        // type with no entries gives false.
        List<CharacterFlagInfo> flagInfos = GetFlagInfos(flagType);
        if (flagInfos == null || flagInfos.Count <= 0)
        {
            return false;
        }
        if (flagInfos != null)
        {
            foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
            {
                if (charaFlagInfo.isActive)
                {
                    return true;
                }
            }
        }
        return false;
    }


    private bool IsIgnoreAddFlag(CharacterFlagData dstFlag)
    {
        // Immunity test on the receiving side: any held entry with an IgnoreCharaFlag function
        // whose charaFlagRef is the incoming data blocks the add, whatever that entry's amount or
        // isActive state.
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                if (charaFlagFunc.type == CharacterFlagType.IgnoreCharaFlag
                    && charaFlagFunc.charaFlagRef == dstFlag)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Main entry point for gaining a flag. Returns -1 when the add is refused, otherwise the
    /// amount actually added after bonuses, which callers test with IsSuccessAddNewFlag and show as
    /// symbol text. underAttackInfo is passed only when the flag comes from an attack; it enables
    /// the Hemorrhage gate, the attacker's bonus and recording on the hit record. isSkipExtra drops
    /// only the holder's own AddExtraFlagToSelf bonus, not the attacker's.
    /// </summary>
    public int AddNewFlag(CharacterFlagData data, int addAmount, bool isSkipExtra = false, CharacterUnderAttackInfo underAttackInfo = null)
    {
        var fail = -1;
        // A flag carrying a Hemorrhage function, when applied through an attack, needs the hit to
        // have got through as unblocked hurt; otherwise it is refused before immunity or bonuses
        // are looked at.
        if (underAttackInfo != null)
        {
            if (data.HasAnyFlagType(CharacterFlagType.Hemorrhage) && !underAttackInfo.IsSuccessUnblockHurt())
            {
                return fail;
            }
        }

        // 免疫
        if (IsIgnoreAddFlag(data))
        {
            // An immune refusal leaves the list and the hit record untouched and only logs.
            Debug.Log("[UsingCharacterFlag] TryAddFlag 免疫: " + data.name);
            return fail;
        }

        // Every held entry with an AddExtraFlagToSelf function pointing at the incoming data adds
        // its own amount: gaining 2 while holding such an entry at amount 1 gives 3. Several such
        // entries or functions stack.
        if (!isSkipExtra)
        {
            // 額外給自身
            foreach (CharacterFlagInfo charaFlagInfo in this.flagInfos)
            {
                CharacterFlagData charaFlagData = charaFlagInfo.data;
                foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
                {
                    if (charaFlagFunc.type == CharacterFlagType.AddExtraFlagToSelf)
                    {
                        if (charaFlagFunc.charaFlagRef != null)
                        {
                            if (charaFlagFunc.charaFlagRef == data)
                            {
                                addAmount += charaFlagInfo.amount;
                            }
                        }
                    }
                }
            }
        }

        // 額外給Attacker
        if (underAttackInfo != null)
        {
            // The attacker's AddExtraFlagToDst entries pointing at the incoming data add their
            // amounts too; continuing the example, an attacker entry at 3 raises the total to 6. A
            // null attacker contributes nothing.
            var attacker = underAttackInfo.attacker;
            if (attacker != null)
            {
                foreach (CharacterFlagInfo charaFlagInfo in attacker.usingCharaFlags)
                {
                    CharacterFlagData charaFlagData = charaFlagInfo.data;
                    foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
                    {
                        if (charaFlagFunc.type == CharacterFlagType.AddExtraFlagToDst)
                        {
                            if (charaFlagFunc.charaFlagRef != null)
                            {
                                if (charaFlagFunc.charaFlagRef == data)
                                {
                                    addAmount += charaFlagInfo.amount;
                                }
                            }
                        }
                    }
                }
            }

            // The combined amount is recorded on the hit record before the merge step below, so it
            // is recorded even when that step refuses the add.
            underAttackInfo.RecordCharacterFlagToUnderAttacker(data, addAmount);
        }

        // 一般狀況
        string dataName = data.name;
        // Entries are matched by key, which is the data's name at creation, so two data objects
        // sharing a name merge into whichever entry came first and keep that entry's data.
        var flag = this.flagInfos.Find(obj => obj.key == dataName);
        if (flag == null)
        {
            // A new entry starts with the combined amount and is appended after all existing
            // entries; the return value is that same amount.
            this.flagInfos.Add(new CharacterFlagInfo(
                dataName
                , data
                , addAmount
            ));
            return addAmount;
        }
        else
        {
            // 持久狀態所屬，皆不加到同類型狀態，除非是直接命名同名
            if (!flag.HasAnyFlagParams(default(CharacterFlagParams)))
            {
                // An existing entry whose HasAnyFlagParams check against the default
                // CharacterFlagParams value is false refuses stacking: the result is -1 and its
                // amount is unchanged.
                return fail;
            }

            // Stacking adds onto the held amount, and the return is the amount added, not the new
            // total: adding 2 onto 4 returns 2 and leaves 6.
            flag.amount += addAmount;
            return addAmount;
        }
    }

    public bool IsSuccessAddNewFlag(int result)
    {
        // Zero counts as success; -1 marks a refusal.
        return result >= 0;
    }

    /// <summary>
    /// Adds a flag to this character and queues symbol text with the amount AddNewFlag really
    /// applied. Used for self-triggered effects and by the static AddCharaFlagToChara for other
    /// characters. Returns false when the add is refused or the owner is inactive.
    /// </summary>
    private bool AddNewFlagAndSymbolText(CharacterFlagData addFlagData, int addAmount, ref ShowSymbolTextInfos symbolTextInfos, CharacterUnderAttackInfo underAttackInfo = null)
    {
        addAmount = AddNewFlag(addFlagData, addAmount, isSkipExtra: false, underAttackInfo: underAttackInfo);
        if (!IsSuccessAddNewFlag(addAmount))
        {
            return false;
        }
        // The flag is already stored at this point; an inactive owner only skips the symbol text,
        // while the result is still false.
        if (!_character.isActive)
        {
            return false;
        }
        symbolTextInfos.AddInfo(_character, addFlagData, addAmount);
        return true;
    }

    private void AddShowSymbolTextInfo(ref ShowSymbolTextInfos symbolTextInfos, CharacterFlagData flagData, int amount)
    {
        // Loss text is suppressed when the owner stands on no tile, whereas
        // AddNewFlagAndSymbolText tests isActive instead.
        if (_character.locationTile == null)
        {
            return;
        }
        symbolTextInfos.AddInfo(_character, flagData, amount);
    }


    /// <summary>
    /// Subtracts from the first entry whose data matches. Returns false when the amount is negative
    /// (logged as an error) or no entry matches. Reaching 0 or below removes the entry; subtracting
    /// 0 from an entry already at 0 removes it too.
    /// </summary>
    public bool TrySubtractFlag(CharacterFlagData flagData, int amount)
    {
        if (amount < 0)
        {
            Debug.LogError("[UsingCharacterFlag] TrySubtractFlag fail, amount < 0: " + amount);
            return false;
        }
        var findFlag = this.flagInfos.Find(delegate (CharacterFlagInfo o)
        {
            return o.data == flagData;
        });
        if (findFlag == null)
        {
            return false;
        }
        SubtractAmountAndRemove(findFlag, amount);
        return true;
    }

    /// <summary>
    /// Same as above for an entry the caller already holds; List.Remove leaves the list unchanged
    /// if that entry is not in it.
    /// </summary>
    public bool TrySubtractFlag(CharacterFlagInfo flagInfo, int amount)
    {
        if (flagInfo == null)
        {
            return false;
        }
        if (amount < 0)
        {
            Debug.LogError("[UsingCharacterFlag] TrySubtractFlag fail, amount < 0: " + amount);
            return false;
        }
        SubtractAmountAndRemove(flagInfo, amount);
        return true;
    }


    /// <summary>
    /// Scans from the end, so it removes and returns the most recently added entry having the type,
    /// one per call, or null when none does. No symbol text is queued.
    /// </summary>
    public CharacterFlagInfo RemoveFlag(CharacterFlagType flagType)
    {
        for (int i = flagInfos.Count - 1; i >= 0; i--)
        {
            var flagInfo = flagInfos[i];
            if (flagInfo.HasAnyFlagType(flagType))
            {
                flagInfos.Remove(flagInfo);
                return flagInfo;
            }
        }
        return null;
    }

    /// <summary>
    /// Same backward search by data, removing at most one entry.
    /// </summary>
    public CharacterFlagInfo RemoveFlag(CharacterFlagData flagData)
    {
        for (int i = flagInfos.Count - 1; i >= 0; i--)
        {
            var flagInfo = flagInfos[i];
            if (flagInfo.data == flagData)
            {
                flagInfos.Remove(flagInfo);
                return flagInfo;
            }
        }
        return null;
    }


    /// <summary>
    /// Adds up raw amounts of entries having the type, once per entry however many matching
    /// functions it owns, unlike GetTotalValueOfFlagInfos, which counts per function and scales by
    /// value.
    /// </summary>
    public int GetAllAmount(CharacterFlagType flagType)
    {
        int total = 0;
        foreach (var charaFlagInfo in flagInfos)
        {
            if (charaFlagInfo.HasAnyFlagType(flagType))
            {
                total += charaFlagInfo.amount;
            }
        }
        return total;
    }


    /// <summary>
    /// Amount of the first entry with this data, or 0 when absent, so an absent flag and one held
    /// at 0 read the same.
    /// </summary>
    public int GetAmount(CharacterFlagData flagData)
    {
        var flag = this.flagInfos.Find(delegate (CharacterFlagInfo obj)
        {
            return obj.data == flagData;
        });
        if (flag == null)
        {
            return 0;
        }
        return flag.amount;
    }



    /// <summary>
    /// Flat bonus to outgoing damage, summed per function: Strength adds the amount, SubStrength
    /// subtracts it, AddDmgByValue adds the truncated value. Strength 3 with SubStrength 1 gives 2.
    /// The total can go negative, and isActive is not consulted.
    /// </summary>
    public int GetAddDamageOnAttack()
    {
        var addValue = 0;
        foreach (var charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.Strength:
                        addValue += charaFlagInfo.amount;
                        break;
                    case CharacterFlagType.SubStrength:
                        addValue -= charaFlagInfo.amount;
                        break;
                    case CharacterFlagType.AddDmgByBlock:
                        // Adds the owner's whole current block once per such function, not scaled
                        // by the entry's amount: block 5 adds 5 whether the amount is 1 or 4.
                        addValue += _character.blockValue;
                        break;
                    case CharacterFlagType.AddDmgByValue:
                        addValue += (int)charaFlagFunc.value;
                        break;
                }
            }
        }
        return addValue;
    }


    /// <summary>
    /// Flat extra damage taken: the sum of the amounts of the defender's entries, counted once per
    /// Hemorrhage function.
    /// </summary>
    public int GetAddDamangeOnUnderAttack()
    {
        var addValue = 0;
        foreach (var charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.Hemorrhage:
                        addValue += charaFlagInfo.amount;
                        break;
                }
            }
        }
        return addValue;
    }



    /// <summary>
    /// Scales outgoing damage by each active entry's multiplier functions in list order, rounding
    /// after every step, so order can change the result: 10 × 1.5 = 15, then × 1.25 = 18.75 → 19.
    /// Mathf.RoundToInt sends halves to the even integer, so 2.5 becomes 2. Inactive entries are
    /// skipped. A null dstChar only disables the target-dependent case.
    /// </summary>
    public int MultiplyDamageOnAttack(int attackPower, CharacterBase dstChar)
    {
        foreach (var charaFlagInfo in flagInfos)
        {
            if (charaFlagInfo.isActive)
            {
                CharacterFlagData charaFlagData = charaFlagInfo.data;
                foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
                {
                    var flagType = charaFlagFunc.type;
                    switch (flagType)
                    {
                        case CharacterFlagType.MultiplyDmgOnAtt:
                        case CharacterFlagType.MultiplyDmgOnBothAtt:
                            // MultiplyDmgOnBothAtt is also handled in MultiplyDamageOnUnderAttack,
                            // so one such function scales both dealt and taken damage.
                            attackPower = Mathf.RoundToInt(attackPower * charaFlagFunc.value);
                            break;
                        case CharacterFlagType.MultiplyDmgByDstHasCharaFlag:
                            if (dstChar != null)
                            {
                                CharacterFlagData dstCharaFlag = charaFlagFunc.charaFlagRef;
                                if (dstCharaFlag != null)
                                {
                                    // Bonus on top of 1.0 that grows with this entry's amount:
                                    // amount 2 and value 0.25 give 1.5, turning 10 into 15. It
                                    // applies once per such function, however much of the flag the
                                    // target holds.
                                    if (dstChar.usingCharaFlags.HasFlag(dstCharaFlag))
                                    {
                                        // 針對 1.0 計算
                                        var calRatio = 1f + (charaFlagInfo.amount * charaFlagFunc.value);
                                        attackPower = Mathf.RoundToInt(attackPower * calRatio);
                                    }
                                }
                            }
                            break;
                        case CharacterFlagType.MultiplyDmgBySrcHasCharaFlag:
                            {
                                CharacterFlagData srcCharaFlag = charaFlagFunc.charaFlagRef;
                                if (srcCharaFlag != null)
                                {
                                    // Self-condition: the multiplier applies only while this same
                                    // character holds the referenced flag, and it does not scale
                                    // with amount.
                                    if (HasFlag(srcCharaFlag))
                                    {
                                        attackPower = Mathf.RoundToInt(attackPower * charaFlagFunc.value);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        return attackPower;
    }

    /// <summary>
    /// Incoming-damage counterpart: only the two plain multiplier types apply, on active entries in
    /// list order, with rounding after each step.
    /// </summary>
    public int MultiplyDamageOnUnderAttack(int attackPower)
    {
        foreach (var charaFlagInfo in flagInfos)
        {
            if (charaFlagInfo.isActive)
            {
                CharacterFlagData charaFlagData = charaFlagInfo.data;
                foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
                {
                    var flagType = charaFlagFunc.type;
                    switch (flagType)
                    {
                        case CharacterFlagType.MultiplyDmgOnUnderAtt:
                        case CharacterFlagType.MultiplyDmgOnBothAtt:
                            attackPower = Mathf.RoundToInt(attackPower * charaFlagFunc.value);
                            break;
                    }
                }
            }
        }
        return attackPower;
    }

    /// <summary>
    /// Net hard defence: HardDef amounts are added and SubHardDef amounts subtracted, so 4 and 1
    /// give 3; the total may be negative.
    /// </summary>
    public int GetAddDefendOnDoAction()
    {
        int retValue = 0;
        foreach (var charaFlagInfo in flagInfos)
        {
            var amount = charaFlagInfo.amount;
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.HardDef:
                        retValue += amount;
                        break;
                    case CharacterFlagType.SubHardDef:
                        retValue -= amount;
                        break;
                }
            }
        }
        return retValue;
    }

    /// <summary>
    /// Settles persistent flags at the end of a fight by telling GameProgress, by key, which to
    /// drop and which to reduce; the live list here is not modified. Returns the mission entries so
    /// the caller can judge them.
    /// </summary>
    public List<CharacterFlagInfo> UpdateCharacterKeepFlagsOnEndFight(GameProgress gp)
    {
        List<CharacterFlagInfo> retMissionFlags = new List<CharacterFlagInfo>();

        var charaFlagInfos = new List<CharacterFlagInfo>(flagInfos); // 副本
        foreach (CharacterFlagInfo charaFlagInfo in charaFlagInfos)
        {
            // 任務
            if (IsMission(charaFlagInfo))
            {
                retMissionFlags.Add(charaFlagInfo);
            }

            // RemoveOnEndFight wins over SubClearOnEndFight through the else-if. Mission entries
            // are still checked for these params after being collected.
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.RemoveOnEndFight))
            {
                gp.RemoveCharacterFlagKeepInfo(charaFlagInfo.key);
            }
            else if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnEndFight))
            {
                gp.SubClearCharacterFlagKeepInfo(charaFlagInfo.key);
            }
        }

        return retMissionFlags;
    }

    /// <summary>
    /// An entry counts as a mission only when its data status is Mission and it owns a MissionPass
    /// function; status Mission without one is ignored.
    /// </summary>
    private bool IsMission(CharacterFlagInfo flagInfo)
    {
        if (flagInfo.data.buffStatus != CharacterFlagBuffStatus.Mission)
        {
            return false;
        }
        foreach (CharacterFlagFunction charaFlagFunc in flagInfo.data.functions)
        {
            var flagType = charaFlagFunc.type;
            switch (flagType)
            {
                case CharacterFlagType.MissionPass:
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Passes only when every MissionPass function reports a pass, so an entry with none passes.
    /// resultStr is always filled as three lines: the keyword in the mission title colour, the
    /// description for the entry's amount, and the localized success or fail text in green or red
    /// rich-text tags.
    /// </summary>
    public static bool IsMissionPass(CharacterFlagInfo flagInfo, GamePlayController gpCtrl, out string resultStr)
    {
        bool retIsPass = true;
        foreach (CharacterFlagFunction charaFlagFunc in flagInfo.data.functions)
        {
            var flagType = charaFlagFunc.type;
            switch (flagType)
            {
                case CharacterFlagType.MissionPass:
                    if (!charaFlagFunc.IsMissionPass(gpCtrl))
                    {
                        retIsPass = false;
                    }
                    break;
            }
        }

        // ToHtmlStringRGBA gives eight hex digits without the leading #, which the format string
        // supplies.
        Color kwTitleColor = GameColorData.instance.KW_TITLE_MISSION;
        var nameStr = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(kwTitleColor), flagInfo.data.GetKeyword());
        string resultReason = null;
        if (retIsPass)
        {
            resultReason = string.Format("<color=green>{0}</color>", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_MissionSuccess));
        }
        else
        {
            resultReason = string.Format("<color=red>{0}</color>", StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_MissionFail));
        }

        resultStr = string.Format("{0}\n{1}\n{2}", nameStr, flagInfo.data.GetDesc(flagInfo.amount, gpCtrl), resultReason);
        return retIsPass;
    }

    /// <summary>
    /// Coroutine that runs the outcome functions in the data's order: MissionReward ones when
    /// isAllPass, MissionFail ones otherwise. Each DoMissionResult call is made only when iteration
    /// reaches it, after the previous yielded value has been taken. isAllPass comes from the caller
    /// and is not recomputed.
    /// </summary>
    public static IEnumerator DoMissionFunctions(bool isAllPass, CharacterFlagInfo flagInfo, GamePlayController gpCtrl, CharacterBase theHero)
    {
        if (isAllPass)
        {
            foreach (CharacterFlagFunction charaFlagFunc in flagInfo.data.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.MissionReward:
                        yield return charaFlagFunc.DoMissionResult(gpCtrl, theHero);
                        break;
                }
            }
        }
        else
        {
            foreach (CharacterFlagFunction charaFlagFunc in flagInfo.data.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.MissionFail:
                        yield return charaFlagFunc.DoMissionResult(gpCtrl, theHero);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Round start hook. Each entry first fires its round-start functions, then may lose amount or
    /// be removed according to its params, unless it was added this round or in the player round
    /// and carries the matching skip param. The loop runs on a snapshot because effects and
    /// removals change the live list; entries created by effects during the pass are not in the
    /// snapshot and wait for the next call.
    /// </summary>
    public void UpdateOnRoundEnter(ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        var charaFlagInfos = new List<CharacterFlagInfo>(flagInfos); // 副本
        foreach (CharacterFlagInfo charaFlagInfo in charaFlagInfos)
        {
            // Effects run before the skip checks, so a freshly added entry still fires; only its
            // decay is held back.
            ExecuteCharFlagInfoOnRoundEnter(charaFlagInfo, ref symbolInfos, visualCmd, exeSystem);

            // 當回新增，不扣或移走
            var isAddInThisRound = charaFlagInfo.isAddInThisRound;
            var isAddInPlayerRound = charaFlagInfo.isAddInPlayerRound;
            // Two independent skip rules, each needing both the timing fact on the entry and its
            // matching param.
            if (isAddInThisRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInThisRound))
            {
                continue;
            }
            if (isAddInPlayerRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInPlayerRound))
            {
                continue;
            }

            // RemoveOnRoundEnter drops the whole entry and shows its full amount as a loss. The
            // else-if chain lets at most one of the three decay params act per call.
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.RemoveOnRoundEnter))
            {
                flagInfos.Remove(charaFlagInfo);
                AddShowSymbolTextInfo(ref symbolInfos, charaFlagInfo.data, -charaFlagInfo.amount);
            }
            else if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnRoundEnter))
            {
                // Decay by one per round: an entry at 3 goes to 2, then 1, then is removed on the
                // third round. SubtractAmountAndRemove edits the live list, which is why the loop
                // walks the snapshot.
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                AddShowSymbolTextInfo(ref symbolInfos, charaFlagInfo.data, -subAmount);
            }
            else if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SetZeroOnRoundEnter))
            {
                // The reset keeps the entry in the list and queues no symbol text.
                charaFlagInfo.amount = 0;
            }
        }
    }

    /// <summary>
    /// Dispatches one entry's round-start functions by type; an entry with several functions fires
    /// them all in their data order.
    /// </summary>
    private void ExecuteCharFlagInfoOnRoundEnter(CharacterFlagInfo flagInfo, ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        CharacterFlagData charaFlagData = flagInfo.data;
        foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
        {
            var flagType = charaFlagFunc.type;
            switch (flagType)
            {
                // Grants the referenced flag to self with this entry's amount as the base, before
                // AddNewFlag adds bonuses.
                case CharacterFlagType.AddFlagToSelfOnRoundSt:
                    CharacterFlagData addFlagData = charaFlagFunc.charaFlagRef;
                    var addAmount = flagInfo.amount;
                    AddNewFlagAndSymbolText(addFlagData, addAmount, ref symbolInfos);
                    break;
                // The condition flag is charaFlagRefPlus, checked on this character; the granted
                // flag is charaFlagRef.
                case CharacterFlagType.AddFlagByHasFlagOnRoundSt:
                    CharacterFlagData checkFlag = charaFlagFunc.charaFlagRefPlus;
                    if (HasFlag(checkFlag))
                    {
                        addFlagData = charaFlagFunc.charaFlagRef;
                        addAmount = flagInfo.amount;
                        AddNewFlagAndSymbolText(addFlagData, addAmount, ref symbolInfos);
                    }
                    break;
                // Raises max hp and then heals by the same amount; the effect is played with
                // AddHp's return value rather than the raise. Nothing happens for inactive owners
                // or amounts of 0 or less.
                case CharacterFlagType.AddHpLimitOnRoundSt:
                    if (_character.isActive)
                    {
                        int addValue = flagInfo.amount;
                        if (addValue > 0)
                        {
                            _character.AddHpMax(addValue);
                            addValue = _character.AddHp(addValue);
                            visualCmd.Add(exeSystem.PlayAddHpLimitEffect(_character, addValue), 0, CommandWaitRate.Short);
                        }
                    }
                    break;
                case CharacterFlagType.AddDefOnRoundSt:
                    if (_character.isActive)
                    {
                        // Block is amount × value rounded half-to-even, e.g. 3 × 0.5 = 1.5 → 2;
                        // DoAddBlock ignores results of 0 or less.
                        int addValue = Mathf.RoundToInt((flagInfo.amount * charaFlagFunc.value));
                        DoAddBlock(_character, addValue, visualCmd, exeSystem);
                    }
                    break;
            }
        }
    }





    /// <summary>
    /// Player round start: fires the player-round-start functions, re-enables entries not holding
    /// SkipResumeActiveOnPlayerRoundEnter, then applies decay under the same skip rules as the
    /// other round hooks.
    /// </summary>
    public void UpdateOnPlayerRoundEnter(ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        var charaFlagInfos = new List<CharacterFlagInfo>(flagInfos); // 副本
        foreach (CharacterFlagInfo charaFlagInfo in charaFlagInfos)
        {
            ExecuteCharFlagInfoOnPlayerRoundEnter(charaFlagInfo, visualCmd, exeSystem);

            // Re-enabling happens before the skip checks, so entries spared from decay are still
            // switched back on. This is what reverses DisableActive from
            // UpdateActiveOfCharacterFlagsOnPlayCard.
            if (!charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipResumeActiveOnPlayerRoundEnter))
            {
                charaFlagInfo.EnableActive();
            }

            // 當回新增，不扣或移走
            var isAddInThisRound = charaFlagInfo.isAddInThisRound;
            var isAddInPlayerRound = charaFlagInfo.isAddInPlayerRound;
            if (isAddInThisRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInThisRound))
            {
                continue;
            }
            if (isAddInPlayerRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInPlayerRound))
            {
                continue;
            }

            // Only SubClear decay applies at player round start; no remove or zero param is
            // checked here.
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnPlayerRoundEnter))
            {
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                AddShowSymbolTextInfo(ref symbolInfos, charaFlagInfo.data, -subAmount);
            }
        }
    }

    /// <summary>
    /// AddHpOnPlayerRoundSt heals the owner by the entry's amount when positive and plays the heal
    /// effect with the value AddHp returns.
    /// </summary>
    private void ExecuteCharFlagInfoOnPlayerRoundEnter(CharacterFlagInfo flagInfo, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        CharacterFlagData charaFlagData = flagInfo.data;
        foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
        {
            var flagType = charaFlagFunc.type;
            switch (flagType)
            {
                case CharacterFlagType.AddHpOnPlayerRoundSt:
                    int addValue = flagInfo.amount;
                    if (addValue > 0)
                    {
                        addValue = _character.AddHp(addValue);
                        visualCmd.Add(exeSystem.PlayHealEffect(_character, addValue), 0, CommandWaitRate.Short);
                    }
                    break;
            }
        }
    }



    /// <summary>
    /// Round end counterpart of UpdateOnRoundEnter: round-exit functions first, then
    /// RemoveOnRoundExit or SubClearOnRoundExit under the same skip rules, on a snapshot of the
    /// list.
    /// </summary>
    public void UpdateOnRoundExit(ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        var charaFlagInfos = new List<CharacterFlagInfo>(flagInfos); // 副本
        foreach (CharacterFlagInfo charaFlagInfo in charaFlagInfos)
        {
            ExecuteCharFlagInfoOnRoundExit(charaFlagInfo, ref symbolInfos, visualCmd, exeSystem);

            // 當回新增，不扣或移走
            var isAddInThisRound = charaFlagInfo.isAddInThisRound;
            var isAddInPlayerRound = charaFlagInfo.isAddInPlayerRound;
            if (isAddInThisRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInThisRound))
            {
                continue;
            }
            if (isAddInPlayerRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInPlayerRound))
            {
                continue;
            }

            // The whole entry is removed and its full amount shown as a loss; SubClear only
            // applies when the remove param is absent.
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.RemoveOnRoundExit))
            {
                flagInfos.Remove(charaFlagInfo);
                AddShowSymbolTextInfo(ref symbolInfos, charaFlagInfo.data, -charaFlagInfo.amount);
            }
            else if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnRoundExit))
            {
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                AddShowSymbolTextInfo(ref symbolInfos, charaFlagInfo.data, -subAmount);
            }
        }
    }

    /// <summary>
    /// Round-end functions; both run only when this character holds the charaFlagRefPlus flag.
    /// </summary>
    private void ExecuteCharFlagInfoOnRoundExit(CharacterFlagInfo flagInfo, ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        CharacterFlagData charaFlagData = flagInfo.data;
        foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
        {
            var flagType = charaFlagFunc.type;
            switch (flagType)
            {
                // Block equals this entry's amount, not scaled by value; DoAddBlock handles 0,
                // negatives and NoBlock.
                case CharacterFlagType.AddDefByHasFlagOnRoundEx:
                    CharacterFlagData checkFlag = charaFlagFunc.charaFlagRefPlus;
                    if (HasFlag(checkFlag))
                    {
                        int addValue = flagInfo.amount;
                        DoAddBlock(_character, addValue, visualCmd, exeSystem);
                    }
                    break;
                // Grants charaFlagRef with this entry's amount as the base, through AddNewFlag's
                // immunity and bonus rules.
                case CharacterFlagType.AddFlagByHasFlagOnRoundEx:
                    checkFlag = charaFlagFunc.charaFlagRefPlus;
                    if (HasFlag(checkFlag))
                    {
                        CharacterFlagData addFlagData = charaFlagFunc.charaFlagRef;
                        var addAmount = flagInfo.amount;
                        AddNewFlagAndSymbolText(addFlagData, addAmount, ref symbolInfos);
                    }
                    break;
            }
        }
    }



    /// <summary>
    /// Player round end: player-round-exit functions, then SubClearOnPlayerRoundExit decay under
    /// the usual skip rules plus one extra rule for enemies.
    /// </summary>
    public void UpdateOnPlayerRoundExit(ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        var charaFlagInfos = new List<CharacterFlagInfo>(flagInfos); // 副本
        foreach (CharacterFlagInfo charaFlagInfo in charaFlagInfos)
        {
            ExecuteCharFlagInfoOnPlayerRoundExit(charaFlagInfo, ref symbolInfos, visualCmd, exeSystem);

            // 當回新增，不扣或移走
            var isAddInThisRound = charaFlagInfo.isAddInThisRound;
            var isAddInPlayerRound = charaFlagInfo.isAddInPlayerRound;
            var isPassedEnemyRoundEnter = charaFlagInfo.isPassedEnemyRoundEnter;
            if (isAddInThisRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInThisRound))
            {
                continue;
            }
            if (isAddInPlayerRound && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubByAddInPlayerRound))
            {
                continue;
            }
            // An enemy holding a SkipSubForFreezeMove entry that has not yet passed an enemy round
            // start keeps its amount this time, so the effect lasts into the next round.
            // Non-enemies and entries that already passed an enemy round start decay normally.
            if (!isPassedEnemyRoundEnter && charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SkipSubForFreezeMove) && _character.IsEnemy())
            {
                Debug.Log("禁錮特規，(敵人專用，讓敵人踩或被我方丟禁錮的效果可以延到下回合)");
                continue;
            }

            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnPlayerRoundExit))
            {
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                AddShowSymbolTextInfo(ref symbolInfos, charaFlagInfo.data, -subAmount);
            }
        }
    }

    /// <summary>
    /// AddFlagByValueOnPlayerRoundEx uses the function's value truncated to int as the base amount,
    /// independent of the entry's amount. AddHpOnPlayerRoundEx heals by the entry's amount when
    /// positive.
    /// </summary>
    private void ExecuteCharFlagInfoOnPlayerRoundExit(CharacterFlagInfo flagInfo, ref ShowSymbolTextInfos symbolInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        CharacterFlagData charaFlagData = flagInfo.data;
        foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
        {
            var flagType = charaFlagFunc.type;
            switch (flagType)
            {
                case CharacterFlagType.AddFlagByValueOnPlayerRoundEx:
                    CharacterFlagData addFlagData = charaFlagFunc.charaFlagRef;
                    int addAmount = (int)charaFlagFunc.value;
                    AddNewFlagAndSymbolText(addFlagData, addAmount, ref symbolInfos);
                    break;
                case CharacterFlagType.AddHpOnPlayerRoundEx:
                    int addValue = flagInfo.amount;
                    if (addValue > 0)
                    {
                        addValue = _character.AddHp(addValue);
                        visualCmd.Add(exeSystem.PlayHealEffect(_character, addValue), 0, CommandWaitRate.Short);
                    }
                    break;
            }
        }
    }


    /// <summary>
    /// Strips every Tile and AuraBuff status entry, whatever its amount, and returns their data in
    /// reverse list order. No symbol text is queued here. Scanning backward keeps the remaining
    /// indexes valid while removing.
    /// </summary>
    public List<CharacterFlagData> RemoveFlagsByTile()
    {
        List<CharacterFlagData> retRemoves = new List<CharacterFlagData>();
        for (int i = flagInfos.Count - 1; i >= 0; i--)
        {
            var flagData = flagInfos[i];
            var status = flagData.data.buffStatus;
            switch (status)
            {
                case CharacterFlagBuffStatus.Tile:
                case CharacterFlagBuffStatus.AuraBuff:
                    flagInfos.Remove(flagData);
                    retRemoves.Add(flagData.data);
                    break;
            }
        }
        return retRemoves;
    }



    /// <summary>
    /// Shared decay step: removes the entry once its amount drops to 0 or below and returns true in
    /// that case. It queues no symbol text; callers do that.
    /// </summary>
    private bool SubtractAmountAndRemove(CharacterFlagInfo flag, int amount)
    {
        flag.amount -= amount;
        if (flag.amount <= 0)
        {
            flagInfos.Remove(flag);
            return true;
        }
        return false;
    }

    /// <summary>
    /// AI counterpart of ExecuteSelfFlagsOnDoAction for an attack. It iterates a ToList copy
    /// because granting flags can change the list.
    /// </summary>
    public void AIExecuteSelfFlagsOnAttack(DoActionResultBundle resultBundle, CardController cardCtrl, ShowSymbolTextInfos symbolTextInfos)
    {
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos.ToList())
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.AddFlagToDstOnHit:
                        if (resultBundle.IsSuccessHit())
                        {
                            DoAddFlagToDstOnAttack(charaFlagInfo, resultBundle, symbolTextInfos);
                        }
                        break;
                    // One card per hero target whose hurt got through unblocked, so two such
                    // targets give two copies. The list is created lazily, so AddCardsToHands is
                    // not called when no target qualifies.
                    case CharacterFlagType.AI_AddCardOnUnblocked:
                        if (resultBundle.IsSuccessHit())
                        {
                            var cardData = charaFlagFunc.cardDataRef;
                            if (cardData != null)
                            {
                                List<Card> newCards = null;
                                foreach (var targetInfo in resultBundle.charaExeResult.targetList)
                                {
                                    if (targetInfo.underAttacker.IsHero() && targetInfo.IsSuccessUnblockHurt())
                                    {
                                        if (newCards == null)
                                        {
                                            newCards = new List<Card>();
                                        }
                                        newCards.Add(new Card(cardData));
                                    }
                                }
                                if (newCards != null)
                                {
                                    cardCtrl.AddCardsToHands(newCards.ToArray());
                                    resultBundle.AddNewCards(newCards);
                                }
                            }
                        }
                        break;
                    // Same as above, but any hero target counts, blocked or not.
                    case CharacterFlagType.AI_AddCardOnHit:
                        if (resultBundle.IsSuccessHit())
                        {
                            var cardData = charaFlagFunc.cardDataRef;
                            if (cardData != null)
                            {
                                List<Card> newCards = null;
                                foreach (var targetInfo in resultBundle.charaExeResult.targetList)
                                {
                                    if (targetInfo.underAttacker.IsHero())
                                    {
                                        if (newCards == null)
                                        {
                                            newCards = new List<Card>();
                                        }
                                        newCards.Add(new Card(cardData));
                                    }
                                }
                                if (newCards != null)
                                {
                                    cardCtrl.AddCardsToHands(newCards.ToArray());
                                    resultBundle.AddNewCards(newCards);
                                }
                            }
                        }
                        break;
                }
            }
        }
    }

    // 因會重覆執行，複製至下方 Late
    public void ExecuteSelfFlagsOnDoAction(DoActionResultBundle resultBundle, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem, ShowSymbolTextInfos symbolTextInfos, CardController cardCtrl, Card usingCard)
    {
        // Reacts to the result of an action the owner just performed, on a ToList snapshot since
        // effects add flags and change amounts. Each function type tests its own condition on the
        // result bundle: kills, an active move, a successful hit or cards played.
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos.ToList())
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    // Draws amount × kills: amount 2 with 3 kills draws 6. The total of
                    // AddCardOnDrawStatus amounts is passed to DrawCards as its second argument.
                    case CharacterFlagType.DrawCardsOnKill:
                        var wasKilledCount = resultBundle.GetKillCount();
                        if (wasKilledCount > 0)
                        {
                            var drawAmount = charaFlagInfo.amount * wasKilledCount;
                            if (drawAmount > 0)
                            {
                                var allDrawCardFlags = GetAllAmount(CharacterFlagType.AddCardOnDrawStatus);
                                DrawCardsInfo drawInfo = cardCtrl.DrawCards(drawAmount, allDrawCardFlags);
                                resultBundle.AddDrawCardsInfo(drawInfo);
                            }
                        }
                        break;
                    case CharacterFlagType.AddFlagToSelfOnKill:
                        var killCount = resultBundle.GetKillCount();
                        if (killCount > 0)
                        {
                            // Rounding happens before the kill multiplier: amount 5 with value 0.5
                            // gives 2.5 → 2 (half to even), then × 2 kills = 4, not 5. The grant
                            // goes through AddCharaFlagToChara, so immunity and bonuses apply,
                            // with no hit record.
                            int addAmount = Mathf.RoundToInt((charaFlagInfo.amount * charaFlagFunc.value)) * killCount;
                            if (addAmount > 0)
                            {
                                var flagData = charaFlagFunc.charaFlagRef;
                                if (flagData != null)
                                {
                                    var flags = new List<AddableCharacterFlagData>();
                                    flags.Add(new AddableCharacterFlagData(flagData, addAmount));
                                    AddCharaFlagToChara(symbolTextInfos, _character, flags, null);
                                }
                            }
                        }
                        break;
                    // Same rounding order as above; the heal passes true as AddHp's second
                    // argument and the effect shows AddHp's returned value.
                    case CharacterFlagType.AddHpOnKill:
                        int wasKillCount = resultBundle.GetKillCount();
                        if (wasKillCount > 0)
                        {
                            int addValue = Mathf.RoundToInt(charaFlagInfo.amount * charaFlagFunc.value) * wasKillCount;
                            if (addValue > 0)
                            {
                                if (addValue > 0)
                                {
                                    addValue = _character.AddHp(addValue, true);
                                    visualCmd.Add(exeSystem.PlayHealEffect(_character, addValue), 0f, CommandWaitRate.Short);
                                }
                            }
                        }
                        break;
                    // The draw count is amount × value rounded, with no positive check in this
                    // case.
                    case CharacterFlagType.DrawCardsOnMoved:
                        if (resultBundle.hasActiveMove)
                        {
                            var drawAmount = Mathf.RoundToInt(charaFlagInfo.amount * charaFlagFunc.value);
                            var allDrawCardFlags = GetAllAmount(CharacterFlagType.AddCardOnDrawStatus);
                            DrawCardsInfo drawInfo = cardCtrl.DrawCards(drawAmount, allDrawCardFlags);
                            resultBundle.AddDrawCardsInfo(drawInfo);
                        }
                        break;
                    // Same handling as in the AI pass; DoAddFlagToDstOnAttack further requires the
                    // result to be DoAttack.
                    case CharacterFlagType.AddFlagToDstOnHit:
                        if (resultBundle.IsSuccessHit())
                        {
                            DoAddFlagToDstOnAttack(charaFlagInfo, resultBundle, symbolTextInfos);
                        }
                        break;
                    // Any active move grants charaFlagRef to self with this entry's amount as the
                    // base.
                    case CharacterFlagType.AddFlagToSelfOnMoved:
                        if (resultBundle.hasActiveMove)
                        {
                            var flagData = charaFlagFunc.charaFlagRef;
                            var flagValue = charaFlagInfo.amount;
                            if (flagData != null)
                            {
                                var flags = new List<AddableCharacterFlagData>();
                                flags.Add(new AddableCharacterFlagData(flagData, flagValue));
                                AddCharaFlagToChara(symbolTextInfos, _character, flags, null);
                            }
                        }
                        break;
                    // Block is amount × value rounded; results of 0 or less are ignored by
                    // DoAddBlock.
                    case CharacterFlagType.AddDefOnMoved:
                        if (resultBundle.hasActiveMove)
                        {
                            var addValue = Mathf.RoundToInt(charaFlagInfo.amount * charaFlagFunc.value);
                            DoAddBlock(_character, addValue, visualCmd, exeSystem);
                        }
                        break;
                    // Creates amount copies of the referenced card; only the cards AddCardsToHands
                    // returns are recorded in the bundle. A missing card reference logs a warning
                    // and adds nothing.
                    case CharacterFlagType.AddCardOnMove:
                        if (resultBundle.hasActiveMove)
                        {
                            var cardData = charaFlagFunc.cardDataRef;
                            if (cardData == null)
                            {
                                Debug.LogWarningFormat("[GamePlayCtrl] AddCardOnMove fail cardRef is null, [{0}]", charaFlagFunc.type.ToString());
                            }
                            else
                            {
                                var cardAmount = charaFlagInfo.amount;
                                var newCards = cardCtrl.CreateNewCards(cardData, cardAmount);
                                List<Card> extraDrawCards = cardCtrl.AddCardsToHands(newCards);
                                if (extraDrawCards != null)
                                {
                                    resultBundle.AddNewCards(extraDrawCards);
                                }
                            }
                        }
                        break;
                    // One amount of block per Status card played in this action: amount 2 and
                    // three Status cards give 6. None played gives 0, which DoAddBlock ignores.
                    case CharacterFlagType.AddDefOnPlayStatus:
                        int playedStatusCnt = resultBundle.GetPlayedCardCount(CardType.Status);
                        int addDefValue = charaFlagInfo.amount * playedStatusCnt;
                        DoAddBlock(_character, addDefValue, visualCmd, exeSystem);
                        break;
                    case CharacterFlagType.SubHpOnPlayCard:
                        int playedCardCnt = resultBundle.GetPlayedCardCountExcludeItem();
                        // Self-damage of amount × value × cards played (items excluded), rounded
                        // once at the end. It then fires the owner's AddFlagToSelfOnHurt flags
                        // with the card count as the hurt count, so three cards triple their
                        // amounts.
                        int subHpValue = Mathf.RoundToInt(charaFlagInfo.amount * charaFlagFunc.value * playedCardCnt);
                        if (subHpValue > 0)
                        {
                            _character.TrueAttack(subHpValue, true);
                            visualCmd.Add(exeSystem.PlayHurtSelfEffect(_character, subHpValue), 0f, CommandWaitRate.Short);

                            _character.usingCharaFlags.DoAddFlagToSelfOnHurt(playedCardCnt, ref symbolTextInfos);
                        }
                        break;
                    // Block of amount × number of targets, counted whether or not each target was
                    // hurt.
                    case CharacterFlagType.AddDefOnHit:
                        if (resultBundle.IsSuccessHit())
                        {
                            List<CharacterUnderAttackInfo> targetList = resultBundle.charaExeResult.targetList;
                            if (targetList != null && targetList.Count != 0)
                            {
                                int addDef = charaFlagInfo.amount * targetList.Count;
                                DoAddBlock(_character, addDef, visualCmd, exeSystem);
                            }
                        }
                        break;
                    // An active move reloads the equipment held in hand, queued on the visual
                    // command.
                    case CharacterFlagType.RollReload:
                        if (resultBundle.hasActiveMove)
                        {
                            exeSystem.PlayReloadEquipmentsInHands(_character, visualCmd);
                        }
                        break;
                    // Stacking counter: successful attacks add to the entry's stack, and every
                    // full target stack is traded for one copy of the referenced card.
                    case CharacterFlagType.StackOnHitToSwapCardToHand:
                        if (resultBundle.IsSuccessHit())
                        {
                            CardData checkCardData = charaFlagFunc.cardDataRef;     // 關聯卡片
                            // Needs a referenced card and a card in use, and the card in use must
                            // not be that same card, so a hit made with the reward card adds no
                            // stack.
                            if (checkCardData != null && usingCard != null && usingCard.data != checkCardData)  // 都不為空，且不包含自已
                            {
                                // The stack is separate from amount: successOfAttack raises the
                                // stack, while amount only feeds GetTargetStackBy.
                                int addStack = resultBundle.charaExeResult.successOfAttack;
                                if (addStack > 0)
                                {
                                    charaFlagInfo.stack += addStack;
                                    symbolTextInfos.AddInfo(_character, charaFlagInfo.data, addStack);
                                }

                                int curStack = charaFlagInfo.stack;
                                int targetStack = charaFlagInfo.data.GetTargetStackBy(charaFlagFunc.stack, charaFlagInfo.amount);
                                if (curStack >= targetStack)
                                {
                                    int rollSthAmount = 1;
                                    // Whole multiples only: stack 5 against a target of 2 gives 2
                                    // cards, costs 4 and leaves 1 for later hits.
                                    int curetStack = curStack / targetStack;
                                    int calStack = curetStack * rollSthAmount;
                                    if (calStack > 0)
                                    {
                                        var gainCards = cardCtrl.CreateNewCards(checkCardData, calStack);
                                        List<Card> extraDrawCards = cardCtrl.AddCardsToHands(gainCards);
                                        if (extraDrawCards != null)
                                        {
                                            resultBundle.AddNewCards(extraDrawCards);
                                        }

                                        int calCostStack = targetStack * curetStack;
                                        charaFlagInfo.stack -= calCostStack;
                                        symbolTextInfos.AddInfo(_character, charaFlagInfo.data, -calCostStack, true);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Second action pass for the one type that reads flags already given to the targets; it sees
    /// whatever each target's addedCharacterFlags holds at the time of the call.
    /// </summary>
    public void ExecuteSelfFlagsOnDoActionLate(DoActionResultBundle resultBundle, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem, ShowSymbolTextInfos symbolTextInfos, CardController cardCtrl)
    {
        foreach (CharacterFlagInfo charaFlagInfo in flagInfos.ToList())
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    // Counts targets, not amounts: each target whose addedCharacterFlags holds the
                    // referenced flag with a positive amount adds one stack, so three such targets
                    // add 3 however much each received.
                    case CharacterFlagType.StackOnAddDstFlagToDraw:

                        if (resultBundle.IsSuccessHit())
                        {
                            CharacterFlagData checkFlag = charaFlagFunc.charaFlagRef;
                            if (checkFlag != null)
                            {
                                List<CharacterUnderAttackInfo> targetInfos = resultBundle.charaExeResult.targetList;
                                if (targetInfos != null && targetInfos.Count != 0)
                                {
                                    int addStack = 0;
                                    foreach (var underInfo in targetInfos)
                                    {
                                        if (underInfo.underAttacker == null || underInfo.addedCharacterFlags == null)
                                        {
                                            continue;
                                        }
                                        // Find returns the first record for the flag on that
                                        // target, so only that record's amount is checked.
                                        var addableInfo = underInfo.addedCharacterFlags.Find(o => o.flagData == checkFlag);
                                        if (addableInfo != null)
                                        {
                                            if (addableInfo.amount > 0)
                                            {
                                                addStack++;
                                            }
                                        }
                                    }

                                    if (addStack > 0)
                                    {
                                        charaFlagInfo.stack += addStack;
                                        symbolTextInfos.AddInfo(_character, charaFlagInfo.data, addStack);
                                    }

                                    int curStack = charaFlagInfo.stack;
                                    int targetStack = charaFlagInfo.data.GetTargetStackBy(charaFlagFunc.stack, charaFlagInfo.amount);
                                    if (curStack >= targetStack)
                                    {
                                        // Every full target stack draws one card: stack 7 with a
                                        // target of 3 draws 2 and keeps 1.
                                        int curetStack = curStack / targetStack;
                                        if (curetStack > 0)
                                        {
                                            var allDrawCardFlges = GetAllAmount(CharacterFlagType.AddCardOnDrawStatus);
                                            DrawCardsInfo drawInfo = cardCtrl.DrawCards(curetStack, allDrawCardFlges);
                                            resultBundle.AddDrawCardsInfo(drawInfo);

                                            int calCostStack = targetStack * curetStack;
                                            charaFlagInfo.stack -= calCostStack;
                                            symbolTextInfos.AddInfo(_character, charaFlagInfo.data, -calCostStack, true);
                                        }
                                    }
                                }                                    
                            }
                        }                         
                        break;
                }
            }
        }
    }

    public void SubClearFlagsOnExecuteAttack(DoActionResultBundle resultBundle, ShowSymbolTextInfos symbolTextInfos)
    {
        // Decays SubClearOnAttack entries only when the action counts as a successful attack.
        if (!resultBundle.IsSuccessAttack())
        {
            return;
        }
        DoSubClearFlagsOnExecuteAttack(symbolTextInfos);
    }

    // 敵藍使用，來源：撞攻卡
    public void AISubClearFlagsOnExecuteAttack(ShowSymbolTextInfos symbolTextInfos)
    {
        // Same decay with no success check.
        DoSubClearFlagsOnExecuteAttack(symbolTextInfos);
    }

    private void DoSubClearFlagsOnExecuteAttack(ShowSymbolTextInfos symbolTextInfos)
    {
        // A backward loop, so removing an entry shifts none still to be visited; each matching
        // entry loses one and shows -1, even when that removes it.
        for (int i = flagInfos.Count - 1; i >= 0; i--)
        {
            CharacterFlagInfo charaFlagInfo = flagInfos[i];
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnAttack))
            {
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                symbolTextInfos.AddInfo(_character, charaFlagInfo.data, -subAmount);
            }
        }
    }

    /// <summary>
    /// Only a Power card decays SubClearOnPowerCard entries; a null card or data does nothing.
    /// </summary>
    public void SubClearFlagsOnPlayedPowerCard(Card usingCard, ShowSymbolTextInfos symbolTextInfos)
    {
        if (usingCard == null)
        {
            return;
        }
        var cardData = usingCard.data;
        if (cardData == null)
        {
            return;
        }
        if (cardData.cardType != CardType.Power)
        {
            return;
        }
        for (int i = flagInfos.Count - 1; i >= 0; i--)
        {
            CharacterFlagInfo charaFlagInfo = flagInfos[i];
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnPowerCard))
            {
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                symbolTextInfos.AddInfo(_character, charaFlagInfo.data, -subAmount);
            }
        }
    }

    /// <summary>
    /// Same pattern for GeneralMove cards and SubClearOnGeneralMove entries.
    /// </summary>
    public void SubClearFlagsOnPlayedGeneralMove(Card usingCard, ShowSymbolTextInfos symbolTextInfos)
    {
        if (usingCard == null)
        {
            return;
        }
        var cardData = usingCard.data;
        if (cardData == null)
        {
            return;
        }
        if (cardData.cardType != CardType.GeneralMove)
        {
            return;
        }
        for (int i = flagInfos.Count - 1; i >= 0; i--)
        {
            CharacterFlagInfo charaFlagInfo = flagInfos[i];
            if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnGeneralMove))
            {
                int subAmount = 1;
                SubtractAmountAndRemove(charaFlagInfo, subAmount);
                symbolTextInfos.AddInfo(_character, charaFlagInfo.data, -subAmount);
            }
        }
    }


    /// <summary>
    /// Adds flags taken from one of the attacker's own entries onto each non-item target. It runs
    /// only for a DoAttack result that has targets.
    /// </summary>
    private void DoAddFlagToDstOnAttack(CharacterFlagInfo flagInfo, DoActionResultBundle resultBundle, ShowSymbolTextInfos addSymbolTextInfos)
    {
        if (resultBundle.result != DoActionResult.DoAttack)
        {
            return;
        }
        var targetList = resultBundle.charaExeResult.targetList;
        if (targetList == null || targetList.Count == 0)
        {
            return;
        }
        CharacterFlagData charaFlagData = flagInfo.data;
        // Every function of the entry that has a charaFlagRef is treated as a flag to apply,
        // whatever its type; functions without one are logged and skipped.
        foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
        {
            CharacterFlagData dstFlagData = charaFlagFunc.charaFlagRef;
            if (dstFlagData == null)
            {
                Debug.LogWarning("[UsingCharaFlag] DoAddFlagToDstOnAttack fail, charaFlagRef is null: " + charaFlagFunc.type.ToString());
                continue;
            }

            // 迴圈敵人
            foreach (CharacterUnderAttackInfo targetInfo in targetList)
            {
                var chara = targetInfo.underAttacker;
                if (chara.IsItem())
                {
                    continue;
                }

                var addAmount = flagInfo.amount;
                // Passing targetInfo makes the target's AddNewFlag apply the Hemorrhage gate, the
                // attacker's AddExtraFlagToDst bonus and the hit record, with immunity checked on
                // the target's own list. The base amount is the attacker entry's amount.
                addAmount = chara.usingCharaFlags.AddNewFlag(dstFlagData, addAmount, isSkipExtra: false, underAttackInfo: targetInfo);
                if (chara.usingCharaFlags.IsSuccessAddNewFlag(addAmount) && chara.isActive)
                {
                    // The view refresh and symbol text happen only for a successful add on an
                    // active target.
                    chara.UpdateFlagViews();
                    addSymbolTextInfos.AddInfo(chara, dstFlagData, addAmount);
                }
            }
        }
    }

    /// <summary>
    /// Player round end damage from Burning: each Burning function burns the owner for its entry's
    /// amount through the attack system. If any had a positive amount, the AddFlagToSelfOnHurt
    /// flags fire once, however many Burning entries there were.
    /// </summary>
    public void ExecuteHurtSelfOnPlayerRoundExit(VisualActionsCommand visualCmd, ref ShowSymbolTextInfos symbolTextInfos, CharacterExecuteSystem exeSystem)
    {
        bool isAddFlagToSelfOnHurt = false;
        foreach (var charaFlagInfo in flagInfos)
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.Burning:
                        var amount = charaFlagInfo.amount;
                        exeSystem.attack.ExecuteBurn(visualCmd, _character, amount);
                        if (amount > 0)
                        {
                            isAddFlagToSelfOnHurt = true;
                        }
                        break;
                }
            }
        }
        if (isAddFlagToSelfOnHurt)
        {
            DoAddFlagToSelfOnHurt(1, ref symbolTextInfos);
        }
    }

    // isAddFlagToSelfOnHurt
    public void DoAddFlagToSelfOnHurt(int hurtCnt, ref ShowSymbolTextInfos symbolTextInfos)
    {
        // Each AddFlagToSelfOnHurt entry grants its referenced flag with amount × hurtCnt: amount
        // 2 with hurtCnt 3 gives 6. Iterates a copy since grants may add entries.
        foreach (var charaFlagInfo in flagInfos.ToList()) // 副本
        {
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.AddFlagToSelfOnHurt:
                        CharacterFlagData addCharaFlagData = charaFlagFunc.charaFlagRef;
                        int addAmount = charaFlagInfo.amount * hurtCnt;
                        AddNewFlagAndSymbolText(addCharaFlagData, addAmount, ref symbolTextInfos);
                        break;
                }
            }
        }
    }

    // 卡片自帶的效果，在 DoAction 結束時執行
    public static void AddCharaFlagsToDstCharasOnDoAction(ShowSymbolTextInfos addSymbolTextInfos, DoActionResultBundle doActBundle
        , Card usingCard, CharacterEquipment usingEquip)
    {
        // Applies the card's and the equipment's addCharaFlagsToDstCharas lists to every target,
        // each with its hit record so the Hemorrhage gate and attacker bonuses apply. Both sources
        // can apply in the same call.
        if (doActBundle == null)
        {
            return;
        }
        var targetList = doActBundle.charaExeResult.targetList;
        if (targetList == null || targetList.Count == 0)   // 無目標離開
        {
            return;
        }

        // Card
        if (usingCard != null && usingCard.data != null)
        {
            // 迴圈敵人
            foreach (var targetInfo in targetList)
            {
                if (targetInfo == null) continue;
                var chara = targetInfo.underAttacker;
                if (chara == null) continue;
                // AddCharaFlagToChara skips items and null lists.
                AddCharaFlagToChara(addSymbolTextInfos, chara, usingCard.data.addCharaFlagsToDstCharas, targetInfo);
            }
        }

        // Equipment
        if (usingEquip != null && usingEquip.card != null && usingEquip.card.data != null)
        {
            foreach (var targetInfo in targetList)
            {
                CharacterBase chara = targetInfo.underAttacker;
                AddCharaFlagToChara(addSymbolTextInfos, chara, usingEquip.card.data.addCharaFlagsToDstCharas, targetInfo);
            }
        }
    }


    /// <summary>
    /// Applies the flags a card or equipment gives its user after an action. Card flags follow the
    /// first matching card-flag rule: on a hit only; once per played copy of a referenced card;
    /// nothing here for draw-triggered cards; otherwise once, or twice for Power cards while
    /// DoublePowerCard is held. Equipment flags always apply once.
    /// </summary>
    public static void AddCharaFlagsToSrcCharaOnDoAction(ShowSymbolTextInfos addSymbolTextInfos, CharacterBase srcChara
        , Card usingCard, CharacterEquipment usingEquip, DoActionResultBundle resultBundle)
    {
        if (srcChara == null)
        {
            return;
        }

        // Card
        if (usingCard != null && usingCard.data != null)
        {
            if (usingCard.HasCardFlag(CardFlagType.AddSrcCharFlagOnHit))
            {
                // 移動路線加的標籤一律不見
                if (resultBundle.IsSuccessHit())
                {
                    AddCharaFlagToChara(addSymbolTextInfos, srcChara, usingCard.data.addCharaFlagsToSrcChara, null);
                }
            }
            else if (usingCard.HasCardFlag(CardFlagType.AddSrcCharFlagByCostHand))
            {
                // The repeat count is how many of the referenced card were played in this action:
                // two copies apply the whole list twice, and zero applies nothing.
                CardFlag cardFlag = usingCard.GetCardFlag(CardFlagType.AddSrcCharFlagByCostHand);
                CardData costCardRef = cardFlag.cardDataRef;
                if (costCardRef == null)
                {
                    Debug.LogWarning("[UsingCharaFlag] AddSrcCharFlagByCostHand fail, cardDataRef is null");
                }
                else
                {
                    int cnt = resultBundle.GetPlayedCardCount(costCardRef);
                    for (int i = 0; i < cnt; i++)
                    {
                        AddCharaFlagToChara(addSymbolTextInfos, srcChara, usingCard.data.addCharaFlagsToSrcChara, null);
                    }
                }
            }
            // 抽到時就會上，避免重複
            else if (usingCard.HasCardFlag(CardFlagType.AddSrcCharFlagOnDraw))
            {

            }
            else
            {
                // 處理 DoublePowerCard
                int loopCnt = 1;
                // The doubling is checked on the user's own flags; a non-Power card, or a user
                // without DoublePowerCard, applies the list once.
                if (usingCard.data.cardType == CardType.Power && srcChara.usingCharaFlags.HasFlag(CharacterFlagType.DoublePowerCard))
                {
                    loopCnt = 2;
                }

                for (int i = 0; i < loopCnt; i++)
                {
                    AddCharaFlagToChara(addSymbolTextInfos, srcChara, usingCard.data.addCharaFlagsToSrcChara, null);
                }
            }
        }

        // Equipment
        if (usingEquip != null && usingEquip.card != null && usingEquip.card.data != null)
        {
            AddCharaFlagToChara(addSymbolTextInfos, srcChara, usingEquip.card.data.addCharaFlagsToSrcChara, null);
        }
    }

    /// <summary>
    /// Walks a chain of draw results through next, granting the hero each drawn card's
    /// addCharaFlagsToSrcChara when that card carries AddSrcCharFlagOnDraw. Returns true if any
    /// level of the chain granted anything.
    /// </summary>
    public static bool AddCharaFlagsToSrcCharaOnDrawCards(DrawCardsInfo drawCardsInfo, CharacterBase theHero, ref ShowSymbolTextInfos addSymbolTextInfos)
    {
        bool isAddFlag = false;
        foreach (var drawCard in drawCardsInfo.drawCards)
        {
            // 只有在抽到時才會觸發
            if (drawCard.HasCardFlag(CardFlagType.AddSrcCharFlagOnDraw))
            {
                AddCharaFlagToChara(addSymbolTextInfos, theHero, drawCard.data.addCharaFlagsToSrcChara, null);
                isAddFlag = true;
            }
        }
        var next = drawCardsInfo.next;
        if (next == null)
        {
            return isAddFlag;
        }
        // The recursion runs before the result is decided, so every later level is processed even
        // when this level already granted flags. Recursion depth equals chain length.
        var resNextAdd = AddCharaFlagsToSrcCharaOnDrawCards(next, theHero, ref addSymbolTextInfos);
        if (isAddFlag)
        {
            return true;
        }
        if (resNextAdd)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shared by the static helpers: for a non-item character, each listed flag goes through that
    /// character's AddNewFlagAndSymbolText, with the hit record when one is given. Per-entry
    /// refusals are not reported back.
    /// </summary>
    private static void AddCharaFlagToChara(ShowSymbolTextInfos addSymbolTextInfos, CharacterBase dstChar, List<AddableCharacterFlagData> addCharaFlags, CharacterUnderAttackInfo underAttackInfo = null)
    {
        if (dstChar == null)
        {
            return;
        }
        // 跳過道具
        if (dstChar.IsItem())
        {
            return;
        }
        if (addCharaFlags == null)
        {
            return;
        }
        foreach (var cAddFlag in addCharaFlags)
        {
            CharacterFlagData flagData = cAddFlag.flagData;
            int addAmount = cAddFlag.amount;
            dstChar.usingCharaFlags.AddNewFlagAndSymbolText(flagData, addAmount, ref addSymbolTextInfos, underAttackInfo);
        }
    }


    // 每次出卡前檢查
    public static void UpdateCharacterFlagsOnPlayCard(ShowSymbolTextInfos addSymbolTextInfos, CampGroup enemyCamp, Card usingCard)
    {
        // Before each card is played, active living characters of the given camp gain flags from
        // their AddFlagToSelfOnPlayNotCombat entries. If exactly one of them is alive,
        // AddLastOneWithCharacterFlags then runs on it.
        if (enemyCamp == null || enemyCamp.characters == null || enemyCamp.characters.Count <= 0)
        {
            return;
        }
        if (usingCard == null || usingCard.data == null)
        {
            return;
        }
        // Item cards trigger nothing at all; UseEquip cards still count toward the alive check but
        // grant no flags.
        if (usingCard.data.IsItem())
        {
            return;
        }

        CharacterBase aliveChara = null;
        int aliveCnt = 0;
        foreach (var chara in enemyCamp.characters)
        {
            if (chara == null)
            {
                continue;
            }
            if (!chara.isActive || chara.isDead)
            {
                continue;
            }
            aliveChara = chara;
            aliveCnt += 1;
            // Grants are collected first and applied after the scan, so the list being enumerated
            // does not change during its own loop.
            var tryAddCharaFlags = new List<AddableCharacterFlagData>();
            // 迭代角色的狀態
            foreach (var addableCharaFlag in chara.usingCharaFlags)
            {
                // 迭代角色的狀態內的功能
                foreach (CharacterFlagFunction charaFlagFunc in addableCharaFlag.data.functions)
                {
                    var funcType = charaFlagFunc.type;
                    switch (funcType)
                    {
                        // 出牌自動增加自身標籤
                        case CharacterFlagType.AddFlagToSelfOnPlayNotCombat:
                            if (usingCard.data.cardType != CardType.UseEquip)
                            {
                                CharacterFlagData flagData = charaFlagFunc.charaFlagRef;
                                int willAddAmount = addableCharaFlag.amount;
                                tryAddCharaFlags.Add(new AddableCharacterFlagData(flagData, willAddAmount));
                            }
                            break;
                    }
                }
            }
            if (tryAddCharaFlags.Count > 0)
            {
                AddCharaFlagToChara(addSymbolTextInfos, chara, tryAddCharaFlags);
            }
        }

        // 玩家只剩下自已一個
        if (aliveChara != null && aliveCnt == 1)
        {
            // aliveChara is the last character counted, which is the only one when the count is 1.
            aliveChara.AddLastOneWithCharacterFlags(ref addSymbolTextInfos);
        }
    }

    /// <summary>
    /// Switches off conditional flags once their condition is broken in the round:
    /// KeepBlockOnNoMove after an active move, AddEnergyByNoAttack after an attack. Only active
    /// entries are switched off, so the disable text shows once until UpdateOnPlayerRoundEnter
    /// re-enables them.
    /// </summary>
    public static void UpdateActiveOfCharacterFlagsOnPlayCard(CampGroup camp, ref ShowSymbolTextInfos symbolTextInfos, ArenaInfo arenaInfo)
    {
        foreach (CharacterBase chara in camp.characters)
        {
            foreach (CharacterFlagInfo charaFlagInfo in chara.usingCharaFlags)
            {
                CharacterFlagData charaFlagData = charaFlagInfo.data;
                foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
                {
                    // 只需一次即可停用
                    var flagType = charaFlagFunc.type;
                    switch (flagType)
                    {
                        case CharacterFlagType.KeepBlockOnNoMove:
                            if (arenaInfo.isActiveMoveInRound && charaFlagInfo.isActive)
                            {
                                charaFlagInfo.DisableActive();
                                symbolTextInfos.AddInfo(chara, charaFlagInfo.data, true);
                            }
                            break;
                        case CharacterFlagType.AddEnergyByNoAttack:
                            if (arenaInfo.isActiveAttackInRound && charaFlagInfo.isActive)
                            {
                                charaFlagInfo.DisableActive();
                                symbolTextInfos.AddInfo(chara, charaFlagInfo.data, true);
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reactions to a completed attack, on each active target: AddFlagToSelfOnHurt when the hit got
    /// through unblocked, ReturnFlag sending a flag back to the attacker for non-ranged hits, and
    /// one-point decay of SubClearOnUnderAttack entries. Targets of return attacks then get only
    /// the AddFlagToSelfOnHurt reaction.
    /// </summary>
    public static void UpdateCharacterFlagsOnUnderAttack(CharacterExecuteResult charaExeResult, ref ShowSymbolTextInfos symbolTextInfos, VisualActionsCommand visualActCmd)
    {
        if (charaExeResult == null)
        {
            return;
        }

        // 受到攻擊，返迴攻擊
        if (charaExeResult.targetList != null && charaExeResult.targetList.Count > 0)
        {
            // Tracks the (character, flag data) pairs already decayed during this call, so a
            // character listed several times among the targets loses one point per flag rather
            // than one per listing. Created lazily.
            List<KeyValuePair<CharacterBase, CharacterFlagData>> oneTimeCharaFlags = null;

            foreach (var underAttackInfo in charaExeResult.targetList)
            {
                if (underAttackInfo == null)
                {
                    continue;
                }
                var underAttacker = underAttackInfo.underAttacker;
                if (!underAttacker.isActive || underAttacker.usingCharaFlags == null)
                {
                    continue;
                }

                // 檢查受到攻擊的角色持有的標籤
                var queueInfos = new List<CharacterFlagInfo>(underAttacker.usingCharaFlags.flagInfos); // 副本
                // The snapshot keeps this loop stable while reactions add entries to the target's
                // live list.
                for (int i = 0; i < queueInfos.Count; i++)
                {
                    var charaFlagInfo = queueInfos[i];
                    foreach (CharacterFlagFunction charaFlagFunc in charaFlagInfo.data.functions)
                    {
                        var flagType = charaFlagFunc.type;
                        switch (flagType)
                        {
                            // 遭受攻擊效果
                            case CharacterFlagType.AddFlagToSelfOnHurt:
                                CharacterFlagData addFlagData = charaFlagFunc.charaFlagRef;
                                int addAmount = charaFlagInfo.amount;
                                // Uses the entry's amount as the base; no hit record is passed, so
                                // attacker bonuses do not apply to this self-grant.
                                if (underAttackInfo.IsSuccessUnblockHurt())
                                {
                                    underAttacker.usingCharaFlags.AddNewFlagAndSymbolText(addFlagData, addAmount, ref symbolTextInfos);
                                }
                                break;
                            // ReturnFlag puts charaFlagRef on the attacker with this entry's
                            // amount as the base; a null attacker is logged and skipped.
                            case CharacterFlagType.ReturnFlag:

                                // 除了 Range 不觸發，Basic 及 Skill 為近戰 都有效
                                if (!underAttackInfo.isRangeAttack)
                                {
                                    var attacker = underAttackInfo.attacker;
                                    if (attacker == null)
                                    {
                                        Debug.LogWarning("ReturnFlag fail, attacker is null");
                                        break;
                                    }

                                    var dstAttackFlag = charaFlagFunc.charaFlagRef;
                                    int dstAddAmount = charaFlagInfo.amount;
                                    attacker.usingCharaFlags.AddNewFlagAndSymbolText(dstAttackFlag, dstAddAmount, ref symbolTextInfos);
                                }
                                break;
                        }
                    }

                    // 一次性標籤
                    if (charaFlagInfo.HasAnyFlagParams(CharacterFlagParams.SubClearOnUnderAttack))
                    {
                        // 必須是來源附加效果才會，只有執行者
                        if (underAttackInfo.IsNotAttackAction() || charaExeResult.executer == null)
                        {

                        }
                        else
                        {
                            // Decay needs an attack action with a known executer; otherwise these
                            // entries are left alone.
                            if (oneTimeCharaFlags == null)
                            {
                                oneTimeCharaFlags = new List<KeyValuePair<CharacterBase, CharacterFlagData>>();
                            }
                            var charaFlagData = charaFlagInfo.data;
                            // 叠加的會帶有狀態，只執行一次
                            if (!oneTimeCharaFlags.Any(o => o.Key == underAttacker && o.Value == charaFlagData))
                            {
                                // On the first listing of this pair, the pair is recorded and one
                                // point is taken; reaching 0 removes the entry.
                                oneTimeCharaFlags.Add(new KeyValuePair<CharacterBase, CharacterFlagData>(underAttacker, charaFlagData));
                                int subAmount = 1;
                                underAttacker.usingCharaFlags.SubtractAmountAndRemove(charaFlagInfo, subAmount);
                                symbolTextInfos.AddInfo(underAttacker, charaFlagInfo.data, -subAmount);
                            }
                        }
                    }
                }
            }
        }

        // 返迴攻擊
        if (charaExeResult.returnAttackList != null && charaExeResult.returnAttackList.Count > 0)
        {
            // Return attacks get only the hurt reaction: no ReturnFlag and no decay.
            foreach (var returnAttackInfo in charaExeResult.returnAttackList)
            {
                if (returnAttackInfo == null)
                {
                    continue;
                }
                var underAttacker = returnAttackInfo.underAttacker;
                if (!underAttacker.isActive || underAttacker.usingCharaFlags == null)
                {
                    continue;
                }
                // 檢查受到攻擊的角色持有的標籤
                var queueInfos = new List<CharacterFlagInfo>(underAttacker.usingCharaFlags.flagInfos); // 副本
                for (int i = 0; i < queueInfos.Count; i++)
                {
                    var charaFlagInfo = queueInfos[i];
                    foreach (CharacterFlagFunction charaFlagFunc in charaFlagInfo.data.functions)
                    {
                        var flagType = charaFlagFunc.type;
                        switch (flagType)
                        {
                            // 遭受攻擊效果
                            case CharacterFlagType.AddFlagToSelfOnHurt:
                                CharacterFlagData addFlagData = charaFlagFunc.charaFlagRef;
                                int addAmount = charaFlagInfo.amount;
                                if (returnAttackInfo.IsSuccessUnblockHurt())
                                {
                                    underAttacker.usingCharaFlags.AddNewFlagAndSymbolText(addFlagData, addAmount, ref symbolTextInfos);
                                }
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fight start hook. AddHpOnFightSt heals by value × amount rounded, when positive.
    /// AddFlagToSelfOnFightStart grants charaFlagRef with value × amount rounded, e.g. 0.5 × 3 =
    /// 1.5 → 2; a rounded 0 is still a successful add and can create an entry at amount 0. Works on
    /// a snapshot since grants add entries.
    /// </summary>
    public void ExecuteCharFlagOnFightStart(ref ShowSymbolTextInfos symbolTextInfos, VisualActionsCommand visualCmd, CharacterExecuteSystem exeSystem)
    {
        var charaFlagInfos = new List<CharacterFlagInfo>(flagInfos); // 副本
        foreach (CharacterFlagInfo charaFlagInfo in charaFlagInfos)
        {
            int addAmount = charaFlagInfo.amount;
            CharacterFlagData charaFlagData = charaFlagInfo.data;
            foreach (CharacterFlagFunction charaFlagFunc in charaFlagData.functions)
            {
                var flagType = charaFlagFunc.type;
                switch (flagType)
                {
                    case CharacterFlagType.AddHpOnFightSt:
                        int addValue = Mathf.RoundToInt(charaFlagFunc.value * addAmount);
                        if (addValue > 0)
                        {
                            addValue = _character.AddHp(addValue);
                            visualCmd.Add(exeSystem.PlayHealEffect(_character, addValue), 0f, CommandWaitRate.Short);
                        }
                        break;
                    case CharacterFlagType.AddFlagToSelfOnFightStart:
                        CharacterFlagData addFlagData = charaFlagFunc.charaFlagRef;
                        int addFlagValue = Mathf.RoundToInt(charaFlagFunc.value * addAmount);
                        AddNewFlagAndSymbolText(addFlagData, addFlagValue, ref symbolTextInfos);
                        break;
                }
            }
        }
    }



    /// <summary>
    /// Adds block to a character; an amount of 0 or less does nothing, and a NoBlock flag on that
    /// character plays a refusal message instead. The animation uses the value AddBlockValue
    /// returns.
    /// </summary>
    private void DoAddBlock(CharacterBase charaBase, int addValue, VisualActionsCommand actCmd, CharacterExecuteSystem exeSystem)
    {
        if (addValue <= 0)
        {
            return;
        }
        if (charaBase.usingCharaFlags.HasFlag(CharacterFlagType.NoBlock))
        {
            actCmd.Add(exeSystem.PlayCantAddBlockMsg(charaBase), 0f, CommandWaitRate.Short);
        }
        else
        {
            addValue = charaBase.AddBlockValue(addValue);
            actCmd.Add(exeSystem.PlayAddBlock(charaBase, addValue), 0f, CommandWaitRate.Short);
        }
    }
}
}
