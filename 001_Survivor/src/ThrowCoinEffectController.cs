/*
 * Drives a coin and gem particle burst whose strength follows a 0–1 percentage. SetParameter,
 * reached through InitPlayProcess or RuntimePlay, derives a duration and picks a
 * ThrowCoinEffectInfo tier into currentInfo. Play and Stop read that tier, so SetParameter must
 * run before either of them. Play starts the particles and a coin-drop sound loop. Stop tweens
 * every emission down to zero and then stops the systems, while FixedUpdate keeps playing drop
 * sounds for a tail period. Init must run first, because it supplies the AudioController and
 * creates the sequence that Play kills.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Survivor {
    public class ThrowCoinEffectController : MonoBehaviour {
        [SerializeField]
        ThrowCoinEffectParticle particles;
        [SerializeField]
        float droppedLifetime = 1.5f;

        [SerializeField]
        Gradient gemColor;
        [SerializeField]
        public float ambienceLineStartDelay = 1;

        [SerializeField]
        float durationRateMin = 1;
        [SerializeField]
        float durationRateMax = 3;

        /// <summary>
        /// Written by SetParameter as a lerp between durationRateMin and durationRateMax.
        /// InitPlayProcess returns it.
        /// </summary>
        [SerializeField]
        public float currentDuration = 3;

        // -------------------------------
        // Runtime member
        Tweener throwCoinTween;
        Tweener throwGemTween;
        Tweener ambienceLineTween;
        Sequence ambienceLineSequence;

        /// <summary>
        /// isPlaying gates the FixedUpdate sound loop. isPrepareToStop switches that loop into its
        /// post-Stop tail.
        /// </summary>
        bool isPlaying = false;
        bool isPrepareToStop = false;
        AudioController audioCtrl;
        // SFX Sound
        float dropCoinSFXTimer = 0;
        float stopDropCoinSFXTimer = 0;

        [SerializeField, Range(0, 1)]
        float previewPrecent = 0.51f;
        [SerializeField]
        public List<ThrowCoinEffectInfo> throwCoinEffectInfos;
        ThrowCoinEffectInfo currentInfo;

        // --------------------------------------
        #region ========== <Runtime Member> ==========
        [SerializeField]
        void RuntimePlay() {
            // Applies the preview percentage first, because Play reads currentInfo, and
            // SetParameter is what sets it.
            this.SetParameter(this.previewPrecent);
            this.Play();
        }
        [SerializeField]
        void RuntimeStop() {
            this.Stop();
        }
        #endregion

        // --------------------------------------
        private void OnValidate() {
            // Validate member
            if (this.throwCoinEffectInfos == null || this.throwCoinEffectInfos.Count <= 0) {
                Debug.LogError("ThrowCoinEffectInfo is null or count zero");
            }
        }
        /// <summary>
        /// Leaves the component disabled, so FixedUpdate does not run until StartDropCoinSFX
        /// enables it again.
        /// </summary>
        public void Init(AudioController audioCtrl) {
            this.audioCtrl = audioCtrl;
            this.isPlaying = false;
            this.enabled = false;
            this.ambienceLineSequence = DOTween.Sequence();
        }
        /// <summary>
        /// Counts down in fixed steps. Each time the drop timer reaches zero, one CoinDrop sound
        /// plays and the timer resets to a random gap. While playing, the gap comes from the
        /// Interval range. After Stop, it comes from the Out range.
        /// </summary>
        private void FixedUpdate() {
            if (this.isPlaying == false) {
                return;
            }
            if (this.audioCtrl == null) {
                return;
            }
            if (this.isPrepareToStop) {
                this.stopDropCoinSFXTimer -= Time.fixedDeltaTime;
                // Once the tail countdown ends, the flags clear and the component disables. The
                // drop-timer block below still runs on this same tick, so one last sound can play.
                if (this.stopDropCoinSFXTimer <= 0) {
                    this.isPrepareToStop = false;
                    this.isPlaying = false;
                    this.enabled = false;
                }

                this.dropCoinSFXTimer -= Time.fixedDeltaTime;
                if (this.dropCoinSFXTimer <= 0) {
                    this.dropCoinSFXTimer = UnityEngine.Random.Range(this.currentInfo.dropCoinSFXIntervalOutMin, this.currentInfo.dropCoinSFXIntervalOutMax);
                    this.audioCtrl.PlaySFX(GameSFX.CoinDrop);
                }
            }
            else {
                this.dropCoinSFXTimer -= Time.fixedDeltaTime;
                if (this.dropCoinSFXTimer <= 0) {
                    this.dropCoinSFXTimer = UnityEngine.Random.Range(this.currentInfo.dropCoinSFXIntervalMin, this.currentInfo.dropCoinSFXIntervalMax);
                    this.audioCtrl.PlaySFX(GameSFX.CoinDrop);
                }
            }
        }

        void StartDropCoinSFX() {
            this.isPlaying = true;
            this.enabled = true;
            // The first sound waits dropCoinSFXStartDelay (1 s by default). Later sounds follow
            // every 0.1–0.2 s with the defaults.
            this.dropCoinSFXTimer = this.currentInfo.dropCoinSFXStartDelay;
            this.isPrepareToStop = false;
        }
        void StopDropCoinSFX() {
            // Sounds do not stop here. FixedUpdate goes on for dropCoinSFXStopDelay seconds (3 s
            // by default), at the slower Out interval.
            this.isPrepareToStop = true;
            this.stopDropCoinSFXTimer = this.currentInfo.dropCoinSFXStopDelay;
        }

        void SetParameter(float prec) {
            // The percentage is clamped to at least 0.01. With the defaults (min 1, max 3), 0
            // gives a duration of 1.02, and the preview value 0.51 gives 1 + 2 × 0.51 = 2.02.
            prec = Mathf.Max(prec, 0.01f);
            foreach (var ps in this.particles.particleStopped) {
                var main = ps.main;
                main.startLifetime = this.droppedLifetime;
            }
            this.currentDuration = Mathf.Lerp(this.durationRateMin, this.durationRateMax, prec);

            // Change gem 
            this.currentInfo = null;
            // The first entry is always taken. Each later entry whose precentFloor is at or below
            // prec then replaces it, so the last qualifying entry in list order wins. For example,
            // floors [0, 0.3, 0.6] with prec 0.51 select 0.3. If no floor is low enough, the first
            // entry stays selected.
            foreach (var info in this.throwCoinEffectInfos) {
                if (this.currentInfo == null || info.precentFloor <= prec) {
                    this.currentInfo = info;
                    continue;
                }
            }

            Debug.LogFormat("USE currentInfo is [{0}]", this.currentInfo.precentFloor);
        }

        public void Play() {
            this.StartDropCoinSFX();
            // Kills any fade-out tweens left from an earlier Stop, so they cannot lower the rates
            // set below or stop the particles through their OnComplete.
            this.throwCoinTween.Kill();
            this.throwGemTween.Kill();

            foreach (ParticleSystem ps in this.particles.particleCoins) {
                ps.Play();
                var emission = ps.emission;
                emission.rateOverTime = this.currentInfo.coinEmiRate;
            }

            foreach (ParticleSystem ps in this.particles.particleGems) {
                ps.Play();
                var emission = ps.emission;
                emission.rateOverTime = this.currentInfo.gemEmiRate;
                var main = ps.main;
                // RandomColor mode gives each gem particle a start colour sampled at random from
                // the gemColor gradient.
                var startColor = new ParticleSystem.MinMaxGradient(this.gemColor);
                startColor.mode = ParticleSystemGradientMode.RandomColor;
                main.startColor = startColor;
            }

            this.ambienceLineSequence.Kill();
            // Resets burst 0 to a count of zero before playing. The burst has cycle count 0 and a
            // 0.2 s interval, so it repeats every 0.2 s while the system plays.
            particles.particleAmbienceLine.emission.SetBurst(0, new ParticleSystem.Burst(0, 0, 0, 0, 0.2f));
            particles.particleAmbienceLine.Play();

            // Show line
            this.ambienceLineTween.Kill();
            // Ramps the line burst count from 0 up to ambienceLineEmiCount over 0.4 s with OutQuad
            // easing. The short cast truncates, so a value of 4.9 emits 4.
            this.ambienceLineTween = DOVirtual.Float(0, this.currentInfo.ambienceLineEmiCount, 0.4f, (float value) => {
                           particles.particleAmbienceLine.emission.SetBurst(0, new ParticleSystem.Burst(0, (short)value, (short)value, 0, 0.2f));
                       }).SetEase(Ease.OutQuad);
        }
        public void Stop() {
            this.StopDropCoinSFX();

            this.throwCoinTween.Kill();
            // Fades the coin emission from coinEmiRate to zero over smoothTimeOut (2.5 s by
            // default). Only then does OnComplete stop each system, together with its children.
            this.throwCoinTween = DOVirtual.Float(this.currentInfo.coinEmiRate, 0, this.currentInfo.smoothTimeOut, (float value) => {
                foreach (ParticleSystem ps in this.particles.particleCoins) {
                    var emission = ps.emission;
                    emission.rateOverTime = value;
                }
            }).OnComplete(() => {
                foreach (ParticleSystem ps in this.particles.particleCoins) {
                    ps.Stop(true);
                }
            }).SetEase(Ease.OutQuad);

            this.throwGemTween.Kill();
            this.throwGemTween = DOVirtual.Float(this.currentInfo.gemEmiRate, 0, this.currentInfo.smoothTimeOut, (float value) => {
                foreach (ParticleSystem ps in this.particles.particleGems) {
                    var emission = ps.emission;
                    emission.rateOverTime = value;
                }
            }).OnComplete(() => {
                foreach (ParticleSystem ps in this.particles.particleGems) {
                    ps.Stop(true);
                }
            }).SetEase(Ease.OutQuad);

            // Hide line
            this.ambienceLineTween.Kill();
            // Shrinks the line burst count back to zero over the same smoothTimeOut, then stops
            // the ambience system.
            this.ambienceLineTween = DOVirtual.Float(this.currentInfo.ambienceLineEmiCount, 0, this.currentInfo.smoothTimeOut, (float value) => {
                             particles.particleAmbienceLine.emission.SetBurst(0, new ParticleSystem.Burst(0, (short)value, (short)value, 0, 0.2f));
                         }).OnComplete(() => {
                             particles.particleAmbienceLine.Stop();
                         }).SetEase(Ease.OutQuad);
        }
        /// <summary>
        /// Selects the tier and returns the derived duration. With the defaults, 0.51 returns 2.02.
        /// </summary>
        public float InitPlayProcess(float atmospherePercent) {
            this.SetParameter(atmospherePercent);
            return this.currentDuration;
        }
    }

    // Extra class
    [System.Serializable]
    public class ThrowCoinEffectInfo {
        /// <summary>
        /// The lower bound of the percentage at which SetParameter may choose this tier.
        /// </summary>
        [SerializeField]
        public float precentFloor;
        [SerializeField, Range(1, 30)]
        public float coinEmiRate = 1;
        [SerializeField, Range(0, 3)]
        public float gemEmiRate;
        [SerializeField]
        public short ambienceLineEmiCount;
        [SerializeField]
        public float smoothTimeOut = 2.5f;

        /// <summary>
        /// StartDelay and StopDelay bound the sound loop at each end. The Interval and Out pairs
        /// give the random gap between drop sounds before and after Stop.
        /// </summary>
        [SerializeField]
        public float dropCoinSFXStartDelay = 1;
        [SerializeField]
        public float dropCoinSFXStopDelay = 3;
        [SerializeField]
        public float dropCoinSFXIntervalMin = 0.1f;
        [SerializeField]
        public float dropCoinSFXIntervalMax = 0.2f;
        [SerializeField]
        public float dropCoinSFXIntervalOutMin = 0.2f;
        [SerializeField]
        public float dropCoinSFXIntervalOutMax = 0.3f;
    }
}
