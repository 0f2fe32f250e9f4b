namespace Survivor
{
    /// <summary>
    /// What a card's shown number depends on: who plays it, the target (may be null), the arena
    /// and the piles.
    /// </summary>
    public class CardNumberEnvironment
    {
        public CharacterBase owner;
        public CharacterBase target;
        public ArenaInfo arenaInfo;
        public CardController cardCtrl;

        public CardNumberEnvironment(CharacterBase owner, CharacterBase target, ArenaInfo arenaInfo, CardController cardCtrl)
        {
            this.owner = owner;
            this.target = target;
            this.arenaInfo = arenaInfo;
            this.cardCtrl = cardCtrl;
        }

        /// <summary>
        /// The owner's equipment the card would use, or null.
        /// </summary>
        public CharacterEquipment GetUsingEquipment(Card card)
        {
            if (this.owner == null)
            {
                return null;
            }

            return this.owner.GetUsingEquipment(card);
        }

        public int GetMultiAttackCount(Card card)
        {
            return new UsingCardFlags(card, this.GetUsingEquipment(card)).GetMultiAttackCount();
        }
    }
}
