using System;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Shared part of every AI action component. The component sits beside the enemy's
    /// AIBehaviourBase; a Do…Prepare… call makes it the behaviour's prepared action, and the game
    /// then reaches it through IAIAction until the enemy's next turn carries it out.
    /// </summary>
    public abstract class AIActionBase : MonoBehaviour, IAIAction
    {
        [SerializeField] protected AIBehaviourBase aiBeha;

        [Header("顯示")]
        [SerializeField] protected string titleKey = string.Empty;     // StringDB_CharaBeha key
        [SerializeField] protected string descKey = string.Empty;      // {0} is GetDescValue()
        [SerializeField] protected Sprite prepareIcon;
        [SerializeField] protected AIActionStopType stopType = AIActionStopType.General;
        [SerializeField] protected ActionVisual actionVisual;

        /// <summary>
        /// One entry per symbol shown for the prepared action, each giving its object back to the
        /// pool it came from.
        /// </summary>
        private readonly List<Action> symbolRecyclers = new List<Action>();

        protected AIBehaviourBase beha
        {
            get
            {
                if (this.aiBeha == null)
                {
                    this.aiBeha = this.GetComponent<AIBehaviourBase>();
                }
                return this.aiBeha;
            }
        }
        protected CharacterBase characterBase { get { return this.beha.characterBase; } }
        protected IAIBehaOutsideNeeded osn { get { return this.beha.osn; } }

        /// <summary>
        /// What can stop this action; shown by the protect markers.
        /// </summary>
        protected virtual AIActionStopType prepareStopType { get { return this.stopType; } }

        /// <summary>
        /// Attacks show their number instead, so only other actions pop their title when they run.
        /// </summary>
        protected virtual bool isShowTitleOnExecute { get { return true; } }

        protected void SetAsPrepareAction()
        {
            this.beha.SetPrepareAction(this);
        }

        /// <summary>
        /// The game state changes now; the visuals go into a command that plays in order with the
        /// other enemies' actions.
        /// </summary>
        public CharacterExecuteResult ExecutePrepareAction()
        {
            VisualActionsCommand visualCmd = new VisualActionsCommand(CommandWaitRate.Short);
            if (this.isShowTitleOnExecute && !string.IsNullOrEmpty(this.titleKey))
            {
                CharacterBase chara = this.characterBase;
                SymbolController symbolCtrl = this.osn.symbolCtrl;
                string title = StringDB_CharaBeha.instance.GetLocString(this.titleKey);
                visualCmd.Add(CoroutineExtension.YieldAction(() => symbolCtrl.ShowActionTextForAIAction(chara, title, this.prepareIcon)), 0f, CommandWaitRate.Short);
            }
            CharacterExecuteResult result = this.Execute(visualCmd);
            this.osn.visualCommandInvoker.AddCommand(visualCmd);
            return result;
        }

        protected abstract CharacterExecuteResult Execute(VisualActionsCommand visualCmd);

        #region stop
        protected virtual bool IsStopBy(CharacterUnderAttackInfo underAttInfo)
        {
            switch (this.prepareStopType)
            {
                case AIActionStopType.Never:
                    return false;
                case AIActionStopType.Hit:
                    return underAttInfo.IsSuccessHit() || underAttInfo.IsStopAttack();
                default:
                    return underAttInfo.IsStopAttack();
            }
        }

        /// <summary>
        /// A stopped action is dropped at once, so later hits of the same attack no longer reach
        /// it; its symbols go when the hit plays.
        /// </summary>
        public virtual void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, Sequence seq)
        {
            if (!this.IsStopBy(underAttInfo))
            {
                return;
            }
            this.beha.ClearPrepareAction();

            CharacterBase chara = this.characterBase;
            SymbolController symbolCtrl = this.osn.symbolCtrl;
            seq.AppendCallback(() =>
            {
                this.RecyclePrepareSymbols();
                string text = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.StopPrepareAction);
                symbolCtrl.ShowActionTextForAIAction(chara, text, this.prepareIcon);
            });
        }
        #endregion

        #region keyword
        /// <summary>
        /// The number put into the description, e.g. the damage or the heal.
        /// </summary>
        protected virtual int GetDescValue()
        {
            return 0;
        }

        public virtual void FetchPrepareActionKeywordInfo(ref List<UIKeywordItemInfo> infos)
        {
            if (string.IsNullOrEmpty(this.titleKey))
            {
                return;
            }
            var stringDB = StringDB_CharaBeha.instance;
            string desc = string.Empty;
            if (!string.IsNullOrEmpty(this.descKey))
            {
                desc = string.Format(stringDB.GetLocString(this.descKey), this.GetDescValue());
            }
            switch (this.prepareStopType)
            {
                case AIActionStopType.Never:
                    desc += stringDB.GetLocString(StringDB_CharaBeha_Keys.AddStr_StopType_Never);
                    break;
                case AIActionStopType.Hit:
                    desc += stringDB.GetLocString(StringDB_CharaBeha_Keys.AddStr_StopType_Hit);
                    break;
            }
            string title = stringDB.GetLocString(this.titleKey);
            UIKeywordItemInfo.AddInfo(ref infos, UIKeywordItemInfo.CreateInfoForAI(title, desc, this.prepareIcon));
        }
        #endregion

        #region symbols
        /// <summary>
        /// Preview while the player points at the enemy; the game recycles these symbols itself.
        /// </summary>
        public virtual void ShowPrepareAction()
        {
        }

        public virtual int GetPrepareDamageTo(CharacterBase dstChar)
        {
            return 0;
        }

        public virtual void ShowPrepareSymbols()
        {
            if (this.prepareIcon != null)
            {
                this.characterBase.ShowCharaUIPrepareSymbolIcon(this.prepareIcon, this.prepareStopType);
            }
        }

        protected void AddSymbol(GameObject symbol, Action<GameObject> recycle)
        {
            if (symbol == null)
            {
                return;
            }
            this.symbolRecyclers.Add(() => recycle(symbol));
        }

        public virtual void RecyclePrepareSymbols()
        {
            foreach (var recycle in this.symbolRecyclers)
            {
                recycle();
            }
            this.symbolRecyclers.Clear();

            CharacterBase chara = this.characterBase;
            if (chara == null)
            {
                return;
            }
            chara.HideAttackNum();
            chara.HideCharaUIPrepareSymbolIcon();
        }
        #endregion

        public virtual void UpdatePrepareAction(AIUpdatePrepareActionStatus status)
        {
        }

        public virtual void SwapAttackDirect()
        {
        }
    }
}
