namespace Survivor
{
    public class CharacterEquipment : IEquippableSlot
    {
        public CardAttackColor attackColor { get; private set;}
        public Card card { get; private set;}
        private bool isUsedInRound = false;       // 카드를 사용했으면 교체 불가능하도록 강제적 잠금.
        private bool isDisableChange = false;     // 카드 장착 교체
        private bool isDisableUnequip = false;    // 카드 장착 해제

        public CharacterEquipment(CardAttackColor attackColor)
        {
            this.attackColor = attackColor;
        }
        /// <summary>
        /// All locks are cleared first, then rebuilt from the forced flag and the current card's
        /// own DisableUnequip flag.
        /// </summary>
        public void ResetPerRound(bool isForceDisableChange){
            isUsedInRound = false;
            isDisableChange = false;
            isDisableUnequip = false;
            
            if(isForceDisableChange){
                isDisableChange = true;     // 적이 사용한 카운터라면, 장비를 강제로 바꿀 수 없게 한다.
            }

            if(card != null){   // 카드가 있으면, 정보를 리셋
                if(this.IsDisableUnequip()){    // 카드가 스스로 장착해제 불가능하게 함
                    isDisableUnequip = true;
                }
                // Runs for any equipped card, whether or not it is locked.
                card.DisableIncrease();      // 증가후... 변수는 초기화하고 있어서 증가 불가능 모드 제시
            }
        }

        public bool IsDisableUnequip(){
            if(card == null) return false;

            return card.data.HasAnyCardFlag(CardFlagType.DisableUnequip);
        }
        /// <summary>
        /// Holding a non-equipment item counts as an empty hand, same as having no card.
        /// </summary>
        public bool IsEmptyHand(){  // <<<Use Before : CanUseEquipmentOnUsePriority
            if(card == null)
                return true;    // 카드가 세팅 자체가 안 되었을 때만 True

            if(card.data.IsItem() && !card.data.IsEquipment())
            {
                return true;    // 아이템은 Empty와 동일함  
            }

            // Empty는 아니며 장비임
            return false;
        }
        public bool IsUsingEquipment(Card usingCard){
            if(IsEmptyHand()){
                return false;
            }
            return card.data.cardCombatType == usingCard.data.cardCombatType;
        }
        public bool IsUseEquipAM(Card usingCard){
            if(IsEmptyHand()){
                return false;
            }
            // empty hand가 false면, cardData가 없는것은 납득할 수 없음
            ActionMethod checkAM = card.data.actionMethod;
            if(checkAM == null) return false;       
            if(checkAM.cardActMap != usingCard.data.actionMethod.cardActMap){
                return false;
            }

            return true;
        }
        public bool IsNeedReload(){
            if(card == null){
                return false;
            }
            if(!card.IsNeedReload()){
                return false;
            }
            
            return true;
        }
        public void SetIsUsedRound(){
            isUsedInRound = true;
        }
        /// <summary>
        /// Only equipment can be locked; an empty slot or a non-equipment card can always be
        /// swapped.
        /// </summary>
        public bool IsCantSwapInRound(){
            if(card == null)return false;
            if(!card.data.IsEquipment())return false;
            
            // ** 장비만 교체 불가능 여부를 검증 **
            if(isDisableUnequip)return true;        // 장비의 장착을 해제할 수 없으면 true
            if(isDisableChange)return true;         // 장비의 장착을 교체할 수 없으면 true
            if(isUsedInRound)return true;           // 장비가 이번 턴에 사용되었으면 true
            // otherwise ...
            return false;
        }
        public void SetCard(Card card){
            this.card = card;
        }
        public void FreeCard(){
            this.card = null;
        }
        public CharacterEquipmentVisualType GetEquipmentVisualType(){
            if(IsEmptyHand()){
                return CharacterEquipmentVisualType.Empty;
            }
            return card.data.equipVisual;
        }

        bool IEquippableSlot.ContainsCard(Card card)
        {
            return this.card == card;
        }

        void IEquippableSlot.RemoveCard(Card card)
        {
            this.FreeCard();
        }

        Card IEquippableSlot.GetCard()
        {
            return this.card;
        }

        void IEquippableSlot.SetCard(Card card)
        {
            this.SetCard(card);
        }

        /// <summary>
        /// An empty slot always accepts; otherwise swap locks apply, and re-equipping the same card
        /// is refused.
        /// </summary>
        bool IEquippableSlot.CanEquippable(Card card)
        {
            if(this.card == null)return true;
            if(this.IsCantSwapInRound()){
                return false;
            }
            return this.card != card;   // 변경하려는 카드가 다르면 true
        }

        /// <summary>
        /// Every equipment slot reports itself as able to hold a two-handed card.
        /// </summary>
        bool IEquippableSlot.IsTwoHandSlot()
        {
            return true;
        }

        public bool IsEquippingTwoHand()
        {
            if(this.card == null)return false;
            return this.card.isRequireTwoHands;
        }

        /// <summary>
        /// The reported type prefers DisableUnequip over Used when both apply; the return value is
        /// the full swap-lock check.
        /// </summary>
        bool IEquippableSlot.IsUsedInRound(out EquippableCantSwapType type)
        {
            type = EquippableCantSwapType.Used;
            if(this.isDisableUnequip || isDisableChange){
                type = EquippableCantSwapType.DisableUnequip;
            }
            return this.IsCantSwapInRound();
        }

        bool IEquippableSlot.IsEmptySlot()
        {
            return this.card == null;
        }
    }
}
