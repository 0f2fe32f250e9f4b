/*
 * Shows a general list picker. Play creates the view once, moves it under the given transform,
 * fills it with one item for each string, and waits each frame until an item is clicked or the
 * view reports an exit. result holds the clicked item's index, or -1 when play ended through the
 * exit callback. Init must run first, because Play and item clicks use the audio controller. With
 * isKeepNoHide the view stays shown until HideView is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using DrabeVan;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// 通用UI選擇物件
/// </summary>
namespace Survivor
{
    public class UISelectorController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab; //UISelector
        private UISelectorView view;

        private AudioController audioCtrl;
        private bool isPlaying;

        public int result
        {
            get; private set;
        }

        public void Init()
        {
            this.audioCtrl = MainController.instance.audioCtrl;
        }

        private void CreateView()
        {
            if (this.view != null)
            {
                return;
            }

            GameObject viewObj = GameObject.Instantiate(this.viewPrefab, this.transform);
            this.view = viewObj.GetComponent<UISelectorView>();
            this.view.Init(OnExit);
        }

        /// <summary>
        /// Ends play without setting result, so it stays -1.
        /// </summary>
        private void OnExit(GameObject go, PointerEventData eventData)
        {
            this.isPlaying = false;
        }

        private void OnItemClick(int index)
        {
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click, 1f);

            this.result = index;
            this.isPlaying = false;
        }

        public void HideView(float duration = 0.5f)
        {
            if (this.view == null)
            {
                return;
            }

            this.view.Hide(duration);
        }

        /// <summary>
        /// Input is off during the fade-in. After play ends, the used items are released whether or
        /// not the view is hidden.
        /// </summary>
        public IEnumerator Play(string title, List<string> selectorItems, Transform parentTrans, float fadeInduration = 0.5f, bool isKeepNoHide = false)
        {
            CreateView();
            OptionInfo optionInfo = MainController.instance.optionInfo;
            // Scroll sensitivity is applied only when option info is present.
            if (optionInfo != null)
            {
                this.view.SetScrollSensitivity(optionInfo.scrollSensitivity);
            }

            // The view is moved under parentTrans on every call, so separate calls can show it in
            // different places.
            this.view.transform.SetParent(parentTrans);

            this.view.RecycleAllItems();
            this.view.SetTitle(title);
            this.view.SetSelectorItems(selectorItems, OnItemClick);

            // Reset before input is enabled, so -1 after the coroutine means no item was clicked.
            this.result = -1;
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter, 1f);
            this.view.Show(fadeInduration, isFromZero:true);
            this.view.DisableInteractable();
            yield return new WaitForSeconds(fadeInduration);
            this.view.EnableInteractable();

            this.isPlaying = true;
            while(this.isPlaying)
            {
                yield return null;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit, 1f);

            this.view.DisableInteractable();

            if (!isKeepNoHide)
            {
                this.view.Hide(0.5f);
            }
            
            this.view.FreeUsingItems();
        }
    }
}
