/*
 * Holds one character's in-progress card action, from picking a card until the step is finished.
 * ShowActionMap resolves the card into equipment, card flags and an action method, then builds the
 * matching action map. ShowReadyMap, TryDoWarning and DoAction pass tile input to that map, and
 * DoAction writes its visual steps into a shared VisualActionsCommand. FinishActionCommand appends
 * a final visual reset, returns that command, starts a fresh one and clears the selection.
 * CancelActionMap and FreeAction clear the selection without producing a command.
 */
using System;
using UnityEngine;

namespace Survivor {
    public class CharacterAction
    {
        public CharacterBase charaBase { get; private set; }
        /// <summary>
        /// The tile the character stood on when this object was created or when the last action
        /// finished; ContainsAtOriginTile checks items against it.
        /// </summary>
        public TileUnit originTile { get; private set; }
        public ArenaInfo arenaInfo { get; private set; }

        private GamePlayController gamePlayCtrl;

        public Card usingCard { get; private set; }
        public CharacterEquipment usingEquipment;
        public UsingActionMethod usingActMethod;
        public UsingCardFlags usingCardFlags;

        public ActionMapBase usingActMap;
        /// <summary>
        /// Set from the card's energy check in ShowActionMap; when false the map is still shown,
        /// but ShowReadyMap and DoAction refuse to act.
        /// </summary>
        public bool actInteractable;

        /// <summary>
        /// Collects the visual steps of the current action; it is replaced by a new empty command
        /// each time FinishActionCommand hands it out.
        /// </summary>
        private VisualActionsCommand visualActsCmd;

        public CharacterAction(
            GamePlayController gamePlayCtrl,
            CharacterBase character
        ) {
            this.visualActsCmd = new VisualActionsCommand(CommandWaitRate.Short);
            this.gamePlayCtrl = gamePlayCtrl;
            this.charaBase = character;
            this.originTile = this.charaBase.locationTile;
            this.arenaInfo = gamePlayCtrl.arenaInfo;
            this.usingEquipment = null;
            this.usingActMethod = null;
            this.usingCardFlags = null;

            // The outline appears as soon as the character is chosen; FreeAction removes it with
            // ResumeOutline, whereas CancelActionMap leaves it showing.
            this.charaBase.ShowOutline();
        }

        public void FreeAction() {
            this.charaBase.ResumeOutline();
            this.charaBase.PlayIdleAnimation();
            this.charaBase.ResumeViewDirect();
            this.FreeActionMap();
        }

        // 取消這個卡片的行動 , 換其他卡片選擇 or 取消全部卡片
        public void CancelActionMap() {
            // 如果有殘留 ready map , 要一次一起清掉
            this.charaBase.PlayIdleAnimation();
            this.charaBase.ResumeViewDirect();
            this.FreeActionMap();
        }

        public bool IsUsingSameCard(Card card) {
            if (usingCard == null) {
                return false;
            }
            return usingCard == card;
        }

        /// <summary>
        /// A null card is ignored and any earlier selection is kept. Flags are built before the
        /// action method because the method takes them as input. If the method resolves to None, no
        /// map is made and no animation plays, and IsSelectedAnyCard stays false even though
        /// usingCard is already set.
        /// </summary>
        public void ShowActionMap(Card card) {
            if (card == null) {
                return;
            }

            usingCard = card;
            this.actInteractable = usingCard.HasEnoughEnergyToPlay(this.arenaInfo, this.charaBase);

            usingEquipment = this.charaBase.GetUsingEquipment(card);

            usingCardFlags = new UsingCardFlags(usingCard, usingEquipment);
            usingActMethod = new UsingActionMethod(usingCard, usingEquipment, usingCardFlags);

            this.usingActMap = this.CreateCardActionMap(usingActMethod.cardActMap);

            if (this.usingActMap == null) {
                return;
            }

            this.PlayCharacterReadyAnimation();

            // The argument is the inverse of actInteractable, so it is true when the card lacks
            // energy.
            this.usingActMap.ShowMap(!actInteractable);
        }

        public bool IsSelectedAnyCard() {
            if (usingCard == null) {
                return false;
            }
            if (usingActMap == null) {
                return false;
            }

            return true;
        }

