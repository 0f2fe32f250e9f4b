using System.Collections;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// A one-shot world effect (particles and/or an animated sprite). Play puts it at a position,
    /// turns it toward the given direction and switches it off again after its life time, so a
    /// pooled copy becomes free for reuse.
    /// </summary>
    public class EffectItem : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] particles;

        /// <summary>
        /// Seconds until the effect switches itself off; zero or less keeps it on.
        /// </summary>
        [SerializeField] private float lifeTime = 1.0f;

        /// <summary>
        /// Whether the effect mirrors itself when the direction points left.
        /// </summary>
        [SerializeField] private bool isFlipByDirect = true;

        public void Play(Vector3 worldPos, Vector3 direct)
        {
            this.gameObject.SetActive(true);
            this.transform.position = worldPos;

            if (this.isFlipByDirect && direct != Vector3.zero)
            {
                // Only the x sign changes; the size set on the prefab is kept.
                Vector3 scale = this.transform.localScale;
                scale.x = Mathf.Abs(scale.x) * (direct.x < 0f ? -1f : 1f);
                this.transform.localScale = scale;
            }

            if (this.particles != null)
            {
                for (int i = 0; i < this.particles.Length; i++)
                {
                    if (this.particles[i] == null)
                    {
                        continue;
                    }
                    this.particles[i].Play(true);
                }
            }

            if (this.lifeTime > 0f)
            {
                // A replay restarts the countdown instead of letting the earlier one end it early.
                this.StopAllCoroutines();
                this.StartCoroutine(this.DisableAfter(this.lifeTime));
            }
        }

        private IEnumerator DisableAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            this.gameObject.SetActive(false);
        }
    }
}
