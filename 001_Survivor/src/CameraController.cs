/*
 * Holds the scene's cameras, EventSystem and post-process volume, and provides helpers built on
 * them. It converts points between main-camera and UI-camera world space through screen
 * coordinates, shakes the camera unless an option disables it, and runs coroutines that wait for a
 * left-mouse release. It also switches input on and off by activating the EventSystem object. Init
 * must run first, because it stores the MainController that ShakeCam reads and records both
 * cameras' starting positions.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;

namespace Survivor
{
    public class CameraController : MonoBehaviour
    {
        #region Public Fields
        [SerializeField] public Camera mainCam;
        [SerializeField] public Camera uiCam;
        [SerializeField] public Camera uiCamMainMenuOnly;
        [SerializeField] public EventSystem eventSystem;
        [SerializeField] public PostProcessVolume postProcessVolume;

        [SerializeField] private ResolutionHelper resolutionHelper;

        /// <summary>
        /// Set when a click cuts YieldWaitCanSkipWaittingClick short. It stays true until
        /// ResetCanSkipWaittingClick is called, so any later such wait ends at once.
        /// </summary>
        public bool isSkipWaitClick { get; private set; }
        #endregion

        #region Private Fields
        private MainController mainCtrl;
        #endregion

        #region Public Methods
        #endregion

        #region Private Methods

        public Vector3 mainCamOriginPos  {get; private set;}
        public Vector3 uiCamOriginPos {get; private set;}

        public void Init(MainController mainController)
        {
            this.mainCtrl = mainController;
            mainCamOriginPos = mainCam.transform.position;
            uiCamOriginPos = uiCam.transform.position;
        }

        public void ResumeEventSystem()
        {
            eventSystem.gameObject.SetActive(true);
        }

        public void PauseEventSystem()
        {
            eventSystem.gameObject.SetActive(false);
        }

        /// <summary>
        /// True only on the frame in which the left mouse button is released.
        /// </summary>
        public bool WaitNextInput()
        {
            if (Input.GetMouseButtonUp(0))
            {
                return true;
            }

            return false;
        }

        public IEnumerator YieldWaitNextInput()
        {
            while(!WaitNextInput())
            {
                yield return null;
            }

            // After the release frame, the coroutine still waits through two end-of-frame points
            // before it finishes.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        public void ResetCanSkipWaittingClick()
        {
            this.isSkipWaitClick = false;
        }

        /// <summary>
        /// Subtracts each frame's deltaTime from waitTime. The loop ends when waitTime reaches 0 or
        /// when a click sets isSkipWaitClick. For example, a wait of 1.5 runs about 1.5 seconds
        /// unless the mouse is released sooner.
        /// </summary>
        public IEnumerator YieldWaitCanSkipWaittingClick(float waitTime)
        {
            while(waitTime > 0 && !this.isSkipWaitClick)
            {
                if(this.WaitNextInput())
                {
                    this.isSkipWaitClick = true;
                }

                waitTime -= Time.deltaTime;
                yield return null;
            }

            yield return new WaitForEndOfFrame();
        }

        public Tweener ShakeCam(float duration = 0.2f, float strength = 0.2f, int vibrato = 30)
        {
            // Returns null when shake is disabled, so callers must check for null before chaining
            // on the tweener.
            if(mainCtrl.optionInfo.isDisableCameraShake)
            {
                return null;
            }

            return mainCam.DOShakePosition(duration, strength, vibrato);
        }

        public Vector3 ChangeMainCamPosToUICamPos(Vector3 mainPos)
        {
            // Goes through pixel space: mainCam projects the point to the screen, and uiCam
            // unprojects it. The z from WorldToScreenPoint is kept as the depth for the second
            // camera.
            Vector3 mainCamSceenPos = mainCam.WorldToScreenPoint(mainPos);
            return uiCam.ScreenToWorldPoint(mainCamSceenPos);
        }

        public Vector3 ChangeUICamPosToMainCamPos(Vector3 uiPos)
        {
            Vector3 uiCamSceenPos = uiCam.WorldToScreenPoint(uiPos);
            return mainCam.ScreenToWorldPoint(uiCamSceenPos);
        }

        public Vector3 GetScreenPointOnMainCam(Vector3 world)
        {
             return mainCam.WorldToScreenPoint(world);
        }

        public Vector3 GetScreenPointOnUICam(Vector3 world)
        {
            return uiCam.WorldToScreenPoint(world);
        }

        public Vector3 GetMousePointOnUICam()
        {
            return uiCam.ScreenToWorldPoint(Input.mousePosition);
        }

        private void OnDrawGizmos()
        {
            if(resolutionHelper == null)
            {
                return;
            }

            Vector3 pos = this.mainCam.transform.position;
            GizmoHelper.DrawLabel("16:9", pos, size: 20, Color.red);
            DrawCamearArea(1280, 720, Color.red);
            // Moves the second label up one unit so the two labels do not overlap.
            pos.y++;
            GizmoHelper.DrawLabel("16:10", pos, size: 20, Color.green);
            DrawCamearArea(1280, 800, Color.green);
        }

        private void DrawCamearArea(int w, int h, Color color)
        {
            // An orthographic size is half the view height, so the width is 2 × size × aspect. For
            // 1280×720 the aspect is about 1.78.
            var cameraSize = resolutionHelper.GetPixelPerfectCameraSizeByWidht(w, h);

            float aspect = (float)w / h;

            float cameraHeight = cameraSize * 2;
            float camereWidth = cameraHeight * aspect;
            Vector3 areaSize = new Vector3(camereWidth, cameraHeight, 0);
            Gizmos.color = color;

            Gizmos.DrawWireCube(this.mainCam.transform.position, areaSize);
        }

        public void SetPostProcessProfile(PostProcessProfile profile)
        {
            // A null profile is logged and ignored, which leaves the current profile in place.
            if(profile == null)
            {
                Debug.LogWarning("SetPostProcessProfile fail, profile is null");
                return;
            }

            this.postProcessVolume.profile = profile;
        }

        #endregion
    }
}
