/*
 * Drives a roar effect by playing a particle system and tweening a post-process volume's weight.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Survivor
{
	public class RoarEffectController : MonoBehaviour
	{
        [SerializeField]
        private PostProcessVolume volume;
        [SerializeField]
        private ParticleSystem particle;
        [SerializeField]
        private float weightChangeDuration = 0.1f;
        [SerializeField]
        private Vector2 weightRange;

        public Tweener Play()
        {
            particle.Play();
            volume.weight = weightRange.x;
            // The weight jumps to weightRange.x and then tweens to weightRange.y. SetLoops(-1)
            // repeats this without end, and the returned tweener is the handle to that loop.
            return DOTween.To(() => volume.weight, (w) => volume.weight = w, weightRange.y, weightChangeDuration).SetLoops(-1);
        }

        public void Stop()
        {
            particle.Stop();
            DOTween.To(() => volume.weight, (w) => volume.weight = w, 0f, weightChangeDuration);
        }
    }
}
