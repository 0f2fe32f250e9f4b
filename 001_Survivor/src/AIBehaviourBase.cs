/*
 * Base MonoBehaviour for an AI-controlled character's turn logic. Init binds it to a CharacterBase
 * and the osn services and sets the starting block. StartAI opens a VisualActionsCommand and
 * builds an NPBehave tree from the subclass's AIProcess. StopAI queues a closing visual step,
 * hands the command to osn.visualCommandInvoker and stops the tree. Between those calls, helpers
 * append coroutines to the shared visualActsCmd instead of playing them at once, while
 * prepare-related queries are forwarded to the current prepareAction and return a neutral value
 * when none is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using DrabeVan;
using UnityEngine;

namespace Survivor {

public abstract class AIBehaviourBase : MonoBehaviour {

    [HideInInspector] public string aiID = string.Empty;
    [SerializeField] public int movePoint = 1;
    /// <summary>
    /// Base block before difficulty scaling; GetDefaultBlockBy combines it with
    /// defBlockDifficultyRate.
    /// </summary>
    [SerializeField] public int defaultBlock;
    [SerializeField] public float defBlockDifficultyRate;
    /// <summary>
    /// Flags granted once by AddBornWithCharacterFlags; an entry with no flagData or a non-positive
    /// amount is logged and skipped.
    /// </summary>
    [SerializeField] public AddableCharacterFlagData[] bornWithCharaFlags;
    /// <summary>
    /// Flags granted once by AddLastOneWithCharacterFlags, with the same entry rules as
    /// bornWithCharaFlags.
    /// </summary>
    [SerializeField] public AddableCharacterFlagData[] lastOneWithCharaFlags;

    /// <summary>
    /// Key for the murmur PlayStartMurmur plays at most once per Init; an empty key means no start
    /// murmur.
    /// </summary>
    [SerializeField] private string startMurmurKey = string.Empty;
    /// <summary>
    /// Set by the first PlayStartMurmur call even when the murmur is skipped, so an action that
    /// already murmured uses up the start murmur.
    /// </summary>
    public bool isPlayedStartMurmur = false;
    /// <summary>
    /// Limits murmurs queued through DoPlayMurmurProcess to one per action; StartAIAction resets
    /// it.
    /// </summary>
    protected bool isPlayedAnyMurmur = false;
    [HideInInspector] public CharacterBase characterBase;
    [HideInInspector] public IAIBehaOutsideNeeded osn;

    /// <summary>
    /// Action the AI has prepared; the prepare methods below forward to it and do nothing, or
    /// return 0 or null, while it is null.
    /// </summary>
    protected IAIAction prepareAction = null;

    protected abstract NPBehave.Node AIProcess();

    /// <summary>
    /// Built anew by each StartAI and dropped by StopAI; a non-null value at StartAI time means the
    /// previous tree was never stopped.
    /// </summary>
    protected NPBehave.Root behaviorTree = null;
    /// <summary>
    /// Open command collecting this action's visual coroutines; it exists only from StartAIAction
    /// until FinishAIAction hands it to the invoker and clears it, so helpers that append to it
    /// must run in that window.
    /// </summary>
    public VisualActionsCommand visualActsCmd;

    /// <summary>
    /// Symbols created by ShowStrugglingSymbol, kept so RecycleStrugglingSymbol can return each
    /// one.
    /// </summary>
    protected List<GameObject> strugglingSymbols = new List<GameObject>();

    /// <summary>
    /// Yields an empty string, then the name of every public field of StringDB_CharacterMurmur_Keys
    /// read through reflection; the leading empty entry matches the empty startMurmurKey that means
    /// no murmur.
    /// </summary>
    protected IEnumerable<string> GetMurmurKey()
    {
        var list = new List<string>();
        list.Add(string.Empty);
        var keys = typeof(StringDB_CharacterMurmur_Keys).GetFields();
        foreach (var key in keys) {
            list.Add(key.Name);
        }
        foreach (var str in list) {
            yield return str;
        }
        yield break;
    }

    /// <summary>
    /// Returns the localized text for startMurmurKey, or an empty string when no key is set.
    /// </summary>
    private string PreviewStartMurmurStr()
    {
        if (!string.IsNullOrEmpty(startMurmurKey)) {
            var loc = StringDB_CharacterMurmur.instance.GetLocString(startMurmurKey);
            return loc;
        }
        else {
            return string.Empty;
        }
    }

    /// <summary>
    /// Set by SetTracingTarget or AutoFetchTracingTarget; FinishAIAction reads it to turn the
    /// character toward the target.
    /// </summary>
    public ITraceable tracingTarget{ get; protected set; } = null;

    /// <summary>
    /// Init resets this guard and isLastOneWithFlag, so each grant can happen once per Init.
    /// </summary>
    public bool isAddBornWithFlag { get; private set; } = false;

    public bool isLastOneWithFlag { get; private set; } = false;

    /// <summary>
    /// Logs an error for each flag entry lacking data or with an amount of zero or less, then logs
    /// completion regardless.
    /// </summary>
    public virtual void ValidateUnitTest()
    {
        if (bornWithCharaFlags != null) {
            foreach (var data in bornWithCharaFlags) {
                if (data.flagData == null || data.amount <= 0) {
                    Debug.LogError("[AI] Born with CharacterFlags fail: " + gameObject.name);
                }
            }
        }
        if (lastOneWithCharaFlags != null) {
            foreach (var data in lastOneWithCharaFlags) {
                if (data.flagData == null || data.amount <= 0) {
                    Debug.LogError("[AI] LastOne with CharacterFlags fail: " + gameObject.name);
                }
            }
        }
        Debug.Log("[ValidateUnitTest] Done: " + gameObject.name);
    }

    public virtual void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
    {
        this.characterBase = characterBase;
        this.osn = outsideNeeded;
        // Re-arms the once-only start murmur and both flag grants for this Init.
        isPlayedStartMurmur = false;
        isAddBornWithFlag = false;
        isLastOneWithFlag = false;

        // Clearing before adding makes the block exactly the difficulty default, even for a reused
        // character.
        characterBase.ClearBlockValue();
        characterBase.AddBlockValue(GetDefaultBlockBy(osn.difficultyLv));
        characterBase.UpdateBlockNum();
    }

    /// <summary>
    /// Scales block with difficulty, rounding with Mathf.RoundToInt (halves go to the even integer)
    /// and clamping at zero. Example: defaultBlock 2, rate 0.5, level 3 gives 1.5, rounded to 2, so
    /// 4; with rate -1 and level 5 it gives max(0, 2 - 5) = 0.
    /// </summary>
    private int GetDefaultBlockBy(int difficultyLv)
    {
        var addLv = Mathf.RoundToInt(difficultyLv * defBlockDifficultyRate);
        var block = Mathf.Max(0, defaultBlock + addLv);
        return block;
    }

    public virtual void Free()
    {
        // Symbols are recycled through prepareAction, so this must run before ClearPrepareAction
        // drops it.
        RecyclePrepareSymbols();
        ClearPrepareAction();
        characterBase = null;
        osn = null;
        behaviorTree = null;
    }

    public virtual void StartAI()
    {
        // Runs before the stun check, so subclass resets apply even on a skipped turn.
        ResetAIPreStart();

        // A stunned character opens no visual command and builds no tree; StopAI then has nothing
        // to finish or stop, provided visualActsCmd is still null from the previous
        // FinishAIAction.
        if (characterBase.IsStun()) {
            return;
        }

        // Opens visualActsCmd before the tree starts, so anything the tree calls that appends to
        // it finds it set.
        StartAIAction();
        StartBehaviorTree();
    }

    public virtual void StopAI()
    {
        // Finishing first queues the closing visuals and hands off the command; only then is the
        // tree stopped and discarded.
        FinishAIAction();
        StopBehaviourTree();
    }

    protected virtual void ResetAIPreStart()
    {
    }

    protected virtual void StartAIAction()
    {
        isPlayedAnyMurmur = false;
        visualActsCmd = new VisualActionsCommand(CommandWaitRate.Short);
    }

    protected virtual void FinishAIAction()
    {
        // With no open command, as on a stunned turn, there is nothing to finish and SetActionDone
        // is not called.
        if (visualActsCmd == null) {
            return;
        }

        characterBase.SetActionDone();

        // Runs when the invoker plays this step, not now, so it reads tracingTarget and
        // prepareAction as they are at playback. It turns the character toward the target's tile,
        // resets the visual, and redraws the prepare symbols by recycling them and then showing
        // them again.
        visualActsCmd.Add(CoroutineExtension.YieldAction(() => {
            // reset view direct
            var tile = characterBase.locationTile;
            if (tile != null && tracingTarget != null && tracingTarget.tile != null) {
                var dir = (tracingTarget.tile.transform.position - tile.transform.position).normalized;
                characterBase.SetViewDirect(dir);
            }
            characterBase.ResetVisual(); // don't need to wait

            // reset symbol
            RecyclePrepareSymbols(); // don't need to wait
            ShowPrepareSymbols();
        }), 0f, CommandWaitRate.Short);

        // Called while visualActsCmd is still set, because the start murmur is queued into it.
        PlayStartMurmur();

        // Apply visual command
        osn.visualCommandInvoker.AddCommand(visualActsCmd);
        // The invoker now owns the command; clearing the field closes the action.
        visualActsCmd = null;
    }

    /// <summary>
    /// The start murmur is marked played before the other checks. If another murmur already ran in
    /// this action or the key is empty, it is not retried on a later turn.
    /// </summary>
    protected virtual void PlayStartMurmur()
    {
        if (isPlayedStartMurmur) {
            return;
        }

        isPlayedStartMurmur = true;

        if (isPlayedAnyMurmur) {
            return;
        }

        if (string.IsNullOrEmpty(startMurmurKey)) {
            return; // empty key
        }

        // Picks one of the localized strings for the key at random and queues it with the normal
        // murmur color and a 0.5 second hold.
        var murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(startMurmurKey);
        DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
    }

    private void StartBehaviorTree()
    {
        // Guards against a second start without StopAI in between.
        if (behaviorTree != null) {
            Debug.LogError("[AIBehaviourBase] CreateBehaviorTree fail, behaviorTree is not null");
            return;
        }

        // AIProcess supplies a fresh subtree each turn. The trailing WaitUntilStopped keeps the
        // sequence from finishing by itself, so the root runs until StopBehaviourTree stops it.
        behaviorTree = new NPBehave.Root(
            new NPBehave.Sequence( // main process
                AIProcess(),
                new NPBehave.WaitUntilStopped()
                ));

        behaviorTree.Start();
    }

    private void StopBehaviourTree()
    {
        if (behaviorTree == null) {
            return;
        }
        // Clearing the reference lets the next StartAI build a new tree.
        behaviorTree.Stop();
        behaviorTree = null;
    }

    /// <summary>
    /// Lets the prepared action react to a hit; does nothing when no action is prepared.
    /// </summary>
    public virtual void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, Sequence seq)
    {
        if (prepareAction == null) {
            return;
        }
        prepareAction.OnUnderAttack(underAttInfo, seq);
    }

    /// <summary>
    /// Never clears the target: a null, untraceable or same-tag traceable leaves the current target
    /// in place.
    /// </summary>
    public virtual void SetTracingTarget(ITraceable traceable)
    {
        if (traceable == null) {
            return;
        }

        if (traceable.canTrace == false) {
            return;
        }

        if (characterBase.CompareTag(traceable.tag)) { // check same camp
            return;
        }

        tracingTarget = traceable;
    }

    /// <summary>
    /// Takes the first object with the targetCamp tag that has an ITraceable component, in
    /// FindGameObjectsWithTag order. It assigns that object directly, so SetTracingTarget's
    /// canTrace and same-camp checks are not applied.
    /// </summary>
    public virtual void AutoFetchTracingTarget(string targetCamp)
    {
        if (tracingTarget != null) { // already has target
            return;
        }

        var charas = GameObject.FindGameObjectsWithTag(targetCamp);
        foreach (var cha in charas)
        {
            if (cha == null) {
                continue;
            }

            var traceable = cha.GetComponent<ITraceable>();
            if (traceable != null) {
                tracingTarget = traceable;
                return;
            }
        }
    }

    public virtual void SetPrepareAction(IAIAction aiAct)
    {
        prepareAction = aiAct;
    }

    public virtual void ClearPrepareAction()
    {
        prepareAction = null;
    }

    /// <summary>
    /// Compares by reference and returns false when nothing is prepared, so a null checkAct is
    /// never reported as prepared.
    /// </summary>
    public virtual bool IsPrepareAction(IAIAction checkAct)
    {
        if (prepareAction == null) {
            return false;
        }
        return prepareAction == checkAct;
    }

    public virtual void FetchPrepareActionKeywordInfo(ref List<UIKeywordItemInfo> infos)
    {
        if (prepareAction == null) {
            return;
        }
        prepareAction.FetchPrepareActionKeywordInfo(ref infos);
    }

    public virtual void ShowPrepareAction()
    {
        if (prepareAction == null) {
            return;
        }
        prepareAction.ShowPrepareAction();
    }

    public virtual int GetPrepareDamageTo(CharacterBase dstChar)
    {
        if (prepareAction == null) {
            return 0;
        }
        return prepareAction.GetPrepareDamageTo(dstChar);
    }

    public virtual void ShowPrepareSymbols()
    {
        if (prepareAction == null) {
            return;
        }
        prepareAction.ShowPrepareSymbols();
    }

    public virtual void RecyclePrepareSymbols()
    {
        if (prepareAction == null) {
            return;
        }
        prepareAction.RecyclePrepareSymbols();
    }

    public virtual void UpdatePrepareAction(AIUpdatePrepareActionStatus status)
    {
        if (prepareAction == null) {
            return;
        }

        prepareAction.UpdatePrepareAction(status);
    }

    /// <summary>
    /// Returns null when nothing is prepared, so the caller receives no result to apply.
    /// </summary>
    public virtual CharacterExecuteResult ExecutePrepareAttack()
    {
        if (prepareAction == null) {
            return null;
        }
        return prepareAction.ExecutePrepareAction();
    }

    public virtual void SwapAttackDirect()
    {
        if (prepareAction == null) {
            return;
        }
        prepareAction.SwapAttackDirect();
    }

    public virtual void PlayDead()
    {
        return;
    }

    /// <summary>
    /// Shows an enemy-colored struggling symbol toward toDir and remembers it for
    /// RecycleStrugglingSymbol.
    /// </summary>
    public virtual void ShowStrugglingSymbol(Vector3 worldPos, HexDirect toDir)
    {
        var symbolCtrl = osn.symbolCtrl;
        var color = GameColorData.instance.COLOR_CHARA_ENEMY;
        var symbol = symbolCtrl.ShowStruggling(worldPos, color, toDir);
        strugglingSymbols.Add(symbol);
    }

    /// <summary>
    /// Returns every remembered symbol to the symbol controller and empties the list, so each
    /// symbol is recycled once.
    /// </summary>
    public virtual void RecycleStrugglingSymbol()
    {
        if (strugglingSymbols.Count <= 0) {
            return;
        }

        var symbolCtrl = osn.symbolCtrl;
        foreach (var symbol in strugglingSymbols)
        {
            symbolCtrl.RecycleStruggling(symbol);
        }
        strugglingSymbols.Clear();
    }

    /// <summary>
    /// Returns true only if the move executor ends on dstTile. A null tile, or one with no map
    /// unit, logs an error and returns false; the map's origin tile counts as reached without
    /// queuing a move. The path comes from a MovablePath over map.mapUnits and is queued into
    /// visualActsCmd, so this must be called while an action is open.
    /// </summary>
    public virtual bool ExecuteMove(MapBase map, TileUnit dstTile)
    {
        if (dstTile == null) {
            Debug.LogError("[AIBehaviourBase] ExecuteMove moveTile is null: " + characterBase.name);
            return false;
        }

        var unit = map.GetMapUnit(dstTile);
        if (unit == null) {
            Debug.LogError("[AIBehaviourBase] ExecuteMove mapUnit is null: " + characterBase.name);
            return false;
        }

        if (dstTile == map.originTile) {
            return true;
        }

        var mvPath = new MovablePath(map.mapUnits); // use for find path
        List<TileUnit> path = mvPath.GetPath(unit);

        return osn.executeSystem.move.ExecuteMove(visualActsCmd, characterBase, path, 0.4f, CommandWaitRate.Short) == dstTile;
    }

    /// <summary>
    /// Grants the flag to this AI's own character with the Long wait rate.
    /// </summary>
    public bool DoPlayAddCharaFlag(VisualActionsCommand actsCmd, CharacterFlagData addFlagData, int addAmount, float duration = 0.5f)
    {
        return DoPlayAddCharaFlag(characterBase, actsCmd, addFlagData, addAmount, duration);
    }

    public bool DoPlayAddCharaFlag(CharacterBase dstChar, VisualActionsCommand actsCmd, CharacterFlagData addFlagData, int addAmount, float duration = 0.5f, CommandWaitRate cmdWaitRate = CommandWaitRate.Long)
    {
        // AddNewFlag returns the amount actually used, and that value, not the requested one,
        // decides success and builds the popup text.
        addAmount = dstChar.usingCharaFlags.AddNewFlag(addFlagData, addAmount);

        // A failed add queues nothing and returns false.
        if (dstChar.usingCharaFlags.IsSuccessAddNewFlag(addAmount)) {
            var text = addFlagData.GetStrOfUpdatedCharaFlag(addAmount);
            var icon = addFlagData.sprite;
            actsCmd.Add(PlayAddCharaFlag(dstChar, text, duration, icon), duration, cmdWaitRate);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Updates the flag views and plays the sound, effect and text at once, then waits duration
    /// seconds.
    /// </summary>
    public IEnumerator PlayAddCharaFlag(CharacterBase dstChar, string text, float duration, Sprite icon = null)
    {
        dstChar.UpdateFlagViews();
        osn.audioCtrl.PlaySFX(GameSFX.AddBuff, 1.0f);
        osn.effectCtrl.PlayActionEffect(ActionEffect.AddBuff, dstChar.transform.position);
        osn.symbolCtrl.ShowActionText(dstChar, text, false, icon);
        yield return new WaitForSeconds(duration);
        yield break;
    }

    /// <summary>
    /// For each flag of the type, subtracts rate times its current amount, rounded with
    /// Mathf.RoundToInt: with rate 0.5, an amount of 5 gives 2.5, which rounds to 2, and 3 gives
    /// 1.5, which also rounds to 2. Each removal is queued into visualCmd with the removal sound;
    /// if the type has no flags, nothing is queued.
    /// </summary>
    public void DoDecreaseCharacterFlags(CharacterFlagType flagType, float duration, ref VisualActionsCommand visualCmd, float rate = 0.5f)
    {
        var flagInfos = characterBase.usingCharaFlags.GetFlagInfos(flagType);
        if (flagInfos == null || flagInfos.Count <= 0) {
            return;
        }

        foreach (var flagInfo in flagInfos)
        {
            var dcrAmt = Mathf.RoundToInt((float)flagInfo.amount * rate);
            DoPlayRemoveCharaFlag(visualCmd, flagInfo.data, dcrAmt, duration, true);
        }
    }

    public bool DoPlayRemoveCharaFlag(VisualActionsCommand actsCmd, CharacterFlagData flagData, int amount, float duration = 0.5f, bool isPlayRemoveSFX = false)
    {
        // Only a successful subtraction queues the popup, and the text shows the requested amount.
        if (characterBase.usingCharaFlags.TrySubtractFlag(flagData, amount)) {
            var text = flagData.GetStrOfUpdatedCharaFlag(amount, true);
            var icon = flagData.sprite;
            actsCmd.Add(
                PlaySubCharaFlag(text, duration, icon, isPlayRemoveSFX),
                duration, CommandWaitRate.Long);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The removal sound is optional, but the end-of-buff effect and the text always play before
    /// the wait.
    /// </summary>
    protected IEnumerator PlaySubCharaFlag(string text, float duration, Sprite icon, bool isPlayRemoveSFX = false)
    {
        characterBase.UpdateFlagViews();
        if (isPlayRemoveSFX) {
            osn.audioCtrl.PlaySFX(GameSFX.RemoveDebuff, 1.0f);
        }
        osn.effectCtrl.PlayActionEffect(ActionEffect.EndBuff, characterBase.transform.position);
        osn.symbolCtrl.ShowActionText(characterBase, text, true, icon);
        yield return new WaitForSeconds(duration);
        yield break;
    }

    protected void CreateAndPlayEffectItem(GameObject prefab, Vector3 worldPos, Vector3 direct)
    {
        // PlayActionEffectIOP takes a template array, so the single prefab is wrapped in one.
        GameObject[] templates = { prefab };
        osn.effectCtrl.PlayActionEffectIOP(templates, worldPos, direct);
    }

    /// <summary>
    /// Returns the first Hero-tagged object whose ITraceable can be traced, without storing it in
    /// tracingTarget. Objects lacking ITraceable are logged and skipped, and null is returned when
    /// none qualifies.
    /// </summary>
    public ITraceable FetchAnyTractingTarget()
    {
        var heroes = GameObject.FindGameObjectsWithTag(GameTags.Hero);
        foreach (var heroObj in heroes) {
            if (heroObj == null) {
                continue;
            }

            var traceable = heroObj.GetComponent<ITraceable>();
            if (traceable == null) {
                Debug.LogWarning("[AIBehaBase] no ITraceable" + heroObj.name);
                continue;
            }
            if (traceable.canTrace) {
                return traceable;
            }
        }
        return null;
    }

    public bool IsAnyHeroClose(int distance)
    {
        CharacterBase theHero = null;
        return IsAnyHeroClose(distance, out theHero);
    }

    /// <summary>
    /// Scans the CircleMap of radius distance around the character's tile and stops at the first
    /// tile holding a hero. With several heroes in range, the CircleMap's iteration order picks
    /// theHero, which stays null when the result is false.
    /// </summary>
    public bool IsAnyHeroClose(int distance, out CharacterBase theHero)
    {
        theHero = null;
        var closeTiles = new CircleMap(characterBase.locationTile, distance);
        foreach (var closeTile in closeTiles)
        {
            if (closeTile == null || closeTile.tile == null) {
                continue;
            }

            if (closeTile.tile.charaBase != null && closeTile.tile.charaBase.IsHero()) {
                theHero = closeTile.tile.charaBase;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as IsAnyHeroClose, but matches one specific character by reference.
    /// </summary>
    public bool IsDestinationClose(CharacterBase dstChar, int distance)
    {
        var closeTiles = new CircleMap(characterBase.locationTile, distance);
        foreach (var closeTile in closeTiles)
        {
            if (closeTile == null || closeTile.tile == null) {
                continue;
            }

            if (closeTile.tile.charaBase != null && closeTile.tile.charaBase == dstChar) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares the target tile's aiMovablePriority with the AI's own; only a strictly higher value
    /// counts, and a missing target or tile gives false.
    /// </summary>
    public bool IsTargetCloserCenterThenMe(ITraceable target) 
    {
        if (target == null) {
            return false;
        }

        var selfTile = characterBase.locationTile;
        var targetTile = target.tile;
        if (selfTile == null || targetTile == null) {
            return false;
        }

        return targetTile.aiMovablePriority > selfTile.aiMovablePriority;
    }

    /// <summary>
    /// Queues at most one murmur per action into visualActsCmd; later calls in the same action
    /// return false and queue nothing.
    /// </summary>
    public bool DoPlayMurmurProcess(string murmur, Color color, float duration = 0.5f)
    {
        if (isPlayedAnyMurmur) {
            return false;
        }
        isPlayedAnyMurmur = true;
        visualActsCmd.Add(PlayMurmurProcess(murmur, color, duration), 0.0f, CommandWaitRate.Short);
        return true;
    }

    private IEnumerator PlayMurmurProcess(string murmur, Color color, float duration)
    {
        var pos = characterBase.GetMurmurPos();
        // Waits a random delay of up to 0.15 seconds before showing the murmur, then holds for
        // duration.
        float delayPlay = UnityEngine.Random.Range(0, 0.15f);
        yield return new WaitForSeconds(delayPlay);
        osn.uiEffectCtrl.PlayMurmurEffect(pos, murmur, color);
        yield return new WaitForSeconds(duration);
        yield break;
    }

    /// <summary>
    /// Shows a murmur immediately instead of queuing it and does not count it toward
    /// isPlayedAnyMurmur; a dead character shows nothing.
    /// </summary>
    public void DoPlayMurmurOnUnderAttack(string murmur, Color color)
    {
        if (characterBase.isDead) {
            return;
        }
        var pos = characterBase.GetMurmurPos();
        osn.uiEffectCtrl.PlayMurmurEffect(pos, murmur, color);
    }

    /// <summary>
    /// Grants bornWithCharaFlags once per Init; a null array returns without setting
    /// isAddBornWithFlag. Only adds that AddNewFlag reports as successful are recorded in
    /// symbolInfos, using the returned amount.
    /// </summary>
    public virtual void AddBornWithCharacterFlags(ref ShowSymbolTextInfos symbolInfos)
    {
        if (isAddBornWithFlag) {
            return;
        }

        if (bornWithCharaFlags == null) {
            return;
        }

        isAddBornWithFlag = true;

        foreach (var data in bornWithCharaFlags) {
            var addAmt = data.amount;
            if (data.flagData == null || addAmt <= 0) {
                Debug.LogWarning("[CharacterBase] AddBornWithCharacterFlags fail: " + gameObject.name);
                continue;
            }
            addAmt = characterBase.usingCharaFlags.AddNewFlag(data.flagData, addAmt);
            if (characterBase.usingCharaFlags.IsSuccessAddNewFlag(addAmt)) {
                symbolInfos.AddInfo(characterBase, data.flagData, addAmt);
            }
        }
    }

    /// <summary>
    /// Works like AddBornWithCharacterFlags for lastOneWithCharaFlags, but returns true once it has
    /// run, even if no entry was added, and false when already done or when the array is null.
    /// </summary>
    public virtual bool AddLastOneWithCharacterFlags(ref ShowSymbolTextInfos symbolInfos)
    {
        if (isLastOneWithFlag) {
            return false;
        }

        if (lastOneWithCharaFlags == null) {
            return false;
        }

        isLastOneWithFlag = true;

        foreach (var data in lastOneWithCharaFlags) {
            var addAmt = data.amount;
            if (data.flagData == null || addAmt <= 0) {
                Debug.LogWarning("[CharacterBase] AddLastOneWithCharacterFlags fail: " + gameObject.name);
                continue;
            }
            addAmt = characterBase.usingCharaFlags.AddNewFlag(data.flagData, addAmt);
            if (characterBase.usingCharaFlags.IsSuccessAddNewFlag(addAmt)) {
                symbolInfos.AddInfo(characterBase, data.flagData, addAmt);
            }
        }
        return true;
    }

    /// <summary>
    /// The Conditional attribute drops calls to this method from builds without UNITY_EDITOR.
    /// Otherwise it attaches an NPBehave Debugger to this object, or reuses an existing one, and
    /// points it at the tree.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    protected virtual void DebugAI(NPBehave.Root behaviorTree)
    {
        if (behaviorTree == null) {
            return;
        }

        var debug = this.gameObject.GetComponent<NPBehave.Debugger>();
        if (null == debug) {
            debug = this.gameObject.AddComponent(typeof(NPBehave.Debugger)) as NPBehave.Debugger;
        }
        debug.BehaviorTree = behaviorTree;
    }
}
}
