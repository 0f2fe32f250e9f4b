/*
 * Lays out a tooltip panel from pooled UI items. A column-wrapped block of keyword entries can
 * appear beside one card preview, which has its own keyword block underneath. SetView puts the
 * card to the right of the keywords, while SetViewNegative puts it on the left and grows the panel
 * leftward from the source point. Both sum the block sizes, then SetRect sizes the root and keeps
 * it within canvasResolution. They return the shift that was applied, so SetResolutionForBorder
 * should be called first. Show and Hide fade the root CanvasGroup with DOTween.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
    /// <summary>
    /// Reusing the same pools and panels on every call means each SetView call replaces the
    /// previous layout entirely.
    /// </summary>
    public class UIKeywordView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rootTrans;
        [SerializeField]
        private CanvasGroup rootCanvasGroup;
        [SerializeField]
        private ObjectPool keywordItemPool;
        [SerializeField]
        private ObjectPool cardItemPool;
        [SerializeField]
        private ObjectPool cardKeywordItemPool;
        //
        [SerializeField]
        private RectTransform keywordPanel;
        [SerializeField]
        private RectTransform cardItemPanel;
        [SerializeField]
        private RectTransform cardKeywordItemPanel;
        // border
        [SerializeField]
        private Vector2 canvasResolution;
        /// <summary>
        /// Vertical gap added after every keyword item, both when positioning the next item and
        /// when summing a column's height.
        /// </summary>
        public readonly float itemSpaceY = 2f;
        public readonly float rowSpaceX = 8f;
        public readonly float leftBorderX = 20f;
        /// <summary>
        /// leftBorderX and leftBorderY are margins added to the panel's far edge before it is
        /// checked against the canvas size.
        /// </summary>
        public readonly float leftBorderY = 20f;
        public readonly float cardSpaceX = 20f;
        public readonly float cardSpaceY;

        #region test
        /// <summary>
        /// Number of items per column before the layout wraps to a new column to the right.
        /// </summary>
        private int cntOfItemCol = 3;
        [SerializeField]
        public List<UIKeywordItemInfo> testItemInfos;
        public List<UIKeywordCardDataInfo> testCardDatas;

        #endregion test

        /// <summary>
        /// Sets the canvas size that SetRect clamps against. It must be set before layout, or the
        /// bounds checks compare against whatever value was serialized.
        /// </summary>
        public void SetResolutionForBorder(float x, float y)
        {
            canvasResolution = new Vector2(x, y);
        }
        public void ValidateRectTrans(RectTransform viewParentTrans)
        {
        }
        //
        void OnValidate()
        {
            // Unity calls this when inspector values change, so the column count is passed through
            // its range rule again.
            SetCountOfItemColumn(cntOfItemCol);
        }

        void TestUIShowKeyword()
        {
            SetView(this.rootTrans.anchoredPosition, testItemInfos, testCardDatas);
        }
        void TestUIShowKeywordNegative()
        {
            SetViewNegative(this.rootTrans.anchoredPosition, testItemInfos, testCardDatas);
        }
        void TestDestoryAllItems()
        {
            // Iterates backwards so each removal does not shift the indices not yet visited.
            // DestroyImmediate allows this to run outside play mode.
            for (int i = this.keywordItemPool.objPool.Count - 1; i >= 0; i--)
            {
                var obj = this.keywordItemPool.objPool[i];
                this.keywordItemPool.objPool.Remove(obj);
                DestroyImmediate(obj.gameObject);
            }
            for (int i = this.cardItemPool.objPool.Count - 1; i >= 0; i--)
            {
                var obj = this.cardItemPool.objPool[i];
                this.cardItemPool.objPool.Remove(obj);
                DestroyImmediate(obj.gameObject);
            }
        }
        //
        public void SetCountOfItemColumn(int value)
        {
            // Negative values become 1, while zero is stored as given.
            this.cntOfItemCol = value;
            if (this.cntOfItemCol < 0) this.cntOfItemCol = 1;
        }
        //
        public Vector2 SetView(Vector2 srcPos, List<UIKeywordItemInfo> keywordInfos, List<UIKeywordCardDataInfo> cardDatas)
        {
            // Recycles all three pools before placing anything, so no items from an earlier call
            // remain. The keyword block sits at the panel's origin, and totalSize starts as its
            // size.
            Vector2 totalSize = Vector2.zero;
            // set keywords
            this.RecycleAllKeywordItems();
            Vector2 keywordSize = this.SetKeywordsAndGetSize(this.keywordItemPool, keywordInfos);
            totalSize.x += keywordSize.x;
            totalSize.y = keywordSize.y;
            this.keywordPanel.anchoredPosition = Vector2.zero;
            // set card
            this.RecycleAllCardItems();
            this.RecycleAllCardKeywordItems();
            if (cardDatas != null)
            {
                // The view has only one card panel and one card-keyword panel, so the loop lays
                // out the first entry and then breaks.
                foreach (UIKeywordCardDataInfo cardData in cardDatas)
                {
                    //
                    Vector2 cardSize = this.SetCardAndGetSize(cardData.card);
                    Vector2 thisCardTotalSize = Vector2.zero;
                    thisCardTotalSize.x += cardSize.x;
                    thisCardTotalSize.y += cardSize.y;
                    //
                    Vector2 cardKeywordStartPos = new Vector2(totalSize.x + cardSpaceX, cardSpaceY);
                    // The card starts one cardSpaceX to the right of the keyword block. Its
                    // keyword list then starts directly below the card, at the same x.
                    this.cardItemPanel.anchoredPosition = cardKeywordStartPos;
                    cardKeywordStartPos.y -= cardSize.y;
                    //
                    if (cardData.keywordInfos != null)
                    {
                        Vector2 cardKeywordSize = this.SetKeywordsAndGetSize(this.cardKeywordItemPool, cardData.keywordInfos);
                        thisCardTotalSize.x = Mathf.Max(thisCardTotalSize.x, cardKeywordSize.x);
                        thisCardTotalSize.y += cardKeywordSize.y;
                        //
                        this.cardKeywordItemPanel.anchoredPosition = cardKeywordStartPos;
                        cardKeywordStartPos.y -= cardKeywordSize.y;
                        // ajust card view
                        if (cardKeywordSize.x > cardSize.x)
                        {
                            // Centres the card above a wider keyword block. For example, a
                            // 200-wide card over a 300-wide block moves right by 50.
                            float dif = cardKeywordSize.x - cardSize.x;
                            Vector2 pos = this.cardItemPanel.anchoredPosition;
                            pos.x += dif * 0.5f;
                            this.cardItemPanel.anchoredPosition = pos;
                        }
                    }
                    // The card column adds its wider part plus one spacing to the width. The panel
                    // height is the taller of the keyword block and the card column.
                    totalSize.x += thisCardTotalSize.x + cardSpaceX;
                    totalSize.y = Mathf.Max(totalSize.y, (thisCardTotalSize.y + cardSpaceY));
                    break;
                }
            }
            //
            Vector2 defBorder = new Vector2(srcPos.x, srcPos.y);
            // The far corner is the bottom-right of the panel plus the margins. Y decreases
            // downward, which is why the height is subtracted.
            defBorder.x += totalSize.x + leftBorderX;
            defBorder.y -= totalSize.y + leftBorderY;
            Vector2 diffPos = this.SetRect(srcPos, totalSize, defBorder);
            // 補齊
            if (totalSize.y > keywordSize.y && diffPos.y > 0f)
            {
                // SetRect pushed the root up by diffPos.y. Moving the keyword panel down by the
                // same amount leaves the keywords where they would have been, while the taller
                // card column takes the push. The move is capped by the height difference so the
                // keywords stay inside the panel. For example, total height 500, keyword height
                // 200 and a push of 140 move the keywords to y = -140.
                float moveD = Mathf.Min(totalSize.y - keywordSize.y, diffPos.y);
                keywordPanel.anchoredPosition = new Vector2(keywordPanel.anchoredPosition.x, -moveD);
            }
            //
            return diffPos;
        }
        /// <summary>
        /// Mirror of SetView: the card column is placed at x = 0 and the keyword block is placed
        /// after it.
        /// </summary>
        public Vector2 SetViewNegative(Vector2 srcPos, List<UIKeywordItemInfo> keywordInfos, List<UIKeywordCardDataInfo> cardDatas)
        {
            Vector2 totalSize = Vector2.zero;
            // set keywords
            this.RecycleAllKeywordItems();
            Vector2 keywordSize = this.SetKeywordsAndGetSize(this.keywordItemPool, keywordInfos);
            totalSize.x += keywordSize.x;
            totalSize.y = keywordSize.y;
            this.keywordPanel.anchoredPosition = Vector2.zero;
            // set card
            this.RecycleAllCardItems();
            this.RecycleAllCardKeywordItems();
            if (cardDatas != null && cardDatas.Count > 0)
            {
                foreach (UIKeywordCardDataInfo cardData in cardDatas)
                {
                    //
                    Vector2 cardSize = this.SetCardAndGetSize(cardData.card);
                    Vector2 thisCardTotalSize = Vector2.zero;
                    thisCardTotalSize.x += cardSize.x;
                    thisCardTotalSize.y += cardSize.y;
                    //
                    Vector2 cardKeywordStartPos = new Vector2(0, cardSpaceY);
                    // The card column sits at the left edge. The keyword panel is moved right once
                    // this column's width is known.
                    this.cardItemPanel.anchoredPosition = cardKeywordStartPos;
                    cardKeywordStartPos.y -= cardSize.y;
                    //
                    if (cardData.keywordInfos != null)
                    {
                        Vector2 cardKeywordSize = this.SetKeywordsAndGetSize(this.cardKeywordItemPool, cardData.keywordInfos);
                        thisCardTotalSize.x = Mathf.Max(thisCardTotalSize.x, cardKeywordSize.x);
                        thisCardTotalSize.y += cardKeywordSize.y;
                        //
                        this.cardKeywordItemPanel.anchoredPosition = cardKeywordStartPos;
                        cardKeywordStartPos.y -= cardKeywordSize.y;
                        // ajust card view
                        if (cardKeywordSize.x > cardSize.x)
                        {
                            float dif = cardKeywordSize.x - cardSize.x;
                            Vector2 pos = this.cardItemPanel.anchoredPosition;
                            pos.x += dif * 0.5f;
                            this.cardItemPanel.anchoredPosition = pos;
                        }
                    }
                    // Keywords start after the card column and one spacing, overriding the zero
                    // position set above.
                    this.keywordPanel.anchoredPosition = new Vector2(thisCardTotalSize.x + cardSpaceX, 0);
                    totalSize.x += thisCardTotalSize.x + cardSpaceX;
                    totalSize.y = Mathf.Max(totalSize.y, (thisCardTotalSize.y + cardSpaceY));
                    break;
                }
            }
            // Shifts the start left by the full width, so the panel's right edge stays at the
            // source point.
            srcPos.x -= totalSize.x;
            //
            Vector2 defBorder = new Vector2(srcPos.x, srcPos.y);
            defBorder.x += totalSize.x + leftBorderX;
            defBorder.y -= totalSize.y + leftBorderY;
            Vector2 diffPos = this.SetRect(srcPos, totalSize, defBorder);
            // 補齊
            if (totalSize.y > keywordSize.y && diffPos.y > 0f)
            {
                float moveD = Mathf.Min(totalSize.y - keywordSize.y, diffPos.y);
                keywordPanel.anchoredPosition = new Vector2(keywordPanel.anchoredPosition.x, -moveD);
            }
            //
            return diffPos;
        }
        /// <summary>
        /// Places items top to bottom in columns of cntOfItemCol, wrapping to a new column to the
        /// right. Returns the summed column widths and the tallest column's height, or zero for a
        /// null or empty list. For example, with 3 per column and five 100×40 items, items 0–2 sit
        /// at x 0 and y 0, -42 and -84; items 3–4 sit at x 100; the result is 200×126.
        /// </summary>
        Vector2 SetKeywordsAndGetSize(ObjectPool pool, List<UIKeywordItemInfo> infos)
        {
            if (infos == null || infos.Count <= 0) return Vector2.zero;
            int column = 0;
            float rectMaxX = 0f;
            float rectTotalY = 0f;
            Vector2 itemPos = Vector2.zero;
            Vector2 keywordPanelSize = Vector2.zero;
            for (int i = 0; i < infos.Count; i++)
            {
                UIKeywordItemInfo info = infos[i];
                //
                var obj = pool.GetPoolObject<UIKeywordItem>();
                // The text, active state and icon are set before GetPreferred is read, so the
                // measured size matches the content.
                obj.SetAnchoredPosition(itemPos);
                obj.SetTexts(info.title, info.desc, info.titleColor);
                obj.SetActiveView(info.isActive);
                obj.SetIcon(info.flagSprite, info.flagCnt, info.IsShowAmount());
                obj.gameObject.SetActive(true);
                Vector2 size = obj.GetPreferred();
                obj.SetSize(size.x, size.y);
                //
                rectMaxX = Mathf.Max(rectMaxX, size.x);
                rectTotalY += size.y + itemSpaceY;
                //
                itemPos.y -= (size.y + itemSpaceY);
                column++;
                // When a column fills, its width is added to the running x, the tallest height is
                // kept, and the next item starts at the top of the new column.
                if (column >= this.cntOfItemCol)
                {
                    column = 0;
                    keywordPanelSize.x += rectMaxX;
                    rectMaxX = 0f;
                    keywordPanelSize.y = Mathf.Max(keywordPanelSize.y, rectTotalY);
                    rectTotalY = 0f;
                    itemPos.x = keywordPanelSize.x;
                    itemPos.y = 0f;
                }
            }
            // Adds the last, partly filled column. When the count divides exactly, rectMaxX and
            // rectTotalY are already zero here.
            keywordPanelSize.x += rectMaxX;
            keywordPanelSize.y = Mathf.Max(keywordPanelSize.y, rectTotalY);
            return keywordPanelSize;
        }
        /// <summary>
        /// Shows one pooled card item and returns its rect size, or zero when there is no card. The
        /// card item must be on a RectTransform.
        /// </summary>
        Vector2 SetCardAndGetSize(Card card)
        {
            if (card == null) return Vector2.zero;
            Vector2 maxSize = Vector2.zero;
            // card
            Vector2 cardItemPos = Vector2.zero;
            var cardItem = this.cardItemPool.GetPoolObject<UICardItem>();
            RectTransform cardTrans = cardItem.transform as RectTransform;
            // A top-left anchor and pivot make an anchored position of zero pin the card's
            // top-left corner to the panel's top-left.
            cardTrans.anchorMax = new Vector2(0f, 1f);
            cardTrans.anchorMin = new Vector2(0f, 1f);
            cardTrans.pivot = new Vector2(0f, 1f);
            cardItem.SetRootAnchoredPos(cardItemPos);
            cardItem.SetView(card.data);
            cardItem.ShowCard();
            cardItem.EnableKeywordBg();
            cardItem.UpdateCardVisual(card, false, false);
            //
            maxSize.x += cardTrans.rect.width;
            maxSize.y = cardTrans.rect.height;
            return maxSize;
        }
        /// <summary>
        /// Sizes and places the root, returning the offset applied. Positive y means the panel was
        /// pushed up, and negative x means it was pushed left or clamped from a negative start.
        /// </summary>
        Vector2 SetRect(Vector2 dstPos, Vector2 dstSize, Vector2 border)
        {
            Vector2 diffPos = Vector2.zero;
            // A start above the top edge (y > 0) is clamped to 0, and the returned y is the
            // negative of the overshoot.
            if (dstPos.y > 0)
            {
                diffPos.y = -dstPos.y;
                dstPos.y = 0;
            }
            else
            {
                // For example, with a canvas height of 1080, a start y of -900, a height of 300
                // and a margin of 20, border.y is -1220. The panel therefore moves up by 140, and
                // diffPos.y is 140.
                if (Mathf.Abs(border.y) > this.canvasResolution.y)
                {
                    float diffY = Mathf.Abs(border.y) - this.canvasResolution.y;
                    diffPos.y = diffY;
                    dstPos.y += diffY;
                }
            }

            // A start left of the edge is clamped to 0, and the negative x is returned as the
            // offset.
            if (dstPos.x < 0)
            {
                diffPos.x = dstPos.x;
                dstPos.x = 0;
            }
            else
            {
                // If the right edge plus margin passes the canvas width, the panel moves left by
                // the overflow and the offset is negative.
                if (border.x > this.canvasResolution.x)
                {
                    float diffX = border.x - this.canvasResolution.x;
                    diffPos.x = -diffX;
                    dstPos.x -= diffX;
                }
            }
            //
            rootTrans.sizeDelta = dstSize;
            rootTrans.anchoredPosition = dstPos;
            return diffPos;
        }
        void RecycleAllKeywordItems()
        {
            this.keywordItemPool.RecycleAllPoolObjects();
        }
        void RecycleAllCardItems()
        {
            this.cardItemPool.RecycleAllPoolObjects();
        }
        void RecycleAllCardKeywordItems()
        {
            this.cardKeywordItemPool.RecycleAllPoolObjects();
        }
        //
        public void Show(float duration = 0f)
        {
            // Stops any running fade first, so an earlier Hide tween cannot keep changing alpha
            // after this call.
            this.rootCanvasGroup.DOKill();
            if (duration <= 0f)
            {
                this.rootCanvasGroup.alpha = 1f;
            }
            else
            {
                // A timed show always fades from fully transparent, even if the panel was partly
                // visible.
                this.rootCanvasGroup.alpha = 0f;
                this.rootCanvasGroup.DOFade(1f, duration);
            }
        }
        public void Hide(float duration = 0f)
        {
            this.rootCanvasGroup.DOKill();
            if (duration <= 0f)
            {
                this.rootCanvasGroup.alpha = 0f;
            }
            else
            {
                // An already invisible panel starts no fade.
                if (this.rootCanvasGroup.alpha <= 0f) return;
                this.rootCanvasGroup.DOFade(0f, duration);
            }
        }
    }
}
