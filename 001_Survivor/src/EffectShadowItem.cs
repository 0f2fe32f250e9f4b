/*
 * Shows a shadow sprite picked from the atlas by shadow type, either moving it between two points
 * with an optional closing fade or fading and growing it in place. PlayMove returns its tween
 * sequence and passes this object to the EffectController's RecycleShadowEffect when the sequence
 * completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.U2D;
using DrabeVan;

namespace Survivor
{
    public class EffectShadowItem : MonoBehaviour
    {
        [SerializeField] public SpriteRenderer img = null;
        [SerializeField] public SpriteAtlas atlas;

        public void SetSprite(ShadowType shadowType)
        {
            // The lookup uses the enum member's name, so atlas sprite names must match ShadowType
            // names.
            var sprite = atlas.GetSprite(shadowType.ToString());
            img.sprite = sprite;
        }
        public Sequence PlayMove(ShadowType shadowType, EffectController effectCtrl, Vector3 srcPos, Vector3 dstPos, float duration, bool isFadeOut = false, AnimationCurve curve = null)
        {
            // Restores full opacity, since an earlier fade-out may have left it at zero.
            img.SetAlpha(1.0f);
            transform.position = srcPos;

            SetSprite(shadowType);

            var seq = DOTween.Sequence();
            var tween = transform.DOMove(dstPos, duration);
            if (curve != null)
                tween.SetEase(curve);
            seq.Append(tween);

            if(isFadeOut)
            {
                // The fade covers the last 20% of the move: a duration of 1 starts fading at 0.8
                // and fades for 0.2.
                var tweenDelay = duration * 0.8f;
                var tweenDuration = duration - tweenDelay;
                seq.Insert(tweenDelay, img.DOFade(0f, tweenDuration));
            }

            seq.OnComplete(() =>
            {
                effectCtrl.RecycleShadowEffect(this);
            });

            return seq;
        }
        public void PlayFalldown(ShadowType shadowType, Vector3 dstPos, float duration)
        {
            transform.position = dstPos;
            SetSprite(shadowType);
            img.SetAlpha(0f);
            img.DOFade(1f, duration);

            // Starts at 30% size and grows to full size over the same duration as the fade-in.
            transform.localScale = new Vector3(0.3f, 0.3f, 1f);
            transform.DOScale(Vector3.one, duration);
        }
    }
}