        private void PlayCharacterReadyAnimation() {
            if (!this.IsShowReadyAttackAnimation(this.usingCard, this.usingActMethod)) {
                this.charaBase.PlayIdleAnimation();
                return;
            }
            this.charaBase.PlayReadyAnimation(usingCard.attColor);
        }

        /// <summary>
        /// Only UseEquip cards whose map is Attack, Spike or Back get the ready pose; anything
        /// else, including a null card or method, falls back to idle.
        /// </summary>
        private bool IsShowReadyAttackAnimation(Card usingCard, UsingActionMethod usingActMethod) {
            if (usingCard == null) return false;
            if (usingCard.data.cardType != CardType.UseEquip) return false;
            if (usingActMethod == null) return false;

            var cam = usingActMethod.cardActMap;
            switch(cam) {
                case CardActionMap.Attack:
                case CardActionMap.Spike:
                case CardActionMap.Back:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null for None. Otherwise it builds the map class for the kind, gives it the
        /// controller and this action through Init before CreateMap builds it, and passes the class
        /// name from nameof to Validate.
        /// </summary>
        private ActionMapBase CreateCardActionMap(CardActionMap actMapType) {
            if (actMapType == CardActionMap.None) { return null; }

            var result = (ActionMapBase)null;
            var actMapStr = string.Empty;
            switch(actMapType) {
                case CardActionMap.Attack:
                    result = new AttackActionMap();
                    actMapStr = nameof(AttackActionMap);
                    break;
                case CardActionMap.Defend:
                    result = new DefendActionMap();
                    actMapStr = nameof(DefendActionMap);
                    break;
                case CardActionMap.Spike:
                    result = new SpikeActionMap();
                    actMapStr = nameof(SpikeActionMap);
                    break;
                case CardActionMap.Move:
                    result = new MoveActionMap();
                    actMapStr = nameof(MoveActionMap);
                    break;
                case CardActionMap.Charge:
                    result = new ChargeActionMap();
                    actMapStr = nameof(ChargeActionMap);
                    break;
                case CardActionMap.UseCard:
                    result = new UseCardActionMap();
                    actMapStr = nameof(UseCardActionMap);
                    break;
                case CardActionMap.SwapTile:
                    result = new SwapTileActionMap();
                    actMapStr = nameof(SwapTileActionMap);
                    break;
                case CardActionMap.Pull:
                    result = new PullActionMap();
                    actMapStr = nameof(PullActionMap);
                    break;
                case CardActionMap.Reload:
                    result = new ReloadActionMap();
                    actMapStr = nameof(ReloadActionMap);
                    break;
                case CardActionMap.TrapSet:
                    result = new TrapSetActionMap();
                    actMapStr = nameof(TrapSetActionMap);
                    break;
                case CardActionMap.Back:
                    result = new BackActionMap();
                    actMapStr = nameof(BackActionMap);
                    break;
                case CardActionMap.Ignite:
                    result = new IgniteActionMap();
                    actMapStr = nameof(IgniteActionMap);
                    break;
                case CardActionMap.SelfAround:
                    result = new SelfAroundActionMap();
                    actMapStr = nameof(SelfAroundActionMap);
                    break;
            }
            result.Init(this.gamePlayCtrl, this);
            result.CreateMap();
            result.Validate(actMapStr);

            return result;
        }

        /// <summary>
        /// Hides both the map and any ready map before dropping the references, then clears the
        /// selection fields so IsSelectedAnyCard and IsUsingSameCard return false.
        /// </summary>
        private void FreeActionMap() {
            if (this.usingActMap != null) {
                this.usingActMap.HideMap();
                this.usingActMap.HideReadyMap();
            }
            this.usingActMap = null;
            this.usingCard = null;
            this.usingEquipment = null;
            this.usingActMethod = null;
            this.usingCardFlags = null;
        }

        /// <summary>
        /// Refuses when there is no map or the card lacks energy. The character turns toward the
        /// tile along the normalized offset from its current tile; for its own tile the offset is
        /// zero.
        /// </summary>
        public bool ShowReadyMap(TileUnit tile) {
            if (this.usingActMap == null) {
                return false;
            }

            if (!actInteractable) {
                return false;
            }

            Vector3 dir = (tile.transform.position - this.charaBase.locationTile.transform.position).normalized;

            this.charaBase.SetViewDirect(dir);

            return this.usingActMap.ShowReadyMapAndAddPreMoveChars(tile);
        }

        /// <summary>
        /// Returns false only when no map exists.
        /// </summary>
        public bool HideReadyMap() {
            if (this.usingActMap == null) {
                return false;
            }
            this.charaBase.ResumeViewDirect();
            this.usingActMap.HideReadyMap();

            return true;
        }

        public bool ResumePreMoveForReadyMap() {
            if (this.usingActMap == null) {
                return false;
            }
            return this.usingActMap.ResumePreMoveChars();
        }

        /// <summary>
        /// A null callback is logged and ignored; with no map the call returns quietly and the
        /// callback is never invoked.
        /// </summary>
        public void TryDoWarning(TileUnit dstTile, Action callback) {
            if (callback == null) {
                Debug.LogWarning("CharacterAction TryDoWarning fail, callback is null");
                return;
            }

            if (this.usingActMap == null) { return; }
            this.usingActMap.TryDoWarning(dstTile, callback);
        }

        /// <summary>
        /// If the card is not interactable or there is no map, this returns a Donothing bundle.
        /// Otherwise the map records its visuals into visualActsCmd, which stays owned here until
        /// FinishActionCommand.
        /// </summary>
        public DoActionResultBundle DoAction(TileUnit clickTile) {
            if (!actInteractable || this.usingActMap == null) {
                return new DoActionResultBundle(DoActionResult.Donothing);
            }

            return this.usingActMap.DoAction(clickTile, this.visualActsCmd);
        }

        /// <summary>
        /// Returns false with no equipment or an empty hand. A two-handed card marks all of the
        /// character's equipment as used this round; otherwise only the equipment in use is marked.
        /// </summary>
        public bool CalculateUseEquipment() {
            if (usingEquipment == null) {
                return false;
            }

            if (this.usingEquipment.IsEmptyHand()) {
                return false;
            }

            if (usingEquipment.card.isRequireTwoHands) {
                charaBase.SetAllEquipmentsIsUsedRound();
            } else {
                this.usingEquipment.SetIsUsedRound();
            }

            return true;
        }

        public VisualActionsCommand GetActionCommand() {
            return this.visualActsCmd;
        }

        public VisualActionsCommand FinishActionCommand() {
            // isActionDone and isDead are copied into locals now, so the queued step applies the
            // state the character had at this moment, even though it runs later when the command
            // plays.
            var attIsActDone = this.charaBase.isActionDone;
            var attDead = this.charaBase.isDead;
            this.visualActsCmd.Add(
                DrabeVan.CoroutineExtension.YieldAction(() => {
                        if (attDead) {
                            this.charaBase.PlayDead();
                        }
                        this.charaBase.ResetVisual(attIsActDone, attDead);
                        this.charaBase.UpdateFlagViews();
                        this.charaBase.ResumeViewDirect();
                    }
                ), 0f, CommandWaitRate.Short
            );

            // The next action starts from wherever this one left the character.
            this.originTile = this.charaBase.locationTile;
            this.FreeActionMap();


            // The filled command goes to the caller and a new one takes its place, so later
            // actions never append to a command already handed out.
            var result = this.visualActsCmd;

            this.visualActsCmd = new VisualActionsCommand(CommandWaitRate.Short);

            return result;
        }

        /// <summary>
        /// True only when the item on the origin tile holds this exact card object; a missing card,
        /// tile or item gives false.
        /// </summary>
        public bool ContainsAtOriginTile(Card card) {
            if (card == null) {
                return false;
            }

            if (this.originTile == null) {
                return false;
            }

            if (this.originTile.itemBase == null) {
                return false;
            }

            if (this.originTile.itemBase.card == card) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True if the card itself allows a drop into the executable area, or if the current method
        /// needs a reload, which allows the drop for any card, null included.
        /// </summary>
        public bool CanUseByDropInExecutableArea(Card card) {
            if (card != null && card.CanUseByDropInExecutableArea()) {
                return true;
            }

            if (usingActMethod != null && usingActMethod.isNeedReload) {
                return true;
            }

            return false;
        }
    }
}
