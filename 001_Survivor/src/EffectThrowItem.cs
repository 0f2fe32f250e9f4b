using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// A pooled projectile for thrown attacks. The caller moves it; it only shows the sprite,
    /// faces the flight direction, shows the trail, and switches off when it lands.
    /// </summary>
    public class EffectThrowItem : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRender;

        /// <summary>
        /// One trail object per ActionVisualThrowTrailEffect value, in enum order; index 0 (None)
        /// may be left empty.
        /// </summary>
        [SerializeField] private GameObject[] trails;

        public void SetSprite(Sprite sprite)
        {
            this.spriteRender.sprite = sprite;
        }

        /// <summary>
        /// The sprite is drawn facing right, so a flight to the left mirrors it.
        /// </summary>
        public void SetDirect(Vector3 direct)
        {
            this.spriteRender.flipX = direct.x < 0f;
        }

        public void SetTrailEffect(ActionVisualThrowTrailEffect trailEff)
        {
            if (this.trails == null)
            {
                return;
            }

            int index = (int)trailEff;
            for (int i = 0; i < this.trails.Length; i++)
            {
                if (this.trails[i] == null)
                {
                    continue;
                }
                this.trails[i].SetActive(i == index);
            }
        }

        /// <summary>
        /// Switching off returns the item to its pool; the trails are cleared for the next throw.
        /// </summary>
        public void Disable()
        {
            this.SetTrailEffect(ActionVisualThrowTrailEffect.None);
            this.spriteRender.sprite = null;
            this.gameObject.SetActive(false);
        }
    }
}
