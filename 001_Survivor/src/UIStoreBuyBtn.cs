/*
 * Configures a store purchase button from a button type: it sets the label, picks the background
 * material from an inspector-filled list of type and material pairs, and chooses the icon and text
 * colour. SoldOut removes the icon and turns the text red.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using DrabeVan;

namespace Survivor
{
    public class UIStoreBuyBtn : MonoBehaviour
    {
        [SerializeField] public UIButton btn;
        [SerializeField] public Image bg;
        [SerializeField] public Sprite generalCoinIcon;
        [SerializeField] public Sprite killCoinIcon;
        [SerializeField] List<UIStoreBtnColorPair> matPair = new List<UIStoreBtnColorPair>();

        public void SetCoinType(UIStoreBuyBtnType btnType, string text)
        {
            btn.SetText(text);
            SetBgColor(btnType);

            switch (btnType)
            {
                // Types not listed here still get their text and background material, but their
                // icon and text colour are left as they were.
                case UIStoreBuyBtnType.Coin:
                    btn.SetIcon(generalCoinIcon);
                    btn.SetTextColor(Color.white);
                    break;

                case UIStoreBuyBtnType.KillCoin:
                    btn.SetIcon(killCoinIcon);
                    btn.SetTextColor(Color.white);
                    break;

                case UIStoreBuyBtnType.SoldOut:
                    btn.SetIcon(null);
                    btn.SetTextColor(Color.red);
                    break;
            }
        }

        void SetBgColor(UIStoreBuyBtnType btnType)
        {
            // Find returns the first matching pair, or null when there is none, in which case
            // reading mat throws; every type passed in needs an entry in matPair.
            var matObj = matPair.Find(o => o.btnType == btnType);
            bg.material = matObj.mat;
        }
    }

    /// <summary>
    /// Serializable so that the type and material pairs can be edited as a list in the inspector.
    /// </summary>
    [System.Serializable]
    public class UIStoreBtnColorPair
    {
        public UIStoreBuyBtnType btnType;
        public Material mat;
    }
}
