/*
 * Turns gameplay outcomes for characters into timed feedback: block, heal, damage, energy, coin
 * and reload text, plus sounds, effects and shakes. Most of it is coroutines that a caller queues
 * or yields on. Init wires the shared controllers from the GamePlayController and builds the move,
 * attack and trap helpers, each holding this object as its root, so Init must run before any other
 * method. The in-hand damage methods apply every hit to the model at once. They then queue a short
 * hit coroutine and a paused DOTween sequence on a VisualActionsCommand, so death visuals play
 * only when the queue reaches them. CreateLinkers groups characters into layers by neighbour
 * distance.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class CharacterExecuteSystem : MonoBehaviour
    {
        /// <summary>
        /// Assigned only in Init; the helpers reach every controller through this reference.
        /// </summary>
        public GamePlayController gamePlayCtrl
        { get; private set; }
        /// <summary>
        /// Created in Init with this instance as root; the trap helper calls its UnderAttack,
        /// DeadProcessBy and AddTileStatus methods.
        /// </summary>
        public CharacterExecuteAttack attack;
        public CharacterExecuteTrap trap;
        public CameraController camCtrl
        { get; private set; }

        /// <summary>
        /// Both curves default to a straight line from (0,0) to (1,1), i.e. linear easing until the
        /// inspector supplies another shape.
        /// </summary>
        [SerializeField]
        public AnimationCurve bigJumpCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 1) });
        [SerializeField]
        public AnimationCurve jumpCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0), new Keyframe(1, 1) });

        public CharacterExecuteMove move;
        /// <summary>
        /// Hidden from the inspector because Init overwrites these four references from the
        /// GamePlayController, so values set in the editor would be replaced.
        /// </summary>
        [HideInInspector]
        public SymbolController symbolCtrl;
        [HideInInspector]
        public EffectController effectCtrl;
        [HideInInspector]
        public AudioController audioCtrl;
        [HideInInspector]
        public UIRootController uiRootCtrl;

        [SerializeField]
        public ActionVisual backAttackAV;

        [SerializeField]
        public ActionVisual backAttackByShieldAV;

        [SerializeField]
        public ActionVisual loseBalanceAV;

        [SerializeField]
        public ActionVisual cleanTrapAV;

        /// <summary>
        /// Must run once before any other method here, since until then the controller references
        /// used by every Play method are null. The trap helper only stores this instance and reads
        /// controllers when it executes, so building it before the assignments below is enough.
        /// </summary>
        public void Init(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;
            this.camCtrl = gamePlayCtrl.cameraCtrl;

            this.move = new CharacterExecuteMove(this);
            this.attack = new CharacterExecuteAttack(this);
            this.trap = new CharacterExecuteTrap(this);

            this.uiRootCtrl = gamePlayCtrl.uiRootCtrl;
            this.effectCtrl = gamePlayCtrl.effectCtrl;
            this.audioCtrl = gamePlayCtrl.audioCtrl;
            this.symbolCtrl = gamePlayCtrl.symbolCtrl;
        }

        /// <summary>
        /// Returns the camera's tweener so callers can chain or wait on it; the defaults give a 0.2
        /// s shake of strength 0.2 with vibrato 30.
        /// </summary>
        public Tweener PlayShakeCam(float duration = 0.2f, float strength = 0.2f, int vibrato = 30)
        {
            return camCtrl.ShakeCam(duration, strength, vibrato);
        }

        /// <summary>
        /// Sequences built here are paused on creation; this starts one and yields until it
        /// completes, so a command queue can hold a sequence as an ordinary coroutine.
        /// </summary>
        public IEnumerator WaitForPlaySequence(Sequence sequence)
        {
            sequence.Play();
            yield return sequence.WaitForCompletion();
        }

        /// <summary>
        /// Nothing shows for a zero or negative amount. The amount only fills the text, while the
        /// counter is drawn from character.blockValue, so the model must already include the block.
        /// E.g. blockValue raised from 3 to 8 with addBlockValue 5: the text gets 5 and the counter
        /// shows 8.
        /// </summary>
        public IEnumerator PlayAddBlock(CharacterBase character, int addBlockValue, float duration = 0.5f)
        {
            if (addBlockValue <= 0)
            {
                yield break;
            }
            var tileUnit = character.transform.position;
            string msg = string.Format(StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddBlock), addBlockValue);
            symbolCtrl.ShowActionText(character, msg);

            character.UpdateBlockNum(character.blockValue);
            audioCtrl.PlaySFX(GameSFX.AddBlock);
            effectCtrl.PlayActionEffect(ActionEffect.AddDef, tileUnit);
            yield return new WaitForSeconds(duration);
        }

        /// <summary>
        /// Same contract as PlayAddBlock: skipped when lostBlockValue is zero or less, and the
        /// counter shows character.blockValue, which must already be reduced; unlike the add case,
        /// no sound or effect plays.
        /// </summary>
        public IEnumerator PlayLoseBlock(CharacterBase character, int lostBlockValue, float duration = 0.5f)
        {
            if (lostBlockValue <= 0)
            {
                yield break;
            }
            string msg = string.Format(StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.LostBlock), lostBlockValue);
            symbolCtrl.ShowActionText(character, msg, true);

            character.UpdateBlockNum(character.blockValue);
            yield return new WaitForSeconds(duration);
        }

        /// <summary>
        /// Shows a fixed message with no number, sound or effect, then holds for duration.
        /// </summary>
        public IEnumerator PlayCantAddBlockMsg(CharacterBase character, float duration = 0.5f)
        {
            var tileUnit = character.transform.position;
            string msg = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_CantAddBlock);
            symbolCtrl.ShowActionText(character, msg);
            yield return new WaitForSeconds(duration);
        }

        /// <summary>
        /// DoPlayHealEffect does the work synchronously; this wrapper adds a 0.25 s hold so it can
        /// sit in a coroutine queue.
        /// </summary>
        public IEnumerator PlayHealEffect(CharacterBase character, int value)
        {
            DoPlayHealEffect(character, value);
            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// The bar is redrawn from character.hp, so the heal must already be applied; value only
        /// fills the text.
        /// </summary>
        public void DoPlayHealEffect(CharacterBase character, int value)
        {
            var tileUnit = character.transform.position;
            string msg = string.Format(StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddHp), value);
            symbolCtrl.ShowActionText(character, msg);
            character.UpdateHpViews(character.hp);
            audioCtrl.PlaySFX(GameSFX.Heal);
            effectCtrl.PlayActionEffect(ActionEffect.Heal, tileUnit);
        }
        
        /// <summary>
        /// Shares the heal particle but has its own sound and text; the hp views are redrawn from
        /// current hp, so the new limit must already be set.
        /// </summary>
        public IEnumerator PlayAddHpLimitEffect(CharacterBase character, int value)
        {
            var tileUnit = character.transform.position;
            string msg = string.Format(StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddHpLimit), value);
            symbolCtrl.ShowActionText(character, msg);
            character.UpdateHpViews(character.hp);
            audioCtrl.PlaySFX(GameSFX.AddHpLimit);
            effectCtrl.PlayActionEffect(ActionEffect.Heal, tileUnit);
            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// One area effect and its sound play at the tile, the heal sound plays once for the group,
        /// then each listed character gets the text, a heal particle and a redrawn bar. An empty
        /// list still plays the area effect and sounds.
        /// </summary>
        public IEnumerator PlayHealCircleEffect(TileUnit dstTile, List<CharacterBase> dstChars, int value, ActionVisual actVisual)
        {
            var efPos = dstTile.transform.position;
            string msg = string.Format(StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddHp), value);
            audioCtrl.PlaySFX(actVisual.actionSFX);
            effectCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, efPos, Vector3.zero);
            audioCtrl.PlaySFX(GameSFX.Heal);
            foreach (var dstChar in dstChars)
            {
                symbolCtrl.ShowActionText(dstChar, msg);
                dstChar.UpdateHpViews(dstChar.hp);
                Vector3 charPos = dstChar.transform.position;
                effectCtrl.PlayActionEffect(ActionEffect.Heal, charPos);
            }
            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// Shake, hit animation and camera shake share 0.2 s, and idle returns after the 0.25 s
        /// wait. The bar reads dstChar.hp, so damage must already be applied; the screen-wide hit
        /// overlay shows only when the target is the hero.
        /// </summary>
        public IEnumerator PlayHurtSelfEffect(CharacterBase dstChar, int dmg)
        {
            var charView = dstChar.view;
            charView.transform.DOShakePosition(0.2f, 0.2f, 30, 90, false, true);
            dstChar.PlayUnderAttackAnimation();
            dstChar.UpdateHpViews(dstChar.hp);
            PlayShakeCam(0.2f, 0.2f, 30);
            audioCtrl.PlaySFX(GameSFX.HurtSelf);
            effectCtrl.PlayDamageNumber(dmg, charView.transform.position);
            effectCtrl.PlayActionEffect(ActionEffect.Blood, charView.transform.position, Vector3.zero);
            if (dstChar.IsHero())
            {
                effectCtrl.ShowUnderAttackEffect();
            }
            yield return new WaitForSeconds(0.25f);
            dstChar.PlayIdleAnimation();
        }

        /// <summary>
        /// Applies damage executeCnt times at once through TrueAttack, and if any call reports
        /// death, death processing is appended to a paused sequence. E.g. damage 3 with executeCnt
        /// 4 deals four 3-point hits now. The queue then gets the 0.25 s hit visuals, then the
        /// sequence with its own duration as the wait, so death visuals follow the hit.
        /// </summary>
        public void ExecuteWoundInHand(VisualActionsCommand visualCmd, CharacterBase dstChar, int damage, int executeCnt)
        {
            var sequence = DOTween.Sequence();
            // Kept paused so DeadProcess can append steps without starting them;
            // WaitForPlaySequence starts it when the queue reaches it.
            sequence.Pause();
            bool isDead = false;
            for (int i = 0; i < executeCnt; i++)
            {
                if (dstChar.TrueAttack(damage))
                {
                    isDead = true;
                }
            }
            if (isDead)
            {
                attack.DeadProcess(dstChar, sequence);
            }
            float executeTime = 0.25f;
            visualCmd.Add(PlayWoundInHandAttackEffect(dstChar, damage, executeCnt, duration: executeTime), executeTime, CommandWaitRate.Normal);
            // Queued even when nothing died; an empty DOTween sequence has zero duration.
            visualCmd.Add(WaitForPlaySequence(sequence), sequence.Duration(includeLoops: true), CommandWaitRate.Long);
        }

        /// <summary>
        /// Shows one damage number per hit, blood, and a lighter 0.1 s shake than the self-hurt
        /// effect; idle returns after duration.
        /// </summary>
        IEnumerator PlayWoundInHandAttackEffect(CharacterBase dstChar, int dmg, int executeCnt, float duration)
        {
            // 效果 - 標準攻擊
            var charView = dstChar.view;
            charView.transform.DOShakePosition(0.1f, 0.1f, 15, 90, false, true);
            dstChar.PlayUnderAttackAnimation();
            dstChar.UpdateHpViews(dstChar.hp);
            PlayShakeCam(0.1f, 0.1f, 15);
            audioCtrl.PlaySFX(GameSFX.HurtSelf);
            for (int i = 0; i < executeCnt; i++)
            {
                effectCtrl.PlayDamageNumber(dmg, charView.transform.position);
            }
            effectCtrl.PlayActionEffect(ActionEffect.Blood, charView.transform.position, Vector3.zero);

            if (dstChar.IsHero())
            {
                effectCtrl.ShowUnderAttackEffect();
            }
            yield return new WaitForSeconds(duration);
            dstChar.PlayIdleAnimation();
        }

        /// <summary>
        /// Same flow as ExecuteWoundInHand; only the queued visual differs.
        /// </summary>
        public void ExecuteLightingInHand(VisualActionsCommand visualCmd, CharacterBase dstChar, int damage, int executeCnt)
        {
            var sequence = DOTween.Sequence();
            sequence.Pause();
            bool isDead = false;
            for (int i = 0; i < executeCnt; i++)
            {
                if (dstChar.TrueAttack(damage))
                {
                    isDead = true;
                }
            }
            if (isDead)
            {
                attack.DeadProcess(dstChar, sequence);
            }
            float executeTime = 0.25f;
            visualCmd.Add(PlayLightingInHandAttackEffect(dstChar, damage, executeCnt, duration: executeTime), executeTime, CommandWaitRate.Normal);
            visualCmd.Add(WaitForPlaySequence(sequence), sequence.Duration(includeLoops: true), CommandWaitRate.Long);
        }

        /// <summary>
        /// Matches the wound version except for the lightning sound and effect.
        /// </summary>
        IEnumerator PlayLightingInHandAttackEffect(CharacterBase dstChar, int dmg, int executeCnt, float duration)
        {
            // 效果 - 標準攻擊
            var charView = dstChar.view;
            charView.transform.DOShakePosition(0.1f, 0.1f, 15, 90, false, true);
            dstChar.PlayUnderAttackAnimation();
            dstChar.UpdateHpViews(dstChar.hp);
            PlayShakeCam(0.1f, 0.1f, 15);
            audioCtrl.PlaySFX(GameSFX.HurtLighting);
            for (int i = 0; i < executeCnt; i++)
            {
                effectCtrl.PlayDamageNumber(dmg, charView.transform.position);
            }
            effectCtrl.PlayActionEffect(ActionEffect.Lighting, charView.transform.position, Vector3.zero);

            if (dstChar.IsHero())
            {
                effectCtrl.ShowUnderAttackEffect();
            }
            yield return new WaitForSeconds(duration);
            dstChar.PlayIdleAnimation();
        }

        // Reload cards
        public void PlayReloadEquipmentsInHands(CharacterBase charaBase, VisualActionsCommand actCmd)
        {
            // A null character does nothing and queues nothing.
            if (charaBase == null)
            {
                return;
            }
            // Clears the reload flag on every equipment card that needs it, changing state now.
            // The message is queued once however many cards reloaded, and not at all if none did.
            var equipments = charaBase.GetEquipmentUniqueCards();
            bool bReload = false;
            foreach (var eq in equipments)
            {
                if (eq != null && eq.IsNeedReload())
                {
                    eq.RemoveNeedReload();
                    bReload = true;
                }
            }
            if (bReload)
            {
                actCmd.Add(PlayReload(charaBase));
            }
        }

        /// <summary>
        /// Sound and text fire in one frame; yielding null lets the queue move on next frame.
        /// </summary>
        public IEnumerator PlayReload(CharacterBase charaBase)
        {
            gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.Reload);
            string msg = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.Reload);
            gamePlayCtrl.symbolCtrl.ShowActionText(charaBase, msg);
            yield return null;
        }

        /// <summary>
        /// Energy is added to the arena immediately; only the popup and text wait in the queue.
        /// </summary>
        public void PlayAddEnergy(ArenaInfo arenaInfo, CharacterBase charaBase, int addEnergy, VisualActionsCommand actCmd)
        {
            arenaInfo.AddEnergy(addEnergy);
            actCmd.Add(PlayAddEnergyEffect(charaBase, addEnergy));
        }

        public IEnumerator PlayAddEnergyEffect(CharacterBase charaBase, int addEnergy)
        {
            var numPos = uiRootCtrl.uiGamePlayCtrl.GetEnergyNumberPos();
            // Places the popup half a unit right of the energy number.
            numPos.x += 0.5f;
            uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(numPos, addEnergy);
            audioCtrl.PlaySFX(GameSFX.AddEnergy);
            string msg = string.Format(StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddEnergy), addEnergy);
            symbolCtrl.ShowActionText(charaBase, msg);
            yield return null;
        }

        /// <summary>
        /// Splits addCoinTotal into executeCount popups spread evenly over one second while the
        /// coin-throw effect runs. Each step but the last adds the even share plus Random.Range(-2,
        /// 2), an integer from -2 to 1. The last step adds whatever remains, so the parts sum to
        /// the total. E.g. total 30, count 3: share 10, steps of 9 and 11 leave 10 for the last,
        /// each 1/3 s apart.
        /// </summary>
        public IEnumerator PlayGetCoinEffect(int coinOfStart, int addCoinTotal, int executeCount = 3)
        {
            var throwCoinCtrl = effectCtrl.throwCoinEffCtrl;
            var addCoinPos = uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
            int addCoinPerTime = addCoinTotal / executeCount;
            float waitTime = 1.0f;
            float interval = waitTime / (float)executeCount;
            int addCoinTill = 0;
            throwCoinCtrl.InitPlayProcess(0.65f);
            throwCoinCtrl.Play();
            while (executeCount > 0)
            {
                int addCoinRandom = 0;
                if (executeCount == 1)
                {
                    addCoinRandom = addCoinTotal - addCoinTill;
                    addCoinTill = addCoinTotal;
                }
                else
                {
                    addCoinRandom = addCoinPerTime + Random.Range(-2, 2);
                    addCoinTill += addCoinRandom;
                }
                uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(addCoinPos, addCoinRandom);
                audioCtrl.PlaySFX(GameSFX.CoinGet);
                uiRootCtrl.uiGamePlayCtrl.UpdateCoineAmount(coinOfStart + addCoinTill);
                yield return new WaitForSeconds(interval);
                executeCount--;
            }
            throwCoinCtrl.Stop();
            // Sets the final amount directly from start plus total, the same sum the loop reached.
            uiRootCtrl.uiGamePlayCtrl.UpdateCoineAmount(coinOfStart + addCoinTotal);
        }

        /// <summary>
        /// Returns false and places nothing when the tile is null or the item controller returns no
        /// item. Otherwise the item is placed at once and its throw from srcPos plays without being
        /// queued.
        /// </summary>
        public bool PlayThrowItemToArenaFromAudience(Vector3 srcPos, TileUnit dstTile, Card card, float duration = 1.5f)
        {
            if (dstTile == null)
            {
                Debug.Log($"PlayThrowItemToArenaFromAudience dstTile is null");
                return false;
            }

            var itemBase = gamePlayCtrl.itemCtrl.PutDownItem(dstTile, card);
            if (itemBase == null)
            {
                return false;
            }
            itemBase.PlayThrow(srcPos, 3.0f, duration, effectCtrl);
            return true;
        }

        /// <summary>
        /// Resets each character's visual from its current action-done and dead state and recycles
        /// struggling symbols; null or empty lists skip even the one-frame yield.
        /// </summary>
        public IEnumerator PlayUpdateVisualAtTheTime(List<CharacterBase> characters)
        {
            if (characters == null || characters.Count == 0)
            {
                yield break;
            }
            foreach(var character in characters)
            {
                character.ResetVisual(character.isActionDone, character.isDead);
                character.CheckRecycleStrugglingSymbols();
            }
            yield return null;
        }

        /// <summary>
        /// Breadth-first layering: lastLayer is appended to linkers. Every character on a neighbour
        /// tile of that layer that is neither srcChar nor in a stored layer forms the next layer,
        /// which recurses. E.g. [A] where A borders B and C, and B borders D, gives
        /// [[A],[B,C],[D]]. Recursion ends on an empty layer, or with a warning when safelyCnt is
        /// zero or less.
        /// </summary>
        public void CreateLinkers(ref List<List<CharacterBase>> linkers, ref List<CharacterBase> lastLayer, CharacterBase srcChar, int safelyCnt)
        {
            if (lastLayer == null || lastLayer.Count <= 0)
            {
                return;
            }

            if (safelyCnt <= 0)
            {
                Debug.LogWarning("CreateLinkers loop too much time");
                return;
            }

            linkers.Add(lastLayer);
            var nextLayer = new List<CharacterBase>();
            foreach (var char1 in lastLayer)
            {
                // A character without a tile stays in its layer but adds no neighbours.
                if (char1 == null || char1.locationTile == null)
                {
                    continue;
                }
                foreach(var tile in char1.locationTile.neighborTiles)
                {
                    if (tile == null)
                    {
                        continue;
                    }
                    var char2 = tile.charaBase;
                    if (char2 == null || char2 == srcChar)
                    {
                        continue;
                    }
                    bool notLinkedYet = true;
                    for (int i = 0; i < linkers.Count; i++)
                    {
                        if (linkers[i].Contains(char2))
                        {
                            notLinkedYet = false;
                            break;
                        }
                    }
                    if (notLinkedYet)
                    {
                        nextLayer.Add(char2);
                    }
                }
            }

            CreateLinkers(ref linkers, ref nextLayer, srcChar, safelyCnt--);
        }
    }
}
