/*
 * Starts the root particle system whenever the object is enabled and stops it when the object is
 * disabled.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Survivor
{
    public class AutoPlayParticles : MonoBehaviour
    {
        [SerializeField] private ParticleSystem rootParticle;

        private void OnEnable()
        {
            rootParticle.Play();
        }

        private void OnDisable()
        {
            rootParticle.Stop();
        }
    }
}
