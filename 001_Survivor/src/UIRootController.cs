using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// Root of the UI: holds every UI controller, sets them going on start, and owns the
    /// global screen fade and the hint line of a dragged card.
    /// </summary>
    public class UIRootController : MonoBehaviour
    {
        #region UI Controllers
        [SerializeField] public UIMainMenuController uiMainMenuCtrl;
        [SerializeField] public UIOptionController uiOptionCtrl;
        [SerializeField] public UIDifficultyController uiDifficultyCtrl;
        [SerializeField] public UIHistoryController uiHistoryCtrl;
        [SerializeField] public UIChallengeController uiChallengeCtrl;
        [SerializeField] public UICreditController uiCreditCtrl;
        [SerializeField] public UIEnemyController uiEnemyCtrl;

        [SerializeField] public UIGamePlayController uiGamePlayCtrl;
        [SerializeField] public UIPlayerInfoController uiPlayerInfoCtrl;
        [SerializeField] public UIKeywordController uiKeywordCtrl;
        [SerializeField] public UIEffectController uiEffectCtrl;
        [SerializeField] public UIEffectLightLineController uiEffectLightLineCtrl;
        [SerializeField] public UIDragCardController uiDragCardCtrl;
        [SerializeField] public UIGlobalDescriptionController uiGlobalDescCtrl;
        [SerializeField] public UINotificationController uiNotificationCtrl;
        [SerializeField] public UISelectorController uiSelectorCtrl;
        [SerializeField] public UITutorialController uiTutorialCtrl;

        [SerializeField] public UIGameProgressController uiGameProgressCtrl;
        [SerializeField] public UISelectGPEController uiSelectGPECtrl;
        [SerializeField] public UISelectGameEventController uiSelectGEventCtrl;
        [SerializeField] public UIStoreController uiStorCtrl;
        [SerializeField] public UIDeckController uiDeckCtrl;
        [SerializeField] public UIDeckEquipController uiDeckEquipCtrl;
        [SerializeField] public UIRewardCardController uiRewardCardCtrl;
        [SerializeField] public UILevelupCardController uiLvupCardCtrl;
        [SerializeField] public UIPlayCardGotoController uiPlayCardGotoCtrl;
        [SerializeField] public UIUnlockController uiUnlockCtrl;
        [SerializeField] public UITotalController uiTotalCtrl;
        #endregion

        #region Root Objects
        [SerializeField] public CanvasScaler rootScaler;

        /// <summary>
        /// Frame-rate counter, toggled by a debug hotkey.
        /// </summary>
        [SerializeField] public GameObject fpsView;

        /// <summary>
        /// Objects only the main menu needs; MainController destroys them once the menu is left.
        /// </summary>
        [SerializeField] public GameObject canvasMainMenuOnlyObj;

        /// <summary>
        /// Full-screen cover used for fades between scenes and stages (alpha 1 = covered).
        /// </summary>
        [SerializeField] private CanvasGroup globalScreen;

        /// <summary>
        /// Dots laid along the curve from a dragged card to the pointer; the arrow sits at its end.
        /// </summary>
        [SerializeField] private RectTransform[] hintLineDots;
        [SerializeField] private RectTransform hintLineArrow;
        [SerializeField] private float hintLineCurveHeight = 2.0f;
        #endregion

        private List<Vector3> hintLinePoints = new List<Vector3>();
        private List<Vector3> hintLineControlPoints = new List<Vector3>();

        #region Init
        /// <summary>
        /// Sets every UI controller going, in the order their own Init expects: the controllers
        /// others read from come first.
        /// </summary>
        public void Init()
        {
            this.uiNotificationCtrl.Init();
            this.uiKeywordCtrl.Init(this);
            this.uiEffectCtrl.Init(this);
            this.uiEffectLightLineCtrl.Init(this);
            this.uiDragCardCtrl.Init();
            this.uiGlobalDescCtrl.Init();
            this.uiSelectorCtrl.Init();
            this.uiTutorialCtrl.Init();

            this.uiPlayerInfoCtrl.Init(this);
            this.uiLvupCardCtrl.Init(this);
            this.uiDeckCtrl.Init(this);
            this.uiDeckEquipCtrl.Init(this);
            this.uiRewardCardCtrl.Init(this);
            this.uiPlayCardGotoCtrl.Init(this);
            this.uiUnlockCtrl.Init(this);
            this.uiStorCtrl.Init(this);
            this.uiSelectGPECtrl.Init(this);
            this.uiSelectGEventCtrl.Init(this);
            this.uiGameProgressCtrl.Init(this);
            this.uiTotalCtrl.Init(this);
            this.uiGamePlayCtrl.Init(this);

            this.uiMainMenuCtrl.Init(this);
            this.uiOptionCtrl.Init(this);
            this.uiDifficultyCtrl.Init();
            this.uiHistoryCtrl.Init(this);
            this.uiChallengeCtrl.Init(this);
            this.uiCreditCtrl.Init();
            this.uiEnemyCtrl.Init();

            HideDragCardHintLine();
            SetGlobalscreenAlpha(0f);
        }
        #endregion

        #region Global Screen
        /// <summary>
        /// Covers or uncovers the screen at once. A covered screen takes the clicks, so nothing
        /// behind it can be pressed.
        /// </summary>
        public void SetGlobalscreenAlpha(float alpha)
        {
            DOTween.Kill(this.globalScreen);
            this.globalScreen.alpha = alpha;
            UpdateGlobalScreenBlock(alpha);
        }

        /// <summary>
        /// Fades the cover in (the screen goes dark). isFromZero starts from a clear screen.
        /// </summary>
        public void FadeInGlobalScreen(float duration, bool isFromZero = false)
        {
            if (isFromZero)
            {
                SetGlobalscreenAlpha(0f);
            }
            FadeGlobalScreen(1f, duration);
        }

        /// <summary>
        /// Fades the cover out (the screen comes back).
        /// </summary>
        public void FadeOutGlobalScreen(float duration)
        {
            FadeGlobalScreen(0f, duration);
        }

        /// <summary>
        /// Fades the cover to the given alpha and waits until the fade is over.
        /// </summary>
        public IEnumerator WaitForFadeGlobalScreen(float alpha, float duration)
        {
            FadeGlobalScreen(alpha, duration);
            if (duration > 0f)
            {
                yield return new WaitForSeconds(duration);
            }
        }

        private void FadeGlobalScreen(float alpha, float duration)
        {
            DOTween.Kill(this.globalScreen);
            if (duration <= 0f)
            {
                SetGlobalscreenAlpha(alpha);
                return;
            }

            // Input is blocked during the whole fade and released only when it ends clear.
            this.globalScreen.EnableInteractable();
            this.globalScreen.DOFade(alpha, duration).OnComplete(() => UpdateGlobalScreenBlock(alpha));
        }

        private void UpdateGlobalScreenBlock(float alpha)
        {
            if (alpha > 0f)
            {
                this.globalScreen.EnableInteractable();
            }
            else
            {
                this.globalScreen.DisableInteractable();
            }
        }
        #endregion

        #region Hp Bar
        /// <summary>
        /// Sets an hp bar (of the player info, the store...) to a character's hp.
        /// </summary>
        public void UpdateHpBar(UIHpBarView hpBarView, CharacterBase character, bool isImmediate = false)
        {
            if (hpBarView == null || character == null)
            {
                return;
            }

            hpBarView.SetHpBarMax(character.GetHpMax());
            hpBarView.SetHpBar(character.hp, isImmediate);
        }

        /// <summary>
        /// The healed amount rises from the hp bar when a potion is used outside a fight.
        /// </summary>
        public void PlayHealEffByUsePotion(Vector3 pos, int healValue)
        {
            MainController.instance.audioCtrl.PlaySFX(GameSFX.Heal);
            this.uiEffectCtrl.ShowAddNumberEffect(pos, healValue);
        }
        #endregion

        #region Drag Card Hint Line
        /// <summary>
        /// Bends a dotted line from the dragged card up and over to the pointer.
        /// </summary>
        public void ShowDragCardHintLine(Vector3 startPos, Vector3 endPos)
        {
            if (this.hintLineDots == null || this.hintLineDots.Length <= 0)
            {
                return;
            }

            Vector3 controlPos = (startPos + endPos) * 0.5f;
            controlPos.y = Mathf.Max(startPos.y, endPos.y) + this.hintLineCurveHeight;

            this.hintLineControlPoints.Clear();
            this.hintLineControlPoints.Add(startPos);
            this.hintLineControlPoints.Add(controlPos);
            this.hintLineControlPoints.Add(endPos);
            BezierCurve.UpdateCurve(ref this.hintLinePoints, this.hintLineControlPoints, this.hintLineDots.Length);

            for (int i = 0; i < this.hintLineDots.Length; i++)
            {
                this.hintLineDots[i].gameObject.SetActive(true);
                this.hintLineDots[i].position = this.hintLinePoints[i];
            }

            if (this.hintLineArrow != null)
            {
                this.hintLineArrow.gameObject.SetActive(true);
                this.hintLineArrow.position = endPos;
            }
        }

        public void HideDragCardHintLine()
        {
            if (this.hintLineDots != null)
            {
                for (int i = 0; i < this.hintLineDots.Length; i++)
                {
                    this.hintLineDots[i].gameObject.SetActive(false);
                }
            }

            if (this.hintLineArrow != null)
            {
                this.hintLineArrow.gameObject.SetActive(false);
            }
        }
        #endregion
    }
}
