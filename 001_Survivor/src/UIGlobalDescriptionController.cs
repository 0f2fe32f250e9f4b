/*
 * Owns the single global description popup: Init instantiates the view prefab under this transform
 * and hides it at once, and every other method needs Init to have run because view stays null
 * until then. Each show method picks a layout mode on the view and then starts its fade-in; only
 * AutoShow passes an interval and fade-out, so the other methods leave the popup up until Hide is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace Survivor
{
    public class UIGlobalDescriptionController : MonoBehaviour
    {
        [SerializeField] GameObject viewPrefab;
        UIGlobalDescriptionView view = null;

        public void Init()
        {
            CreateView();
        }

        /// <summary>
        /// Repeat calls keep the existing view instead of creating a second one.
        /// </summary>
        void CreateView()
        {
            if (view != null)
                return;
            var centerObj = GameObject.Instantiate(viewPrefab, transform);
            view = centerObj.GetComponent<UIGlobalDescriptionView>();
            view.ForceHide();
        }

        // 一般的description，會自己消失
        public void AutoShow(string desc, float fadeIn = 0.35f, float interval = 0.5f, float fadeOut = 1f)
        {
            view.SetTextMode(desc);
            view.Show(fadeIn, interval, fadeOut);
        }

        public void Show(string desc, float fadeIn)
        {
            view.SetTextMode(desc);
            view.Show(fadeIn, -1, -1);
        }

        public void Hide(float fadeOut = 1f)
        {
            view.Hide(fadeOut);
        }

        public void ShowBattle(string desc, float fadeIn)
        {
            view.SetBattleMode(desc);
            view.Show(fadeIn, -1, -1);
        }

        public void ShowDie(float fadeIn)
        {
            view.SetDieMode();
            view.Show(fadeIn, -1, -1);
        }

        public void ShowWin(float fadeIn)
        {
            view.SetWinMode();
            view.Show(fadeIn, -1, -1);
        }

        /// <summary>
        /// Ends at once when no sequence is playing; otherwise it waits for the sequence, which for
        /// a show without a fade-out finishes right after the fade-in.
        /// </summary>
        public IEnumerator WaitGlobalDesc()
        {
            if (view.sequence == null || !view.sequence.IsPlaying())
            {
                yield break;
            }
            yield return view.sequence.WaitForCompletion();
        }

    }
}
