/*
 * Makes a material's alpha pulse forever between fadeFrom and fadeTo using a Yoyo DOTween
 * sequence. On Start it takes the UI Image path for objects on the UI layer and the Renderer path
 * otherwise. It swaps the object's material for a copy and records the copy in a static dictionary
 * keyed by the original material. Every object using the same original shares that copy, and only
 * the first to register creates the tween, so they all pulse together. usingMaterial exposes the
 * copy.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// 沒顆 mat 只會是一種 type tween
    /// Unity 預設 URP/Lit 已經是 shared 的 mat 來源了，所以這邊保險起見都會複製該 mat
    /// </summary>
    public class AutoShine : MonoBehaviour
    {
        public Material usingMaterial { get { return _usingMaterial; } }

        private Material _usingMaterial;

        [Header("不能使用Unity預設Material, 一顆mat只有一種Tween")]
        [SerializeField] private float fadeFrom = 1f;
        [SerializeField] private float fadeTo = 0.5f;
        [SerializeField] private float duration = 0.3f;

        [SerializeField] private Ease ease = Ease.InOutSine;

        [SerializeField] private float interval = 0;
        /// <summary>
        /// Static, so entries outlive the object and are shared by every AutoShine; keys are
        /// references to the source materials.
        /// </summary>
        private static Dictionary<Material, Material> shineMats = new Dictionary<Material, Material>();

        void Start()
        {
            if (gameObject.layer == LayerMask.NameToLayer("UI"))
            {
                if (AddShineListUIImage())
                {
                    CreateTweener();
                }
            }
            else if (AddShineListRenderer())
            {
                CreateTweener();
            }
        }

        /// <summary>
        /// UI Image 轉換為 Renderer 來運作, 目的都是拿出改變的顏色顯示
        /// </summary>
        private bool AddShineListUIImage()
        {
            Image uiImg = GetComponent<Image>();
            if (uiImg == null)
            { // 這邊不用 throw, 因為就算沒 Image 也沒事, game 繼續跑就好
                Debug.LogError($"[AutoShine] AddShineListUIImage fail, no Renderer: " + name, gameObject);
                return false;
            }
            var material = uiImg.material;
            if (material == null)
            { // 這邊不用 throw, 因為就算沒 material 也沒事, game 繼續跑就好
                Debug.LogError($"[AutoShine] AddShineListUIImage fail, no material: " + name, gameObject);
                return false;
            }
            // A copy already exists for this material, so it is reused and false is returned,
            // keeping a second tween from driving the same copy.
            if (shineMats.TryGetValue(material, out _usingMaterial))
            {
                uiImg.material = _usingMaterial;
                return false;
            }
            // The copy is animated instead of the original, so other users of the original
            // material are not affected.
            _usingMaterial = new Material(material);
            shineMats.Add(material, _usingMaterial);
            uiImg.material = _usingMaterial;
            return true;
        }

        /// <returns>True = is New Addmat, so need create Tweener</returns>
        private bool AddShineListRenderer()
        {
            Renderer renderer = GetComponent<Renderer>();
            if (renderer == null)
            { // 這邊不用 throw, 因為就算沒 Renderer 也沒事, game 繼續跑就好
                Debug.LogError($"[AutoShine] AddShineList fail, no Renderer: " + name, gameObject);
                return false;
            }
            // sharedMaterial is read and written so Unity does not create its own per-renderer
            // instance; the dictionary lookup depends on the original reference.
            var material = renderer.sharedMaterial;
            if (material == null)
            { // 這邊不用 throw, 因為就算沒 material 也沒事, game 繼續跑就好
                Debug.LogError($"[AutoShine] AddShineList fail, no material: " + name, gameObject);
                return false;
            }
            if (shineMats.TryGetValue(material, out _usingMaterial))
            {
                renderer.sharedMaterial = _usingMaterial;
                return false;
            }
            _usingMaterial = new Material(material);
            shineMats.Add(material, _usingMaterial);
            renderer.sharedMaterial = _usingMaterial;
            return true;
        }

        private void CreateTweener()
        {
            Sequence seq = DOTween.Sequence();
            var c = _usingMaterial.color;
            // Alpha is set to fadeFrom first, so each cycle runs from fadeFrom to fadeTo and back.
            // With the defaults that is 1 to 0.5 to 1, taking 0.3 s each way.
            c.a = fadeFrom;
            _usingMaterial.color = c;
            seq.Append(_usingMaterial.DOFade(fadeTo, duration).SetEase(ease));
            // A positive interval adds a hold after the fade. Because Yoyo plays the sequence
            // backward on alternate passes, the hold falls at the fadeTo end.
            if (interval > 0)
            {
                seq.AppendInterval(interval);
                seq.SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                seq.SetLoops(-1, LoopType.Yoyo);
            }
        }
    }
}
