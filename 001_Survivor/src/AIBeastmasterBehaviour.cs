/*
 * Drives a support enemy that buffs allies, heals them and otherwise pikes heroes. Each tree build
 * fetches a hero and tries a timed power-up, then a heal when no hero is adjacent, then moving
 * into pike range to pike or heal. The power-up has two stages. DoPowerup only prepares
 * powerupAction. When that action executes, OnDoPowerup queues a visual command that adds the
 * strength flag to each other active AI with staggered animations.
 */
using System.Collections.Generic;
using System.Collections;
using System;

using UnityEngine;
using NPBehave;
using DrabeVan;

namespace Survivor
{
    public class AIBeastmasterBehaviour : AIBehaviourBase
    {
        public static string AIID = "Beastmaster";

        [SerializeField]
        public AIActionDirectPike pikeAction;
        [SerializeField]
        public AIActionHealTo healToAction;
        [SerializeField]
        public AIActionPrepare powerupAction;
        [SerializeField]
        private ActionVisual actionVisual;

        [SerializeField]
        private AddableCharacterFlagData strengthFlagData;

        [SerializeField]
        public int powerupInterval = 3;

        /// <summary>
        /// A countdown decremented on each build that passes the no-friends check; the power-up
        /// fires when it drops below zero.
        /// </summary>
        private int powerupTimeup;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            powerupTimeup = 0;
            this.aiID = AIID;
            powerupAction.SetExecutePrepareActionCallback(OnDoPowerup);

            base.Init(characterBase, outsideNeeded);
        }

        private CharacterExecuteResult OnDoPowerup()
        {
            Debug.Log("鼓舞");
            VisualActionsCommand coroutineCmd = new VisualActionsCommand(CommandWaitRate.Short);

            var aiShareInfo = AIShareInfo.instance;
            List<CharacterBase> aliveAIs = aiShareInfo.GetAIs(); 
            CharacterBase srcChar = this.characterBase;

            // The flags are added inside PlayPowerupAll, so allies are buffed when this coroutine
            // runs rather than during this call.
            coroutineCmd.Add(PlayPowerupAll(srcChar, aliveAIs),0f,CommandWaitRate.Short);

            osn.visualCommandInvoker.AddCommand(coroutineCmd);
            return null;
        }
        
