using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Effects drawn on the UI canvas: floating texts and numbers, crowd murmurs, the add-card
    /// flash and the power-move hint. Positions given in the arena (tiles, characters, the
    /// audience) are moved onto the UI camera first.
    /// </summary>
    public class UIEffectController : MonoBehaviour
    {
        /// <summary>
        /// Parent of the floating texts; their position is local to it (centre at 0,0).
        /// </summary>
        [SerializeField] private RectTransform effectRootTrans;

        [SerializeField] private ObjectPool textEffectPool;
        [SerializeField] private ObjectPool addNumberPool;
        [SerializeField] private ObjectPool subNumberPool;
        [SerializeField] private ObjectPool murmurPool;
        [SerializeField] private ObjectPool addCardEffectPool;
        [SerializeField] private ObjectPool hintPowerMovePool;

        /// <summary>
        /// Where crowd murmurs without a speaker appear (around the audience).
        /// </summary>
        [SerializeField] private RectTransform[] murmurAnchors;

        /// <summary>
        /// Where ShowTextEffect(string) shows its text when no position is given.
        /// </summary>
        [SerializeField] private RectTransform centerTextAnchor;

        private CameraController camCtrl;
        private GamePlayController gamePlayCtrl;

        #region Init
        public void Init(UIRootController uiRootCtrl)
        {
            this.camCtrl = MainController.instance.camCtrl;
        }

        public void InitOnGamePlay(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;
        }

        public void FreeOnGamePlay()
        {
            this.gamePlayCtrl = null;
            this.StopAllCoroutines();

            this.textEffectPool.RecycleAllPoolObjects();
            this.addNumberPool.RecycleAllPoolObjects();
            this.subNumberPool.RecycleAllPoolObjects();
            this.murmurPool.RecycleAllPoolObjects();
            this.addCardEffectPool.RecycleAllPoolObjects();
            this.hintPowerMovePool.RecycleAllPoolObjects();
        }
        #endregion

        #region Text / Number
        /// <summary>
        /// Shows a text at a position on the UI camera.
        /// </summary>
        public void ShowTextEffect(Vector3 uiWorldPos, string text)
        {
            ShowTextItem(this.textEffectPool, uiWorldPos, text);
        }

        /// <summary>
        /// Shows a text above a tile of the arena.
        /// </summary>
        public void ShowTextEffect(TileUnit tile, string text)
        {
            if (tile == null)
            {
                ShowTextEffect(text);
                return;
            }

            Vector3 uiPos = this.camCtrl.ChangeMainCamPosToUICamPos(tile.transform.position);
            ShowTextItem(this.textEffectPool, uiPos, text);
        }

        /// <summary>
        /// Shows a message in the middle of the screen.
        /// </summary>
        public void ShowTextEffect(string text)
        {
            ShowTextItem(this.textEffectPool, this.centerTextAnchor.position, text);
        }

        public void ShowAddNumberEffect(Vector3 uiWorldPos, int number)
        {
            ShowTextItem(this.addNumberPool, uiWorldPos, "+" + number.ToString());
        }

        public void ShowSubNumberEffect(Vector3 uiWorldPos, int number)
        {
            ShowTextItem(this.subNumberPool, uiWorldPos, "-" + Mathf.Abs(number).ToString());
        }

        private void ShowTextItem(ObjectPool pool, Vector3 uiWorldPos, string text)
        {
            UITextEffectItem item = pool.GetPoolObject<UITextEffectItem>();
            if (item == null)
            {
                return;
            }

            Vector2 localPos;
            Vector3 screenPoint = this.camCtrl.GetScreenPointOnUICam(uiWorldPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                this.effectRootTrans, screenPoint, this.camCtrl.uiCam, out localPos);

            item.Set(localPos, text);
            item.Play();
        }
        #endregion

        #region Murmur
        /// <summary>
        /// One murmur bubble at a speaker in the arena (a character or the audience).
        /// </summary>
        public void PlayMurmurEffect(Vector3 worldPos, string murmur, Color color)
        {
            Vector3 uiPos = this.camCtrl.ChangeMainCamPosToUICamPos(worldPos);
            ShowMurmurItem(uiPos, murmur, color);
        }

        /// <summary>
        /// Several murmurs picked at random from a group, around the audience. With isStagger
        /// they appear one after another instead of all at once.
        /// </summary>
        public void PlayMurmurEffects(int count, List<string> murmurs, Color color, bool isStagger)
        {
            if (count <= 0 || murmurs == null || murmurs.Count <= 0)
            {
                return;
            }

            this.StartCoroutine(PlayMurmurEffectsProcess(count, murmurs, color, isStagger));
        }

        private IEnumerator PlayMurmurEffectsProcess(int count, List<string> murmurs, Color color, bool isStagger)
        {
            for (int i = 0; i < count; i++)
            {
                if (isStagger)
                {
                    yield return new WaitForSeconds(Random.Range(0.05f, 0.3f));
                }

                string murmur = murmurs[Random.Range(0, murmurs.Count)];
                ShowMurmurItem(GetMurmurAnchorPos(), murmur, color);
            }
        }

        private Vector3 GetMurmurAnchorPos()
        {
            if (this.murmurAnchors == null || this.murmurAnchors.Length <= 0)
            {
                return this.centerTextAnchor.position;
            }
            return this.murmurAnchors[Random.Range(0, this.murmurAnchors.Length)].position;
        }

        private void ShowMurmurItem(Vector3 uiWorldPos, string murmur, Color color)
        {
            if (string.IsNullOrEmpty(murmur))
            {
                return;
            }

            // The item floats and switches itself off when enabled (AutoUIFloatAndDisable).
            UIMurmurEffectItem item = this.murmurPool.GetPoolObject<UIMurmurEffectItem>();
            if (item == null)
            {
                return;
            }

            item.transform.position = uiWorldPos;
            item.SetText(murmur);
            item.SetColor(color);
            item.transform.SetAsLastSibling();
        }

        private void PlayMurmurGroup(string groupKey, int count, Color color)
        {
            List<string> murmurs = StringDB_Murmur.instance.GetStringGroup(groupKey);
            PlayMurmurEffects(count, murmurs, color, true);
        }

        /// <summary>
        /// The crowd grows impatient while the hero keeps escaping and the arena loses atmosphere for
        /// it (the caller passes what ArenaInfo.UpdateOnPlayerRoundEnter returns: the atmosphere lost).
        /// Returns true when it boos (the long streak), so the caller can play the boos and throw trash.
        /// </summary>
        public bool PlayMurmurEffectForKeepEscape(int keepEscapeRound, int lostAtmosphere)
        {
            if (lostAtmosphere <= 0 || keepEscapeRound < ConstValue.KEEP_ESCAPE_CNT_MIN)
            {
                return false;
            }

            if (keepEscapeRound >= ConstValue.ATMOSPHERE_KEEP_ESCAPE_LARGE_CEILING)
            {
                PlayMurmurGroup(StringDB_Murmur_Keys.KeepEscapeLarge, 5, GameColorData.instance.MURMUR_BAD);
                return true;
            }

            PlayMurmurGroup(StringDB_Murmur_Keys.KeepEscape, 3, GameColorData.instance.MURMUR_LITTLEBAD);
            return false;
        }

        public void PlayMurmurEffectForStopEscape()
        {
            PlayMurmurGroup(StringDB_Murmur_Keys.StopKeepEscape, 3, GameColorData.instance.MURMUR_GOOD);
        }

        public void PlayMurmurEffectForComboOrHighDmg()
        {
            PlayMurmurGroup(StringDB_Murmur_Keys.NicePlay, 3, GameColorData.instance.MURMUR_GOOD);
        }

        /// <summary>
        /// Returns true when the returned damage is high enough for the large cheer.
        /// </summary>
        public bool PlayMurmurEffectForReturnAttack(int totalReturnDmg)
        {
            if (totalReturnDmg <= 0)
            {
                return false;
            }

            if (totalReturnDmg >= ConstValue.DAMAGE_NUMBER_LV2_FLOOR)
            {
                PlayMurmurGroup(StringDB_Murmur_Keys.NicePlayLarge, 5, GameColorData.instance.MURMUR_VERYGOOD);
                return true;
            }

            PlayMurmurGroup(StringDB_Murmur_Keys.NicePlay, 2, GameColorData.instance.MURMUR_GOOD);
            return false;
        }

        /// <summary>
        /// The crowd reacts to the hero being hit; true for a heavy hit.
        /// </summary>
        public bool PlayMurmurEffectForUnderAttack(int totalAttackDmg)
        {
            if (totalAttackDmg <= 0)
            {
                return false;
            }

            if (totalAttackDmg >= ConstValue.DAMAGE_NUMBER_LV2_FLOOR)
            {
                PlayMurmurGroup(StringDB_Murmur_Keys.UnderAttackLarge, 5, GameColorData.instance.MURMUR_BAD);
                return true;
            }

            PlayMurmurGroup(StringDB_Murmur_Keys.UnderAttack, 2, GameColorData.instance.MURMUR_LITTLEBAD);
            return false;
        }

        /// <summary>
        /// addedAtmosphere is the atmosphere the kills of this action brought; true for the
        /// large cheer.
        /// </summary>
        public bool PlayMurmurEffectForKill(int addedAtmosphere)
        {
            if (addedAtmosphere <= 0)
            {
                return false;
            }

            if (addedAtmosphere >= ConstValue.ATMOSPHERE_KILL_LARGE_CEILING)
            {
                PlayMurmurGroup(StringDB_Murmur_Keys.NicePlayLarge, 5, GameColorData.instance.MURMUR_VERYGOOD);
                return true;
            }

            PlayMurmurGroup(StringDB_Murmur_Keys.NicePlay, 2, GameColorData.instance.MURMUR_GOOD);
            return false;
        }
        #endregion

        #region Card / Hint
        /// <summary>
        /// A flash that follows a card newly added to the hand, offsetY above it.
        /// </summary>
        public void ShowAddCardEffect(UICardItem cardItem, float offsetY)
        {
            if (cardItem == null)
            {
                return;
            }

            UIAddCardEffectItem item = this.addCardEffectPool.GetPoolObject<UIAddCardEffectItem>();
            if (item == null)
            {
                return;
            }
            item.Play(cardItem.gameObject, offsetY);
        }

        /// <summary>
        /// A flash on a pile or button a card was added to.
        /// </summary>
        public void ShowAddCardEffect(GameObject targetObj)
        {
            if (targetObj == null)
            {
                return;
            }

            UIAddCardEffectItem item = this.addCardEffectPool.GetPoolObject<UIAddCardEffectItem>();
            if (item == null)
            {
                return;
            }
            item.Play(targetObj, 0f);
        }

        /// <summary>
        /// Points at the power (increase) button of a newly equipped card.
        /// </summary>
        public void ShowHintPowerMoveEffect(Vector3 uiWorldPos)
        {
            GameObject obj = this.hintPowerMovePool.GetPoolObject();
            if (obj == null)
            {
                return;
            }
            obj.transform.position = uiWorldPos;
            obj.transform.SetAsLastSibling();
        }
        #endregion
    }
}
