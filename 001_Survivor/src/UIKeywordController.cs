/*
 * Builds, places and hides keyword tooltips for cards, characters, tiles, flags and plain
 * title/description text. UIKeywordCardDataInfo collects the related cards shown beside a tooltip,
 * with no two entries sharing a CardData reference. UIKeywordController keeps a pool of views
 * created in Init. Each Show method takes a free view, builds the keyword item list and card list,
 * and turns world positions into local points under viewParentTrans through the UI camera. It then
 * lets the view lay itself out, switching to the negative-side layout when the result asks for it.
 * Init must run before any Show call, because camCtrl and the pool are set there, and flag-related
 * calls also read the gpCtrl given to InitOnGamePlay.
 */
using DrabeVan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// One card panel inside a tooltip: a card together with the keyword items describing it.
    /// </summary>
    public class UIKeywordCardDataInfo
    {
        public Card card;
        public List<UIKeywordItemInfo> keywordInfos;

        /// <summary>
        /// Wraps the bare data in a new Card, so the keyword items are built from the data alone,
        /// without a live card instance.
        /// </summary>
        public UIKeywordCardDataInfo(CardData cardData)
        {
            card = new Card(cardData);
            this.keywordInfos = UIKeywordItemInfo.CreateInfos(cardData);
        }

        /// <summary>
        /// Keeps the caller's card instance and passes it on, so the keyword items can read its
        /// runtime state as well as its data.
        /// </summary>
        public UIKeywordCardDataInfo(Card card)
        {
            this.card = card;
            this.keywordInfos = UIKeywordItemInfo.CreateInfos(card.data, card);
        }

        /// <summary>
        /// Collects cards referenced by this card's own flags, then by functions of flags it adds
        /// to destination characters, then by flags it adds to the source character, in that order.
        /// The method returns null when the card, its data or its cardFlags is null. Otherwise it
        /// returns a list that may be empty. When a reference repeats, AddCardData keeps only the
        /// first occurrence.
        /// </summary>
        public static List<UIKeywordCardDataInfo> CreateCardDatas(Card card)
        {
            if (card == null)
            {
                return null;
            }

            if (card.data == null)
            {
                return null;
            }

            if (card.data.cardFlags == null)
            {
                return null;
            }

            var cardDataInfos = new List<UIKeywordCardDataInfo>();
            foreach (var cardFlag in card.data.cardFlags)
            {
                if (cardFlag == null)
                {
                    continue;
                }
                // Only flags that declare they need a card reference contribute one.
                if (!cardFlag.IsRequireCardDataRef())
                {
                    continue;
                }
                if (cardFlag.cardDataRef == null)
                {
                    continue;
                }
                // A flag can carry a reference and still opt out of showing it in the tooltip.
                if (cardFlag.isHideCardDataRefOnUIKeyword)
                {
                    continue;
                }
                AddCardData(ref cardDataInfos, cardFlag.cardDataRef);
            }

            foreach (var addCharaFlag in card.data.addCharaFlagsToDstCharas)
            {
                if (addCharaFlag == null)
                {
                    continue;
                }
                if (addCharaFlag.flagData == null)
                {
                    continue;
                }
                // The hide setting applies to the whole flag, so none of its functions' cards are
                // added.
                if (addCharaFlag.flagData.isHideCardDataOnUIKeyword)
                {
                    continue;
                }
                foreach (var function in addCharaFlag.flagData.functions)
                {
                    if (function.cardDataRef == null)
                    {
                        continue;
                    }
                    AddCardData(ref cardDataInfos, function.cardDataRef);
                }
            }

            foreach (var addCharaFlag in card.data.addCharaFlagsToSrcChara)
            {
                if (addCharaFlag == null)
                {
                    continue;
                }
                if (addCharaFlag.flagData == null)
                {
                    continue;
                }
                // Same rule as for destination flags: a hidden flag adds none of its functions'
                // cards.
                if (addCharaFlag.flagData.isHideCardDataOnUIKeyword)
                {
                    continue;
                }
                foreach (var function in addCharaFlag.flagData.functions)
                {
                    if (function.cardDataRef == null)
                    {
                        continue;
                    }
                    AddCardData(ref cardDataInfos, function.cardDataRef);
                }
            }

            return cardDataInfos;
        }

        /// <summary>
        /// Returns null when the info or its data is missing, or when the flag hides card data.
        /// Otherwise it returns a list, possibly empty, built from the cardDataRef of each
        /// function. ShowCharacterFlags relies on that difference between null and an empty list.
        /// </summary>
        public static List<UIKeywordCardDataInfo> CreateCardDatasByCharacterFlagInfo(
            CharacterFlagInfo charFlagInfo)
        {
            if (charFlagInfo == null)
            {
                return null;
            }

            if (charFlagInfo.data == null)
            {
                return null;
            }

            if (charFlagInfo.data.isHideCardDataOnUIKeyword)
            {
                return null;
            }

            var cardDataInfos = new List<UIKeywordCardDataInfo>();
            foreach (var function in charFlagInfo.data.functions)
            {
                if (function.cardDataRef == null)
                {
                    continue;
                }
                AddCardData(ref cardDataInfos, function.cardDataRef);
            }

            return cardDataInfos;
        }

        /// <summary>
        /// Appends to the caller's list instead of building a new one, so several flags can feed a
        /// single list. The list is created only once a flag opts in with
        /// isShowCardDataForAIAttack. If no flag opts in, the result stays null.
        /// </summary>
        public static void AddCardDataInfoForAIAttack(
            ref List<UIKeywordCardDataInfo> result,
            CharacterFlagInfo charFlagInfo)
        {
            if (charFlagInfo == null)
            {
                return;
            }

            if (charFlagInfo.data == null)
            {
                return;
            }

            if (charFlagInfo.data.isShowCardDataForAIAttack == false)
            {
                return;
            }

            // Lazy creation: when the first qualifying flag arrives with a null list, this
            // allocates it, and later calls append to the same list through ref.
            if (result == null)
            {
                result = new List<UIKeywordCardDataInfo>();
            }

            foreach (var function in charFlagInfo.data.functions)
            {
                if (function.cardDataRef == null)
                {
                    continue;
                }
                AddCardData(ref result, function.cardDataRef);
            }
        }

        /// <summary>
        /// Skips null data, and skips data already present, compared by reference on card.data. For
        /// example, if two functions point at the same CardData, only one panel is added. The
        /// search is linear over the list, and the list must already exist.
        /// </summary>
        private static void AddCardData(ref List<UIKeywordCardDataInfo> result, CardData newCardData)
        {
            if (newCardData == null)
            {
                return;
            }

            if (result.Find((o) => { return o.card.data == newCardData; }) != null)
            {
                return;
            }

            result.Add(new UIKeywordCardDataInfo(newCardData));
        }

        /// <summary>
        /// Builds a one-entry list holding the given card instance itself, not the cards it
        /// references.
        /// </summary>
        public static List<UIKeywordCardDataInfo> CreateTheCard(Card card)
        {
            if (card == null)
            {
                return null;
            }

            if (card.data == null)
            {
                return null;
            }

            var result = new List<UIKeywordCardDataInfo>();
            var theCardDataInfo = new UIKeywordCardDataInfo(card);
            result.Add(theCardDataInfo);
            return result;
        }
    }

    public class UIKeywordController : MonoBehaviour
    {
        [SerializeField]
        private EnemyDatabase enemyDB;

        /// <summary>
        /// Pool size. Once all three views are in use, GetView returns null and every Show call
        /// quietly does nothing until Hide frees them.
        /// </summary>
        private readonly int countOfViews = 3;

        [SerializeField]
        private GameObject viewPrefab;
        [SerializeField]
        private RectTransform viewParentTrans;
        /// <summary>
        /// A view sits in one of these two lists at a time. GetView and FreeView move it between
        /// them, and their Contains checks stop it from being added twice.
        /// </summary>
        private List<UIKeywordView> freeViews = new List<UIKeywordView>();
        private List<UIKeywordView> usingViews = new List<UIKeywordView>();
        [SerializeField]
        private List<UIKeywordCardFlagIcon> cardFlagIcons;

        private CameraController camCtrl;
        private GamePlayController gpCtrl;

        /// <summary>
        /// While true, Hide and most Show methods return at once, which keeps the current tooltips
        /// on screen. ShowLevelCardPositive and ShowLevelCardNegative do not check it.
        /// </summary>
        public bool isInLocking;
        /// <summary>
        /// Default column count for item layout. Tile and character tooltips use 8 columns, and
        /// items on tiles use 4.
        /// </summary>
        private readonly int defCntOfCol = 5;

        private void OnValidate()
        {
        }

        public void Init(UIRootController uiRootCtrl)
        {
            camCtrl = MainController.instance.camCtrl;
            float screenScale =
                MainController.instance.resolutionHelper.GetCurrentResolutionRate();
            float baseResX = uiRootCtrl.rootScaler.referenceResolution.x;
            // Width available at the current resolution: the reference width divided by the
            // resolution rate. For example, a reference of 1920 with a rate of 1.5 gives 1280.
            float forBorderResX = uiRootCtrl.rootScaler.referenceResolution.x /
                screenScale;
            Debug.LogFormat("[UIKeywordController] Init Border [{0},{1}]:{2}",
                baseResX, forBorderResX, screenScale);
            // All pooled views are created up front and hidden with zero duration, so none of them
            // shows before first use.
            for (int i = 0; i < countOfViews; i++)
            {
                var view = CreateView();
                freeViews.Add(view);
                view.Hide(0f);
                view.SetResolutionForBorder(baseResX, forBorderResX);
            }
        }

        public void InitOnGamePlay(GamePlayController gpCtrl)
        {
            this.gpCtrl = gpCtrl;
        }

        public void FreeOnGamePlay()
        {
            gpCtrl = null;
        }

        private UIKeywordView CreateView()
        {
            var go = Instantiate(viewPrefab, viewParentTrans);
            var view = go.GetComponent<UIKeywordView>();
            view.ValidateRectTrans(viewParentTrans);
            return view;
        }

        /// <summary>
        /// Takes the first free view and moves it into usingViews. It logs and returns null when
        /// the pool is exhausted.
        /// </summary>
        private UIKeywordView GetView()
        {
            if (freeViews.Count > 0)
            {
                var view = freeViews[0];
                freeViews.Remove(view);
                if (!usingViews.Contains(view))
                {
                    usingViews.Add(view);
                }
                return view;
            }

            Debug.Log("[UIKeywordCtrl] GetView fail, no free view");
            return null;
        }

        /// <summary>
        /// Only moves the view back to the free list. Hiding it is left to the caller.
        /// </summary>
        private void FreeView(UIKeywordView view)
        {
            if (usingViews.Contains(view))
            {
                usingViews.Remove(view);
            }
            if (!freeViews.Contains(view))
            {
                freeViews.Add(view);
            }
        }

        /// <summary>
        /// Shows a card's keyword items and related cards at the item's own keyword anchors, which
        /// lets Play pick the positive or negative side.
        /// </summary>
        public void ShowCard(
            IUIEquippable cardItem,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            if (isInLocking)
            {
                return;
            }
            var card = cardItem.GetCard();
            if (card == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var keywordPos = cardItem.GetKeywordPos();
            var negaPos = cardItem.GetKeywordNegaPos();

            // The controller is passed along to the info builder, together with the card data and
            // the card instance.
            var information = UIKeywordItemInfo.CreateInfos(card.data, card, this);
            var cardDatas = UIKeywordCardDataInfo.CreateCardDatas(card);
            Play(view, information, cardDatas, keywordPos, negaPos, defCntOfCol, offsetX, offsetY);
        }

        /// <summary>
        /// Shows only the card itself as a panel. No keyword item list is passed, and no related
        /// cards.
        /// </summary>
        public void ShowTheCard(
            Card card,
            Vector3 pos,
            Vector3 negaPos)
        {
            if (isInLocking)
            {
                return;
            }
            if (card == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var cardDatas = UIKeywordCardDataInfo.CreateTheCard(card);
            Play(view, null, cardDatas, pos, negaPos, defCntOfCol);
        }

        /// <summary>
        /// Lays out at pos first. If SetView returns a positive y, for example 12, it lays out
        /// again at secPos, and that second layout replaces the first. Unlike Play, there is no
        /// negative-side fallback and no offset.
        /// </summary>
        public void ShowLevelCardPositive(
            IUIEquippable cardItem,
            Vector3 pos,
            Vector3 secPos)
        {
            var card = cardItem.GetCard();
            if (card == null)
            {
                return;
            }
            var view = GetView();
            if (view == null)
            {
                return;
            }
            var information = UIKeywordItemInfo.CreateInfos(card.data, card, this);
            var cardDatas = UIKeywordCardDataInfo.CreateCardDatas(card);

            // The column count must be set before SetView, because the layout reads it.
            view.SetCountOfItemColumn(defCntOfCol);
            Vector2 pointPos;
            Vector3 screenPoint = camCtrl.GetScreenPointOnUICam(pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
            if (view.SetView(pointPos, information, cardDatas).y > 0f)
            {
                screenPoint = camCtrl.GetScreenPointOnUICam(secPos);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
                view.SetView(pointPos, information, cardDatas);
            }
            view.Show(0.5f);
        }

        /// <summary>
        /// Mirror of ShowLevelCardPositive that uses the negative-side layout at both anchors.
        /// </summary>
        public void ShowLevelCardNegative(
            IUIEquippable cardItem,
            Vector3 negaPos,
            Vector3 secPos)
        {
            var card = cardItem.GetCard();
            if (card == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }
            var information = UIKeywordItemInfo.CreateInfos(card.data, card, this);
            var cardDatas = UIKeywordCardDataInfo.CreateCardDatas(card);

            view.SetCountOfItemColumn(defCntOfCol);
            Vector2 pointPos;
            Vector3 screenPoint = camCtrl.GetScreenPointOnUICam(negaPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
            // The retry condition is the same as in the positive version: a positive returned y
            // moves the layout to secPos.
            if (view.SetViewNegative(pointPos, information, cardDatas).y > 0f)
            {
                screenPoint = camCtrl.GetScreenPointOnUICam(secPos);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
                view.SetViewNegative(pointPos, information, cardDatas);
            }
            view.Show(0.5f);
        }

        /// <summary>
        /// Item order follows the calls below: name, AI behaviour, active flags, then tile status.
        /// Card panels appear only when isShowCardData is set and some flag opts in for AI attack
        /// display.
        /// </summary>
        public void ShowCharacterOnEnterTile(
            CharacterBase characterBase,
            Vector3 pos,
            bool isShowCardData)
        {
            if (isInLocking)
            {
                return;
            }
            if (characterBase == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfosByCharacterName(
                ref information, characterBase, enemyDB);
            UIKeywordItemInfo.AddInfosByAIBehaviour(
                ref information, characterBase.aiBehaviour);
            UIKeywordItemInfo.AddInfosByUsingCharacterFlags(
                ref information, characterBase.usingCharaFlags, gpCtrl);
            UIKeywordItemInfo.AddInfosByTileStatus(
                ref information, characterBase.locationTile);

            // Stays null when no flag qualifies, in which case the view receives a null card list.
            List<UIKeywordCardDataInfo> cardDataInfos = null;
            if (isShowCardData)
            {
                foreach (var charFlagInfo in characterBase.usingCharaFlags)
                {
                    UIKeywordCardDataInfo.AddCardDataInfoForAIAttack(
                        ref cardDataInfos, charFlagInfo);
                }
            }

            PlayPositive(view, information, cardDataInfos, pos, 8);
        }

        /// <summary>
        /// Shows the status of a single tile, passing true to the tile-status builder, with no card
        /// panels and 8 columns.
        /// </summary>
        public void ShowTileStatus(
            TileUnit tile,
            Vector3 pos)
        {
            if (isInLocking)
            {
                return;
            }
            if (tile == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfosByTileStatus(ref information, tile, true);
            PlayPositive(view, information, null, pos, 8);
        }

        /// <summary>
        /// Uses the same info sources as ShowCard, but one position serves both sides and the
        /// layout uses 4 columns.
        /// </summary>
        public void ShowItemOfTile(
            Card card,
            Vector3 pos)
        {
            if (isInLocking)
            {
                return;
            }
            if (card == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var information = UIKeywordItemInfo.CreateInfos(card.data, card, this);
            var cardDatas = UIKeywordCardDataInfo.CreateCardDatas(card);
            Play(view, information, cardDatas, pos, pos, 4);
        }

        /// <summary>
        /// A single flag's items and its cards, always on the positive side.
        /// </summary>
        public void ShowCharacterFlag(
            CharacterFlagInfo charFlagInfo,
            Vector3 pos)
        {
            if (isInLocking)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfosByCharacterFlagInfo(
                ref information, charFlagInfo, gpCtrl);

            var dataInfos = UIKeywordCardDataInfo.CreateCardDatasByCharacterFlagInfo(
                charFlagInfo);
            PlayPositive(view, information, dataInfos, pos, defCntOfCol);
        }

        public void ShowCharacterFlags(
            Vector3 pos,
            List<CharacterFlagInfo> charFlagInfos)
        {
            if (isInLocking)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var information = new List<UIKeywordItemInfo>();
            List<UIKeywordCardDataInfo> dataInfos = null;

            // Keyword items come from every flag, but card panels come from only one flag. A flag
            // that yields null (hidden, or missing data) leaves dataInfos null, so the next flag
            // is tried. The first non-null list, even an empty one, ends the search.
            foreach (var charFlagInfo in charFlagInfos)
            {
                UIKeywordItemInfo.AddInfosByCharacterFlagInfo(
                    ref information, charFlagInfo, gpCtrl);
                if (dataInfos == null)
                {
                    dataInfos = UIKeywordCardDataInfo.CreateCardDatasByCharacterFlagInfo(
                        charFlagInfo);
                }
            }
            PlayPositive(view, information, dataInfos, pos, defCntOfCol);
        }

        /// <summary>
        /// Shows a card's increase data with a fixed offset of 100,50. On the negative side this
        /// becomes -100,50.
        /// </summary>
        public void ShowIncreaseInfo(
            Card card,
            Vector3 pos)
        {
            if (isInLocking)
            {
                return;
            }
            if (card == null)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }

            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfoByIncreaseData(
                ref information, card.GetIncreaseData());
            Play(view, information, null, pos, pos, defCntOfCol, 100f, 50f);
        }

        /// <summary>
        /// Single title/description entry, placed on the positive side only.
        /// </summary>
        public void Show(
            Vector3 pos,
            string title,
            string desc,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            if (isInLocking)
            {
                return;
            }
            var view = GetView();
            if (view == null)
            {
                return;
            }
            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfo(
                ref information, new UIKeywordItemInfo(title, desc));
            PlayPositive(view, information, null, pos, defCntOfCol, offsetX, offsetY);
        }

        /// <summary>
        /// Single title/description entry, placed on the negative side only, with offsetX mirrored.
        /// </summary>
        public void ShowNegative(
            Vector3 negaPos,
            string title,
            string desc,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            if (isInLocking)
            {
                return;
            }
            var view = GetView();
            if (view == null)
            {
                return;
            }
            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfo(
                ref information, new UIKeywordItemInfo(title, desc));
            PlayNegative(view, information, null, negaPos, defCntOfCol, offsetX, offsetY);
        }

        /// <summary>
        /// Same single entry as Show, but with both anchors given, so Play can switch sides.
        /// </summary>
        public void Show(
            Vector2 pos,
            Vector2 negaPos,
            string title,
            string desc,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            if (isInLocking)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }
            var information = new List<UIKeywordItemInfo>();
            UIKeywordItemInfo.AddInfo(
                ref information, new UIKeywordItemInfo(title, desc));
            Play(view, information, null, pos, negaPos, defCntOfCol, offsetX, offsetY);
        }

        /// <summary>
        /// Passes the caller's item list straight to the view.
        /// </summary>
        public void ShowGPE(
            Vector2 pos,
            Vector2 negaPos,
            List<UIKeywordItemInfo> infos,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            if (isInLocking)
            {
                return;
            }

            var view = GetView();
            if (view == null)
            {
                return;
            }
            Play(view, infos, null, pos, negaPos, defCntOfCol, offsetX, offsetY);
        }

        /// <summary>
        /// Converts one world position to a local point under viewParentTrans. The offsets are
        /// added after the conversion, so they are in local UI units.
        /// </summary>
        private void PlayPositive(
            UIKeywordView view,
            List<UIKeywordItemInfo> infos,
            List<UIKeywordCardDataInfo> cardDatas,
            Vector2 pos,
            int cntOfCol,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            Vector2 pointPos;
            Vector3 screenPoint = camCtrl.GetScreenPointOnUICam(pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
            pointPos += new Vector2(offsetX, offsetY);

            view.SetCountOfItemColumn(cntOfCol);
            view.SetView(pointPos, infos, cardDatas);
            view.Show(0.5f);
        }

        private void PlayNegative(
            UIKeywordView view,
            List<UIKeywordItemInfo> infos,
            List<UIKeywordCardDataInfo> cardDatas,
            Vector2 negaPos,
            int cntOfCol,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            Vector2 pointPos;
            Vector3 screenPoint = camCtrl.GetScreenPointOnUICam(negaPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
            // The x offset is negated so that a positive offsetX pushes away from the anchor on
            // the mirrored side. For example, an offsetX of 100 gives a shift of -100.
            pointPos += new Vector2(-offsetX, offsetY);

            view.SetCountOfItemColumn(cntOfCol);
            view.SetViewNegative(pointPos, infos, cardDatas);
            view.Show(0.5f);
        }

        /// <summary>
        /// Both local points are computed first. The view is laid out on the positive side. If
        /// SetView returns a negative x, the layout is redone on the negative side at negaPointPos.
        /// </summary>
        private void Play(
            UIKeywordView view,
            List<UIKeywordItemInfo> infos,
            List<UIKeywordCardDataInfo> cardDatas,
            Vector2 pos,
            Vector2 negaPos,
            int cntOfCol,
            float offsetX = 0f,
            float offsetY = 0f)
        {
            Vector2 pointPos, negaPointPos;
            Vector3 screenPoint = camCtrl.GetScreenPointOnUICam(pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewParentTrans, screenPoint, camCtrl.uiCam, out pointPos);
            pointPos += new Vector2(offsetX, offsetY);

            screenPoint = camCtrl.GetScreenPointOnUICam(negaPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                viewParentTrans, screenPoint, camCtrl.uiCam, out negaPointPos);
            negaPointPos += new Vector2(-offsetX, offsetY);

            view.SetCountOfItemColumn(cntOfCol);
            if (view.SetView(pointPos, infos, cardDatas).x < 0f)
            {
                view.SetViewNegative(negaPointPos, infos, cardDatas);
            }
            view.Show(0.5f);
        }

        /// <summary>
        /// Walks backward because FreeView removes each view from usingViews inside the loop. A
        /// forward walk would skip every other view.
        /// </summary>
        public void Hide(float duration = 0.5f)
        {
            if (isInLocking)
            {
                return;
            }
            for (int i = usingViews.Count - 1; i >= 0; i--)
            {
                var view = usingViews[i];
                FreeView(view);
                view.Hide(duration);
            }
        }

        /// <summary>
        /// Returns the sprite of the first entry whose parsed flag matches, or null when no entry
        /// matches.
        /// </summary>
        public Sprite GetCardFlagIcon(CardFlagType flag)
        {
            var iconObj = cardFlagIcons.Find((o) => { return o.cardFlag == flag; });
            if (iconObj == null)
            {
                return null;
            }
            return iconObj.sprite;
        }
    }

    /// <summary>
    /// Maps one card flag, stored as a string and parsed on each read, to its icon sprite.
    /// </summary>
    [System.Serializable]
    public class UIKeywordCardFlagIcon
    {
        [SerializeField]
        private string _cardFlag;
        public Sprite sprite;

        public CardFlagType cardFlag
        {
            get
            {
                return _cardFlag.ToEnum<CardFlagType>();
            }
        }

        private IEnumerable<string> GetCardFlagEnum()
        {
            return System.Enum.GetNames(typeof(CardFlagType));
        }

        /// <summary>
        /// Logs an error when the stored string does not parse to a CardFlagType.
        /// </summary>
        public void Validate()
        {
            if (!_cardFlag.TryEnum<CardFlagType>())
            {
                Debug.LogError("[UIKeywordCardFlagIcon] Validate fail: " + _cardFlag);
            }
        }
    }
}
