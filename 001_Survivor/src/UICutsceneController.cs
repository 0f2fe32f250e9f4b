/*
 * Plays a cutscene made of cuts, each an image with a list of description lines, and moves on one
 * line per click on the view's background. Play builds the view if needed, shows the first line,
 * switches audio to the UI snapshot and fades the view in. It then waits until clicks go past the
 * last line, restores the earlier snapshot and fades out. cutIdx and cutDescIdx are the shared
 * cursor that SetNextCut moves forward. Init must run first so the audio controller is available.
 */
using System.Collections;
using UnityEngine;

namespace Survivor
{
    public class UICutsceneController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab;
        private UICutsceneView view;
        
        #region Property&Controll

        private bool isPlaying;
        private UIRootController uiRootCtrl;
        private AudioController audioCtrl;
        private CutsceneData currentCutData;
        private int cutIdx;
        private int cutDescIdx;

        #endregion

        #region Process Function

        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;
            audioCtrl = MainController.instance.audioCtrl;
        }

        #endregion
        
        private void CreateView()
        {
            if (view != null) return;
            var go = Instantiate(viewPrefab, transform);
            view = go.GetComponent<UICutsceneView>();
            view.Init(OnNextClick);
        }

        public void Free()
        {
            if (view != null)
            {
                Destroy(view.gameObject);
                view = null;
            }
            
            currentCutData = null;
        }

        public IEnumerator Play(CutsceneData data, float fadeIn = 0.5f, float fadeOut = 0.5f, float waitToEnableInteractable = 0f)
        {
            CreateView();
            // Clicks stay blocked through setup, the fade-in and the extra wait.
            view.DisableInteractable();
            
            currentCutData = data;
            cutIdx = 0;
            cutDescIdx = 0;

            // With no view or no usable cut, the coroutine ends before audio or visibility change.
            if (!SetNextCut())
            {
                Debug.LogWarning("[UICutscenCtrl] fail, data no data: " + data.name);
                yield break;
            }

            // Remembered so this snapshot is restored when playback ends.
            var lastSnapshot = audioCtrl.currentSnapshot;
            audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);
            view.Show(fadeIn, true);

            
            if (fadeIn > 0)
            {
                yield return new WaitForSeconds(fadeIn);
            }
            
            if (waitToEnableInteractable > 0)
            {
                yield return new WaitForSeconds(waitToEnableInteractable);
            }
            
            view.EnableInteractable();
            isPlaying = true;

            while (isPlaying)
            {
                yield return null;
            }

            audioCtrl.TransitionToSnapshot(lastSnapshot, 0.5f);
            view.DisableInteractable();
            // A negative fadeOut skips Hide and leaves the view on screen; any value of 0 or more
            // calls Hide.
            if (fadeOut >= 0)
            {
                view.Hide(fadeOut);
            }
        }
        
        public IEnumerator PlayForWinGame(CutsceneData data, float waitToEnableInteractable)
        {
            // Passes no fade-in and -1 for fadeOut, so the last cut stays on screen after the
            // coroutine ends.
            yield return Play(data, 0, -1, waitToEnableInteractable);
        }

        #region Controll

        private void OnNextClick(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (!SetNextCut())
            {
                // Running out of lines ends the wait loop in Play.
                isPlaying = false;
            }
        }
        
        #endregion

        #region Util

        private bool SetNextCut()
        {
            if (view == null) return false;
            // A null cut marks the end of the data.
            var cut = currentCutData.GetCutData(cutIdx);
            if (cut == null) return false;
            view.SetImage(cut);
            if (view.SetDesc(cut, cutDescIdx))
            {
                cutDescIdx++;
            }
            else
            {
                cutIdx++;
                cutDescIdx = 0;
                return SetNextCut();
            }

            return true;
        }
        
        #endregion

        #region Test

        private void TestPlay(CutsceneData data)
        {
            StartCoroutine(Play(data));
        }
        
        #endregion
    }
}
