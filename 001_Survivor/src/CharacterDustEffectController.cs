/*
 * Starts and stops the first particle system in the serialized array, with its child systems, as
 * the running dust effect.
 */
using DrabeVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace Survivor{
    public class CharacterDustEffectController : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] runDustEffects;

        public void PlayRunDustEffect(){
            // An empty array makes both calls do nothing.
            if(this.runDustEffects.Length == 0)return;
            var effect = this.runDustEffects[0];
            
            effect.Play(true);
        }
        public void StopRunDustEffect(){            
            if(this.runDustEffects.Length == 0)return;
            var effect = this.runDustEffects[0];
            
            effect.Stop(true);
        }
    }
}