        private IEnumerator PlayPowerupAll(CharacterBase srcChar, List<CharacterBase> dstChars)
        {
            Coroutine singleCoroutine = null;
            foreach (var dstChar in dstChars)
            {
                // The caster never buffs itself, and inactive allies are skipped.
                if (dstChar == srcChar)
                {
                    continue;
                }

                if (!dstChar.isActive)
                {
                    continue;
                }

                CharacterFlagData flagData = this.strengthFlagData.flagData;
                int addAmount = this.strengthFlagData.amount;

                // AddNewFlag returns the amount actually applied; when IsSuccessAddNewFlag rejects
                // it, that ally gets no effect and no log.
                addAmount = dstChar.usingCharaFlags.AddNewFlag(flagData, addAmount);
                if (!dstChar.usingCharaFlags.IsSuccessAddNewFlag(addAmount))
                {
                    // 新增失敗，不播特效，不Log
                    continue;
                }


                // Each ally's animation runs on its own coroutine, and the next one starts after a
                // random delay of 0 to 0.05 s, so the animations overlap.
                singleCoroutine =  StartCoroutine(PlayPowerupSingle(srcChar, dstChar, flagData, addAmount));
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.00f, 0.05f));
            }
            // Waits only for the last animation started; if no ally took the flag, this yields
            // null and finishes after one frame.
            yield return singleCoroutine;
        }

        private IEnumerator PlayPowerupSingle(CharacterBase srcChar, CharacterBase dstChar, CharacterFlagData addFlagData,int addAmount)
        {            
            string content = addFlagData.GetStrOfUpdatedCharaFlag(addAmount);
            Sprite icon = addFlagData.sprite;
            float duration = 0.5f;
            
            // Plays the singing link from caster to ally first, then the flag popup with its text,
            // icon and 0.5 s duration.
            yield return osn.executeSystem.attack.PlaySingingTo(srcChar, dstChar, actionVisual);
            yield return PlayAddCharaFlag(dstChar, content, duration,icon);
        }
       
        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);

            return new Selector(
                DoPowerupNode(),
                DoHealFriend(),
                DoMoveCloseAndPreparePike()
                );
        }

        #region Powerup
        private Node DoPowerupNode()
        {
            if (AIShareInfo.instance.IsLastOneLeft())
            {
                return new AITaskFailer("Not need, no friend");
            }

            // Example with interval 3: the timer goes from 0 to -1, fires and is reset to 3; the
            // next three builds give 2, 1 and 0 and fail; the fifth build fires again.
            powerupTimeup--;
            if (powerupTimeup >= 0)
            {
                return new AITaskFailer("Not Ready, interval: "+ powerupTimeup);
            }
            powerupTimeup = this.powerupInterval;
            MoveMap moveMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint, false);

            // The timer is already reset here, so if the move away from heroes fails, the cast is
            // skipped until the next countdown ends.
            return new Sequence(
                    new AIMoveAwayHero(this, moveMap,1),
                    new NPBehave.Action("DoPowerup",DoPowerup)
                );
        }

        private bool DoPowerup()
        {
            string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Beastmaster_Powerup);
            DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);

            this.powerupAction.DoPrepareAction();
            return true;
        }

        #endregion

        #region Heal
        private Node DoHealFriend()
        {
            // Tested at build time, so healing is skipped for the whole turn while any hero is
            // within distance 1.
            if (this.IsAnyHeroClose(1))
            {
                return new AITaskFailer("Hero too close");
            }

            CharacterBase dstChar = this.healToAction.GetAnyDstCharacter(1,true,0.95f);
            if (dstChar == null)
            {
                return new AITaskFailer("No any one need heal");
            }

            return new NPBehave.Action("DoPrepareHealTo", () => DoPrepareHealTo(dstChar));
        }
        private bool DoPrepareHealTo(CharacterBase dstChar)
        {
            // The ally is checked again when the node ticks, because it may no longer be active by
            // then.
            if (dstChar == null || !dstChar.isActive)
            {
                return false;
            }

            if (RandomHelper.IsPass(75))
            {
                string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Beastrmaster_Heal);
                DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);
            }

            this.healToAction.DoPrepareAction(dstChar);
            return true;
        }
        #endregion

        #region Pike
        protected Node DoMoveCloseAndPreparePike()
        {
            // The map is built with CreateActionMethod(true), while the pike itself later uses
            // false.
            AIActionMethod pikeAM = pikeAction.CreateActionMethod(true);
            AIActionMap pikeAIActionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile, this.movePoint, pikeAM);

            return new Sequence(
                    new Selector(
                        new AIMoveToFarestInteractiveTile(this, pikeAIActionMap, false),
                        new AIMoveToInteractiveTile(this, pikeAIActionMap, false),
                        new AIMoveToClosestMovableTile(this, pikeAIActionMap, false)
                    ),
                    new Selector(
                        new NPBehave.Action("DoPreparePikeAct", DoPreparePikeAct),
                        DoHealFriend()
                        )
                );
        }

        private bool DoPreparePikeAct()
        {
            if (tracingTarget == null)
            {
                return false;
            }

            // A frozen target only adds a call-out murmur; the pike is prepared either way.
            if (tracingTarget.IsFreezeMove())
            {
                // 被冰結後喊叫隊友
                string murmurStr = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Beastmaster_CallGo);
                DoPlayMurmurProcess(murmurStr, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;

            AIActionMethod pikeAM = pikeAction.CreateActionMethod(false);

            return pikeAction.DoPrepareAction(srcTile, dstTile, pikeAM);
        }
        #endregion
    }
}
