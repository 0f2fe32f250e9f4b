using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// The flags in force while a card is played: the card's own (with its increase and
    /// temporary flags) and, when the card uses the equipment of its hand, the equipment's.
    /// </summary>
    public class UsingCardFlags : IEnumerable<CardFlag>
    {
        private Card usingCard;
        private CharacterEquipment usingEquipment;
        private List<CardFlag> cardFlags = new List<CardFlag>();

        public UsingCardFlags(Card usingCard, CharacterEquipment usingEquipment = null)
        {
            this.usingCard = usingCard;
            this.usingEquipment = usingEquipment;

            if (usingCard != null && usingCard.data != null)
            {
                this.cardFlags.AddRange(usingCard.GetTotalCardFlags());
            }

            if (usingEquipment != null && usingEquipment.card != null && usingEquipment.card != usingCard
                && usingEquipment.IsUsingEquipment(usingCard))
            {
                this.cardFlags.AddRange(usingEquipment.card.GetTotalCardFlags());
            }
        }

        public IEnumerator<CardFlag> GetEnumerator()
        {
            return this.cardFlags.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool HasFlag(CardFlagType flagType)
        {
            return this.cardFlags.Exists(o => o.flag == flagType);
        }

        public CardFlag GetCardFlag(CardFlagType flagType)
        {
            return this.cardFlags.Find(o => o.flag == flagType);
        }

        public float GetTotalValueOfFlag(CardFlagType flagType)
        {
            float total = 0;
            foreach (CardFlag cardFlag in this.cardFlags)
            {
                if (cardFlag.flag == flagType)
                {
                    total += cardFlag.value;
                }
            }

            return total;
        }

        /// <summary>
        /// How many times the card hits: the MultiAttack values added up, or once without any.
        /// </summary>
        public int GetMultiAttackCount()
        {
            int count = (int)this.GetTotalValueOfFlag(CardFlagType.MultiAttack);
            return count > 0 ? count : 1;
        }

        #region Out of fight
        /// <summary>
        /// Outside a fight only healing consumables can be used.
        /// </summary>
        public static bool CanUseItemInNotFighting(Card card)
        {
            if (card == null || card.data == null)
            {
                return false;
            }

            if (card.data.cardType != CardType.Item)
            {
                return false;
            }

            return card.HasCardFlag(CardFlagType.HealSelf);
        }

        /// <summary>
        /// Heals the hero by the item's HealSelf value and takes the item out of the item pack or
        /// the equipment slot holding it. healAmount is the HP really healed.
        /// </summary>
        public static bool UseHealItemOnNotFighting(Card card, CharacterBase hero, CardController cardCtrl, out int healAmount)
        {
            healAmount = 0;
            if (!CanUseItemInNotFighting(card) || hero == null)
            {
                return false;
            }

            int healValue = (int)new UsingCardFlags(card).GetTotalValueOfFlag(CardFlagType.HealSelf);
            healAmount = hero.AddHp(healValue);

            if (cardCtrl != null && cardCtrl.ContainsInItemPack(card))
            {
                cardCtrl.RemoveCardFromItemPacks(card);
            }
            else if (hero.ContainsInEquipments(card))
            {
                hero.RemoveCardFromEquipment(card);
                hero.UpdateEquipmentsViews();
            }

            return true;
        }
        #endregion

        #region Finish action
        /// <summary>
        /// Runs the flags that act once the card's action is done: healing, block, energy, HP
        /// cost, draws, rewards for kills, the cost added after play and the reload of the
        /// equipment used. Draws go into resultBundle; texts and numbers are queued on visualCmd.
        /// </summary>
        public void ExecuteUsingCardFlagsOnFinishAction(VisualActionsCommand visualCmd, DoActionResultBundle resultBundle, GamePlayController gamePlayCtrl, ref ShowSymbolTextInfos symbolTexts)
        {
            CharacterBase srcChara = gamePlayCtrl.charaAct != null ? gamePlayCtrl.charaAct.charaBase : gamePlayCtrl.charaCtrl.GetHero();
            ArenaInfo arenaInfo = gamePlayCtrl.arenaInfo;
            int killCount = resultBundle.GetKillCount();

            if (srcChara != null && this.HasFlag(CardFlagType.HealSelf))
            {
                int healed = srcChara.AddHp((int)this.GetTotalValueOfFlag(CardFlagType.HealSelf));
                if (healed > 0)
                {
                    visualCmd.Add(ShowHealProcess(gamePlayCtrl.symbolCtrl, srcChara, healed));
                }
            }

            if (srcChara != null && this.HasFlag(CardFlagType.AddDef))
            {
                srcChara.AddBlockValue((int)this.GetTotalValueOfFlag(CardFlagType.AddDef));
                srcChara.UpdateBlockNum();
            }

            if (srcChara != null && this.HasFlag(CardFlagType.CostHp))
            {
                srcChara.TrueAttack((int)this.GetTotalValueOfFlag(CardFlagType.CostHp));
            }

            if (this.HasFlag(CardFlagType.AddEnergy))
            {
                arenaInfo.AddEnergy((int)this.GetTotalValueOfFlag(CardFlagType.AddEnergy));
            }

            if (killCount > 0 && this.HasFlag(CardFlagType.AddEnergyByKill))
            {
                arenaInfo.AddEnergy((int)this.GetTotalValueOfFlag(CardFlagType.AddEnergyByKill) * killCount);
            }

            if (killCount > 0 && this.HasFlag(CardFlagType.GetCoinsByKill))
            {
                arenaInfo.AddCoin((int)this.GetTotalValueOfFlag(CardFlagType.GetCoinsByKill) * killCount);
            }

            if (this.HasFlag(CardFlagType.DrawCards))
            {
                int drawCount = (int)this.GetTotalValueOfFlag(CardFlagType.DrawCards);
                int plusForStatus = srcChara != null ? srcChara.usingCharaFlags.GetAllAmount(CharacterFlagType.AddCardOnDrawStatus) : 0;
                if (drawCount > 0)
                {
                    resultBundle.AddDrawCardsInfo(gamePlayCtrl.cardCtrl.DrawCards(drawCount, plusForStatus));
                }
            }

            // "Costs more after played": the played card keeps the extra cost for the fight.
            if (this.usingCard != null && this.usingCard.data.HasAnyCardFlag(CardFlagType.AddCostEnergy))
            {
                int addCost = 0;
                foreach (CardFlag cardFlag in this.usingCard.data.cardFlags)
                {
                    if (cardFlag != null && cardFlag.flag == CardFlagType.AddCostEnergy)
                    {
                        addCost += (int)cardFlag.value;
                    }
                }

                this.usingCard.AddTempNumbers(CardTempInfoAddTo.Fight, 0, 0, addCost, 0);
            }

            // A card played while its weapon needs reloading has reloaded it (ReloadActionMap); otherwise
            // a weapon with Reload has to be reloaded after each attack.
            UsingActionMethod usingActMethod = gamePlayCtrl.charaAct != null ? gamePlayCtrl.charaAct.usingActMethod : null;
            if (this.usingEquipment != null && this.usingEquipment.card != null && usingActMethod != null && usingActMethod.isNeedReload)
            {
                this.usingEquipment.card.RemoveNeedReload();
            }
            else if (this.usingEquipment != null && this.usingEquipment.card != null && resultBundle.IsActiveAttack()
                && this.usingEquipment.card.data.HasAnyCardFlag(CardFlagType.Reload))
            {
                this.usingEquipment.card.AddCardFlagToTempInfo(CardTempInfoAddTo.Fight, CardFlagType.NeedReload, false);
            }
        }

        static IEnumerator ShowHealProcess(SymbolController symbolCtrl, CharacterBase chara, int value)
        {
            symbolCtrl.ShowHealNumber(chara.transform.position, value);
            yield break;
        }
        #endregion
    }
}
