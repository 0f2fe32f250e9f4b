/*
 * Holds the result of one draw: drawn cards, a full flag, draw-pile reset data, and a chained next
 * draw.
 */
using System.Collections.Generic;
namespace Survivor {
    /// <summary>
    /// 抽卡資訊
    /// </summary>
    public class DrawCardsInfo {
        public bool isFull;
        public bool isResetDrawPile;
        public int resetDrawPileCardCnt;
        public List<Card> drawCards = new List<Card>();
        public DrawCardsInfo next;  //要連抽時用  
    }
}
