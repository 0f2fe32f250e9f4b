/*
 * Resolves what a played card does: its action map, select and execute areas, visual and powers.
 * The constructor copies the card's action method. It may replace it with the equipment's own or a
 * reload version, and adds equipment powers when the card uses that equipment. Card flags then
 * override the action map and execute area. These overrides run last, so they win over both card
 * and equipment data.
 */
using UnityEngine;

namespace Survivor
{
    public class UsingActionMethod
    {
        public CardActionMap cardActMap;

        #region Powers
        public int movePower;       // 用 character power 加成後移動力
        public int attackPower;     // 用 character power 加成後攻擊力
        public int defendPower;     // 用 character power 加成後防禦力
        #endregion

        public SelectArea selectArea;
        public ExecuteArea executeArea;
        public ActionVisual actionVisual;

        // 特殊
        public bool isNeedReload;   // 裸狀態施放裝備不需要裝彈就為 false.

        /// <summary>
        /// usingCardFlags must not be null, because UpdateCardActionMap reads it without a check.
        /// </summary>
        public UsingActionMethod(Card usingCard, CharacterEquipment usingEquipment, UsingCardFlags usingCardFlags)
        {
            // With a null card the object keeps its default values, including null areas and zero
            // powers.
            if(usingCard == null)
            {
                Debug.LogError("[UsingActionMethod] fail, usingCard is null");
                return;
            }

            #region 初始化.
            SetData(usingCard.data);
            #endregion

            #region 若持有裝備做數值, ActionMethod加成. 若為裝備卡片用原始數值.
            // Base powers are set first. If the equipment applies, SetPowers runs again and
            // recomputes from the card before adding the equipment, so nothing is counted twice.
            SetPowers(usingCard);
            if (usingCard.data.cardType == CardType.UseEquip
                && usingEquipment != null)
            {
                if (usingEquipment.IsUseEquipAM(usingCard) == true)
                {
                    // A reload keeps the equipment's areas and visual but switches the map to
                    // Reload. isNeedReload also blocks the Spike and Back overrides later.
                    if (usingEquipment.IsNeedReload() == true)
                    {
                        isNeedReload = true;
                        this.SetDataByReload(usingEquipment.card.data);
                    }
                    else
                    {
                        SetData(usingEquipment.card.data);
                    }
                }

                if (usingEquipment.IsUsingEquipment(usingCard) == true)
                {
                    // For example, card attack 2 with equipment attack 3 gives attackPower 5.
                    SetPowers(usingCard, usingEquipment.card);
                }
            }
            else if (usingCard.data.cardType == CardType.Equipment)
            {
                // An equipment card played on its own gets no action map, but it keeps the areas
                // and powers taken from its card data.
                this.cardActMap = CardActionMap.None;
            }
            #endregion

            #region CharacterInfo 影響.
            UpdateCardActionMap(usingCardFlags);
            #endregion
        }

        private void SetData(CardData cardData)
        {
            var am = cardData.actionMethod;

            this.cardActMap = am.cardActMap;
            // The areas are copied so later changes, such as setting isThird, do not alter the
            // card data.
            this.selectArea = new SelectArea(am.selectArea);
            this.executeArea = new ExecuteArea(am.executeArea);

            this.actionVisual = am.actionVisual;
        }

        private void SetPowers(Card usingCard, Card equipCard = null)
        {
            this.movePower = usingCard.GetAdjustedMove();
            this.attackPower = usingCard.GetAdjustedAttack();
            this.defendPower = usingCard.GetAdjustedDefend();

            if(equipCard == null)
            {
                return;
            }

            this.movePower += equipCard.GetAdjustedMove();
            this.attackPower += equipCard.GetAdjustedAttack();
            this.defendPower += equipCard.GetAdjustedDefend();
        }

        private void SetDataByReload(CardData cardData)
        {
            var am = cardData.actionMethod;

            this.cardActMap = CardActionMap.Reload;
            this.selectArea = new SelectArea(am.selectArea);
            this.executeArea = new ExecuteArea(am.executeArea);
            this.actionVisual = am.actionVisual;
        }

        #region UpdateActionMethod

        // cardActionMap, selectArea, executeArea, ...可否操作.
        private void UpdateCardActionMap(UsingCardFlags usingCardFlags)
        {
            if(isNeedReload == false)
            {
                // Spike is checked before Back, so a card with both flags becomes Spike.
                if (usingCardFlags.HasFlag(CardFlagType.ForceCardActMapToSpike) == true)
                {
                    this.cardActMap = CardActionMap.Spike;
                }
                else if (usingCardFlags.HasFlag(CardFlagType.ForceCardActMapToBack) == true)
                {
                    this.cardActMap = CardActionMap.Back;
                }
            }

            // This applies even during a reload, and it changes only the copied execute area.
            if (usingCardFlags.HasFlag(CardFlagType.ForceExeAreaToThird) == true)
            {
                this.executeArea.isThird = true;
            }
        }
        #endregion
    }
}
