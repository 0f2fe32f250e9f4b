/*
 * Defines three ScriptableObject assets that describe a card action. ActionMethod pairs an
 * action-map kind with its select area, execute area and visual. ActionVisual holds the sounds,
 * effect prefabs, timing and animation choices used to play the action. ActionVisualThrow holds
 * thrown-object settings that an ActionVisual may point to. The audio queries walk down this
 * chain, from ActionVisual's two sound arrays into its optional ActionVisualThrow, so one call
 * answers for the whole visual.
 */
using UnityEngine;
using UnityEngine.UI;
using DrabeVan;
using System;
using Sirenix.OdinInspector;
using DG.Tweening;
using UnityEngine.Rendering.PostProcessing;

namespace Survivor {
    [CreateAssetMenu]
    public class ActionMethod : ScriptableObject {
        public string designNote = "自訂";
        public CardActionMap cardActMap;
        public SelectArea selectArea;
        public ExecuteArea executeArea;
        public ActionVisual actionVisual;

        /// <summary>
        /// Returns true for eight action-map kinds and false for every other kind, None included;
        /// the list matches IsDisableExecuteArea except that SelfAround appears only here.
        /// </summary>
        private bool IsDisableSelectArea() {
            switch(this.cardActMap) {
                case CardActionMap.Defend:
                case CardActionMap.Charge:
                case CardActionMap.Spike:
                case CardActionMap.SwapTile:
                case CardActionMap.Pull:
                case CardActionMap.TrapSet:
                case CardActionMap.Ignite:
                case CardActionMap.SelfAround:
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Same list as IsDisableSelectArea minus SelfAround, so a SelfAround method returns false
        /// here but true there.
        /// </summary>
        private bool IsDisableExecuteArea() {
            switch(this.cardActMap) {
                case CardActionMap.Defend:
                case CardActionMap.Charge:
                case CardActionMap.Spike:
                case CardActionMap.SwapTile:
                case CardActionMap.Pull:
                case CardActionMap.TrapSet:
                case CardActionMap.Ignite:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Resets every field, leaving the note empty, the map kind None and all three references
        /// null, so the asset describes no action until it is filled again.
        /// </summary>
        private void Clean() {
            designNote = string.Empty;
            cardActMap = CardActionMap.None;
            selectArea = null;
            executeArea = null;
            actionVisual = null;
        }
    }

    [CreateAssetMenu]
    public class ActionVisual : ScriptableObject {
        public string designNote = "自訂";
        public AudioClipExten[] actionSFX;
        public AudioClipExten[] underSFX;
        public GameObject[] actionEffIOP;
        public GameObject[] underActEffIOP;
        /// <summary>
        /// The inspector limits this to 0..1; it is the fraction of actDuration that passes before
        /// the hit, read by GetDurationOfWaitAttackTime.
        /// </summary>
        [UnityEngine.Range(0f, 1f)]
        public float actTimeOfAttack;
        public bool isSharkCam;
        public bool isOverrideAni;
        public CharacterAnimationVisualState specialAni;
        public float actMoveDirRate = 0.3f;
        /// <summary>
        /// Unity does not serialize readonly fields, so these two values stay at 0.35 and 0.07 for
        /// every asset and cannot be set in the inspector.
        /// </summary>
        public readonly float actDuration = 0.35f;
        public readonly float intervalAttack = 0.07f;
        public AnimationCurve actAniCurve = new AnimationCurve(
            new Keyframe(0, 0),
            new Keyframe(1, 1)
        );
        public ActionVisualThrow throwVisual;

        /// <summary>
        /// Time into the action at which the attack lands; with actTimeOfAttack 0.5 this returns
        /// 0.35 * 0.5 = 0.175.
        /// </summary>
        public float GetDurationOfWaitAttackTime() {
            return actDuration * actTimeOfAttack;
        }

        /// <summary>
        /// Compares with == against each entry of actionSFX, then underSFX, then the throw visual's
        /// destination sounds if a throw visual is set; the first match returns true.
        /// </summary>
        public bool HasAudioClipExten(AudioClipExten audio) {
            foreach (var ses in actionSFX) {
                if (ses == audio) {
                    return true;
                }
            }

            foreach (var ses in underSFX) {
                if (ses == audio) {
                    return true;
                }
            }

            if (throwVisual != null && throwVisual.HasAudioClipExten(audio)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// With isReturnEarly true the search stops at the first entry that reports the clip. With
        /// false, every entry and the throw visual are still asked, with the same flag passed down,
        /// and the result is true if any of them matched.
        /// </summary>
        public bool HasAnyAudioClip(AudioClip audioClip, bool isReturnEarly) {
            bool result = false;
            
            foreach (var ses in actionSFX) {
                if (ses.HasAnyAudioClip(audioClip, isReturnEarly)) {
                    if (isReturnEarly) {
                        return true;
                    }
                    result = true;
                }
            }

            foreach (var ses in underSFX) {
                if (ses.HasAnyAudioClip(audioClip, isReturnEarly)) {
                    if (isReturnEarly) {
                        return true;
                    }
                    result = true;
                }
            }

            if (throwVisual != null && throwVisual.HasAnyAudioClip(audioClip, isReturnEarly)) {
                if (isReturnEarly) {
                    return true;
                }
                result = true;
            }

            return result;
        }
    }

    [CreateAssetMenu]
    public class ActionVisualThrow : ScriptableObject {
        public ActionVisualThrowType throwType;
        public Sprite sprite;
        public float duration = 0.5f;
        public Vector3 globalOffSet = Vector3.zero;
        public float jumpPower = 3.0f;
        public AnimationCurve jumpCurve = new AnimationCurve(
            new Keyframe(0, 0),
            new Keyframe(1, 1)
        );
        public ActionVisualThrowTrailEffect trailEff;
        public AudioClipExten[] dstTileSFX;
        public GameObject[] dstTileEffIOP;

        /// <summary>
        /// A null dstTileSFX counts as no match rather than an error.
        /// </summary>
        public bool HasAudioClipExten(AudioClipExten audio) {
            if (dstTileSFX == null) {
                return false;
            }

            foreach (var tses in dstTileSFX) {
                if (tses == audio) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same early-return rule as ActionVisual.HasAnyAudioClip, applied to the destination-tile
        /// sounds only; a null array returns false.
        /// </summary>
        public bool HasAnyAudioClip(AudioClip audioClip, bool isReturnEarly) {
            if (dstTileSFX == null) {
                return false;
            }
            
            bool result = false;
            
            foreach (var ses in dstTileSFX) {
                if (ses.HasAnyAudioClip(audioClip, isReturnEarly)) {
                    if (isReturnEarly) {
                        return true;
                    }
                    result = true;
                }
            }

            return result;
        }
    }
}
