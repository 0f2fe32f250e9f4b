/*
 * Holds the outcome of one action and the card changes that came with it, for whatever handles the
 * result afterwards. DoActionResultBundle pairs a DoActionResult with a CharacterExecuteResult and
 * collects added, played and auto-dropped cards plus draw infos. Its query methods combine the two
 * results: the attack checks need result to be DoAttack, while the kill checks read only the
 * execution result. SetActiveMove returns the bundle itself, so action maps can build and flag a
 * bundle in one return statement. AddCardInfo links a card to the object it came from and, later,
 * to its UI item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class DoActionResultBundle
    {
        /// <summary>
        /// The action's outcome, read by CanCostIncrease and the attack checks.
        /// </summary>
        public DoActionResult result;
        public CharacterExecuteResult charaExeResult;

        /// <summary>
        /// Set only through SetActiveMove, which the move and pull maps call when the acting
        /// character itself moves.
        /// </summary>
        public bool hasActiveMove { get; private set; }

        /// <summary>
        /// Only ever set to true, through SetPlayNicePlaySFX; nothing here clears it.
        /// </summary>
        public bool isPlayNicePlaySFX { get; private set; }

        public AddCardInfos addNewCards = new AddCardInfos();
        public List<Card> playedCards = new List<Card>();

        public List<Card> autoDropedCards = new List<Card>();

        public List<DrawCardsInfo> drawCardsInfos = new List<DrawCardsInfo>();


        /// <summary>
        /// A null execution result is replaced with a fresh CharacterExecuteResult, so the query
        /// methods below can read charaExeResult without checking for null first.
        /// </summary>
        public DoActionResultBundle(DoActionResult result, CharacterExecuteResult charaExeResult = null)
        {
            this.result = result;
            if(charaExeResult == null)
            {
                this.charaExeResult = new CharacterExecuteResult();
            }
            else
            {
                this.charaExeResult = charaExeResult;
            }
        }

        public DoActionResultBundle SetActiveMove(bool hasActiveMove)
        {
            this.hasActiveMove = hasActiveMove;
            return this;
        }

        /// <summary>
        /// A null list is ignored; otherwise the cards and the optional source object go to
        /// AddCardInfos.
        /// </summary>
        public void AddNewCards(List<Card> cards, GameObject fromPileObj = null)
        {
            if (cards == null)
            {
                return;
            }

            addNewCards.AddInfos(cards, fromPileObj);
        }

        /// <summary>
        /// A null array is ignored, but null entries inside it are still added; the count methods
        /// skip them.
        /// </summary>
        public void AddPlayedCards(params Card[] cards)
        {
            if (cards == null)
            {
                return;
            }

            playedCards.AddRange(cards);
        }

        /// <summary>
        /// Counts the non-null played cards whose data matches cardData under !=. For example,
        /// played [A, A, null, B], where A holds cardData, gives 2.
        /// </summary>
        public int GetPlayedCardCount(CardData cardData)
        {
            if(playedCards == null || playedCards.Count <= 0)
            {
                return 0;
            }

            int count = 0;
            foreach(Card card in playedCards)
            {
                if(card == null)
                {
                    continue;
                }

                if(card.data != cardData)
                {
                    continue;
                }

                count = count + 1;
            }

            return count;
        }

        /// <summary>
        /// Same walk as the CardData overload, but it matches card.data.cardType.
        /// </summary>
        public int GetPlayedCardCount(CardType cardType)
        {
            if (playedCards == null || playedCards.Count <= 0)
            {
                return 0;
            }

            int count = 0;
            foreach (Card card in playedCards)
            {
                if (card == null)
                {
                    continue;
                }

                if (card.data.cardType != cardType)
                {
                    continue;
                }

                count = count + 1;
            }

            return count;
        }

        /// <summary>
        /// Counts played cards whose data is not an item. For example, two skills and one item give
        /// 2.
        /// </summary>
        public int GetPlayedCardCountExcludeItem()
        {
            if (playedCards == null || playedCards.Count <= 0)
            {
                return 0;
            }

            int count = 0;
            foreach (Card card in playedCards)
            {
                if (card == null)
                {
                    continue;
                }

                if (card.data.IsItem())
                {
                    continue;
                }

                count = count + 1;
            }

            return count;
        }

        /// <summary>
        /// Only DoMove and DoUseCard return true; attacks and every other result return false.
        /// </summary>
        public bool CanCostIncrease()
        {
            switch(result)
            {
                case DoActionResult.DoMove:
                case DoActionResult.DoUseCard:
                    return true;
            }

            return false;
        }

        public bool IsActiveAttack()
        {
            if(result != DoActionResult.DoAttack)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A successful attack needs result to be DoAttack and the execution result's
        /// isSuccessAttack flag to be set.
        /// </summary>
        public bool IsSuccessAttack()
        {
            if (result != DoActionResult.DoAttack)
            {
                return false;
            }

            return charaExeResult.isSuccessAttack;
        }

        /// <summary>
        /// A hit counts only inside a successful attack, so a stray isSuccessHit on any other
        /// result is ignored.
        /// </summary>
        public bool IsSuccessHit()
        {
            if(!IsSuccessAttack())
            {
                return false;
            }

            return charaExeResult.isSuccessHit;
        }

        /// <summary>
        /// Does not look at result, so a kill reported by the execution result counts for any
        /// action type.
        /// </summary>
        public bool IsSuccessKill()
        {
            return charaExeResult.GetKillCount() > 0;
        }

        public int GetKillCount()
        {
            return charaExeResult.GetKillCount();
        }

        public void AddAutoDropedCards(params Card[] cards)
        {
            if(cards == null)
            {
                return;
            }

            autoDropedCards.AddRange(cards);
        }

        public int GetAutoDropedCardCount()
        {
            if (autoDropedCards == null)
            {
                return 0;
            }

            return autoDropedCards.Count;
        }

        public void AddDrawCardsInfo(DrawCardsInfo info)
        {
            if(info == null)
            {
                return;
            }

            drawCardsInfos.Add(info);
        }

        public void SetPlayNicePlaySFX()
        {
            isPlayNicePlaySFX = true;
        }
    }

    /// <summary>
    /// Pairs an added card with the object it was taken from and its UI item.
    /// </summary>
    public class AddCardInfo
    {
        public Card card;
        public GameObject fromObject;
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned elsewhere.
        /// </summary>
        public UICardItem cardItem;

        public AddCardInfo(Card card)
        {
            this.card = card;
        }

        public AddCardInfo(Card card, GameObject fromObj)
        {
            this.card = card;
            this.fromObject = fromObj;
        }
    }
}
