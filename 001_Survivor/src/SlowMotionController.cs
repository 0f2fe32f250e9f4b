/*
 * Briefly slows global time for four kinds of hit and eases it back to normal. Awake maps each
 * SlowMotionType to its SlowMotionInfo. Play copies the chosen info and enables the component.
 * Update then sets Time.timeScale each frame until the timer runs out, and then disables itself.
 * Init must run before Update so that mainCtrl is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    [Serializable]
    public class SlowMotionInfo
    {
        public float timeScale = .2f;
        public float duration = .2f;
    }
    public class SlowMotionController : MonoBehaviour
    {
        [SerializeField]
        private SlowMotionType type;
        [SerializeField]
        private float duration = .2f, timeScale = .2f, timer, rate;
        [SerializeField]
        private SlowMotionInfo hitInfo = new SlowMotionInfo(), lastHitInfo = new SlowMotionInfo(), comboHitInfo = new SlowMotionInfo(), lastComboHitInfo = new SlowMotionInfo();
        private Dictionary<SlowMotionType, SlowMotionInfo> pairs = new Dictionary<SlowMotionType, SlowMotionInfo>();
        private MainController mainCtrl;
        
        public void Play(SlowMotionType type)
		{
            // A slow motion that is already running is not replaced or extended; a new request is
            // dropped.
            if (this.enabled) return;

            this.type = type;
            this.duration = pairs[type].duration;
            this.timeScale = pairs[type].timeScale;
            timer = duration;
            this.enabled = true;
        }
        
        public void Init()
		{
            mainCtrl = MainController.instance;
        }

		private void Awake()
		{
            pairs.Add(SlowMotionType.Hit, hitInfo);
            pairs.Add(SlowMotionType.LastHit, lastHitInfo);
            pairs.Add(SlowMotionType.ComboHit, comboHitInfo);
            pairs.Add(SlowMotionType.LastComboHit, lastComboHitInfo);
        }

		void Update()
        {
            if (mainCtrl.isSpeedMode) return;

            if (timer > 0)
            {
                rate = OutQuart(timer, duration);
                Time.timeScale = Mathf.Lerp(1, timeScale, rate);
                // Uses unscaled time, so the duration is counted in real seconds.
                timer -= Time.unscaledDeltaTime;
            }
            else
            {
                Time.timeScale = 1f;
                this.enabled = false;
            }
        }

        private float OutQuart(float t, float d)
        {
            // Computes 1 - (t/d - 1)^4. At t=d the rate is 1, giving the full slow scale; at t=d/2
            // it is 0.9375, so Lerp(1, 0.2, 0.9375) = 0.25; near t=0 it falls to 0.
            return -1f*((t=t/d-1)*t*t*t - 1);
		}
    }
}
