/*
 * Runs the credits roll as a coroutine. Play creates the view if there is none, starts the credit
 * music, resets the timer and waits while Update counts playingTimer down and scrolls the list.
 * The scroll position is the remaining fraction of playDuration. A left mouse release while
 * playing shows a skip button for three seconds, and either a skip click or the timer running out
 * ends the wait. Init must run before Play, which uses the audio controller Init fetches, and Free
 * disables updates and destroys the view.
 */
using System.Collections;
using UnityEngine;

namespace Survivor
{
    public class UICreditController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab;
        private UICreditView view;

        [SerializeField] public float playDuration = 60f;
        
        #region Property Controll

        private float playingTimer;
        private bool isPlaying;
        private bool isShowingSkipBtn = false;
        private float showSkipBtnTime = 0f;
        
        private AudioController audioCtrl;
        
        #endregion
        
        #region System

        public void Init()
        {
            audioCtrl = MainController.instance.audioCtrl;
        }

        #endregion

        #region Process Function

        private void Update()
        {
            // Update does nothing before Play has created the view or after Free has removed it.
            if (view == null) return;
            
            playingTimer -= Time.deltaTime;
            // With playDuration 60 and 15 s left, the normalized position is 15 / 60 = 0.25.
            view.SetVerticalNormalizedPos(GetTimerPercent());

            // Running out ends Play's wait loop. Update keeps running, with the position held at 0
            // by the clamp.
            if (playingTimer <= 0)
            {
                isPlaying = false;
            }

            if (!isShowingSkipBtn)
            {
                // Only input during playback reveals the skip button.
                if (isPlaying && IsGetAnyInput())
                {
                    isShowingSkipBtn = true;
                    view.ShowSkipBtn(0.5f);
                    showSkipBtnTime = 3f;
                }
            }
            else
            {
                // Counts the three-second window down. When it runs out the button fades away, and
                // the next input can bring it back.
                if (showSkipBtnTime > 0)
                {
                    showSkipBtnTime -= Time.deltaTime;
                    if (showSkipBtnTime <= 0)
                    {
                        isShowingSkipBtn = false;
                        view.HideSkipBtn(0.5f);
                    }
                }
            }
        }
        
        private float GetTimerPercent()
        {
            // The clamp keeps the position within 0..1, so once the timer goes negative the list
            // stays at 0.
            return Mathf.Clamp(playingTimer / playDuration, 0f, 1f);
        }
        
        private bool IsGetAnyInput()
        {
            if (Input.GetMouseButtonUp(0))
            {
                return true;
            }
            
            return false;
        }

        #endregion

        #region Controll

        private void CreateView()
        {
            if (view != null) return;
            var go = Instantiate(viewPrefab, transform);
            view = go.GetComponent<UICreditView>();
            view.Init(OnSkipBtnClick);
        }

        private void OnSkipBtnClick()
        {
            isPlaying = false;
        }
        
        public void Free()
        {
            // Disabling the component stops Update even when there is no view to destroy.
            enabled = false;
            if (view == null) return;
            Destroy(view.gameObject);
            view = null;
        }

        #endregion
        
        public IEnumerator Play()
        {
            CreateView();
            audioCtrl.PlayBGM(GameBGM.Credit, 1f);
            // Clears skip-button state from any previous run, so the button starts hidden.
            isShowingSkipBtn = false;
            view.HideSkipBtn(0f);
            view.SetVerticalNormalizedPos(0f);
            playingTimer = playDuration;
            isPlaying = true;
            // Turns Update back on in case an earlier Free disabled it.
            enabled = true;
            
            //動畫
            while (isPlaying)
            {
                yield return null;
            }
            
            // A skip leaves playingTimer above zero, so a skipped roll returns at once.
            if (playingTimer <= 0f)
            {
                //播完，晚一下再離開
                yield return new WaitForSeconds(3f);
            }
        }
        
        private void Test()
        {
            StartCoroutine(TestPlay());
        }
        
        /// <summary>
        /// Runs Play between global screen fades of 1, 4 and 5 seconds, and frees the credit view
        /// before the last fade.
        /// </summary>
        private IEnumerator TestPlay()
        {
            float duration = 1f;
            
            var uiRootCtrl = MainController.instance.uiRootCtrl;
            uiRootCtrl.FadeInGlobalScreen(duration, true);
            yield return new WaitForSeconds(duration);
         
            duration = 4f;
            uiRootCtrl.FadeOutGlobalScreen(duration);
            yield return Play();
            uiRootCtrl.FadeInGlobalScreen(duration, false);
            yield return new WaitForSeconds(duration);
            
            uiRootCtrl.uiCreditCtrl.Free();
            
            duration = 5f;
            uiRootCtrl.FadeOutGlobalScreen(duration);
        }
    }
}
