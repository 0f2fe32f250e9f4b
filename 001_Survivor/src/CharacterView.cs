/*
 * Applies colour, outline, sorting and facing to a character's sprites: a main body renderer plus
 * optional left and right renderers, each skipped when it is not assigned. Colour and outline
 * changes go through MaterialPropertyBlocks. Each one reads the renderer's current block first, so
 * values written by the other methods survive. Init restores the white tint and hides the outline.
 * Sorting also reaches the particle helpers, and facing is read back from the body renderer alone.
 */
using UnityEngine;

namespace Survivor
{
    public class CharacterView : MonoBehaviour
    {
        // Init.
        [SerializeField] private SpriteRenderer characterRender;
        [SerializeField] private SpriteRenderer leftRender;
        [SerializeField] private SpriteRenderer rightReder;

        [SerializeField] public SpriteRenderer shadowRender;

        /// <summary>
        /// Null entries are skipped when sorting is applied.
        /// </summary>
        [SerializeField] private ParticleSortingorderHelper[] particleSortingorderHelpers;

        // Method.
        public void Init()
        {
            ResumeActionColor();
            HideOutline();
        }

        public void SetActionColorDone()
        {
            // Done and dead use the same gray tint; ResumeActionColor switches back to white.
            SetPropertyBlockColor(Color.gray);
        }

        public void SetActionColorDead()
        {
            SetPropertyBlockColor(Color.gray);
        }

        public void ResumeActionColor()
        {
            SetPropertyBlockColor(Color.white);
        }

        /// <summary>
        /// Each renderer is optional, so a prefab without side parts only updates the renderers it
        /// has.
        /// </summary>
        private void SetPropertyBlockColor(Color color)
        {
            if (this.characterRender != null)
            {
                SetPropertyBlockColor(this.characterRender, color);
            }

            if (this.leftRender != null)
            {
                SetPropertyBlockColor(this.leftRender, color);
            }

            if (this.rightReder != null)
            {
                SetPropertyBlockColor(this.rightReder, color);
            }
        }

        private void SetPropertyBlockColor(SpriteRenderer spriteRender, Color color)
        {
            // The existing block is read first so the outline values on the same renderer are
            // kept; writing a fresh block would replace all of its overrides.
            var mpb = new MaterialPropertyBlock();
            spriteRender.GetPropertyBlock(mpb);
            mpb.SetColor("_Color", color);
            spriteRender.SetPropertyBlock(mpb);
        }

        /// <summary>
        /// Sets the outline colour and also writes 0 to _Outline, so the outline is off after this
        /// call until ShowOutline runs.
        /// </summary>
        public void SetOutlineColor(Color color)
        {
            SetPropertyBlockOutlineColor(color);
        }

        private void SetPropertyBlockOutlineColor(Color color)
        {
            if (this.characterRender != null)
            {
                SetPropertyBlockOutlineColor(this.characterRender, color);
            }

            if (this.leftRender != null)
            {
                SetPropertyBlockOutlineColor(this.leftRender, color);
            }

            if (this.rightReder != null)
            {
                SetPropertyBlockOutlineColor(this.rightReder, color);
            }
        }

        private void SetPropertyBlockOutlineColor(SpriteRenderer spriteRender, Color color)
        {
            var mpb = new MaterialPropertyBlock();
            spriteRender.GetPropertyBlock(mpb);
            mpb.SetInt("_Outline", 0);
            mpb.SetColor("_OutlineColor", color);
            spriteRender.SetPropertyBlock(mpb);
        }

        public void ShowOutline()
        {
            if (this.characterRender != null)
            {
                SetOutlineVisible(this.characterRender, true);
            }

            if (this.leftRender != null)
            {
                SetOutlineVisible(this.leftRender, true);
            }

            if (this.rightReder != null)
            {
                SetOutlineVisible(this.rightReder, true);
            }
        }

        public void HideOutline()
        {
            if (this.characterRender != null)
            {
                SetOutlineVisible(this.characterRender, false);
            }

            if (this.leftRender != null)
            {
                SetOutlineVisible(this.leftRender, false);
            }

            if (this.rightReder != null)
            {
                SetOutlineVisible(this.rightReder, false);
            }
        }

        private void SetOutlineVisible(SpriteRenderer spriteRender, bool isShow)
        {
            var mpb = new MaterialPropertyBlock();
            spriteRender.GetPropertyBlock(mpb);
            // _Outline is stored as an integer: 1 shows the outline and 0 hides it.
            mpb.SetInt("_Outline", isShow == true ? 1 : 0);
            spriteRender.SetPropertyBlock(mpb);
        }

        /// <summary>
        /// Side renderers get order + 1 so they draw above the body on the same layer. With order
        /// 10 the body gets 10, left and right get 11, and the particle helpers receive 10.
        /// </summary>
        public void SetSortingLayerOrder(int layerId, int order)
        {
            if (this.characterRender != null)
            {
                this.characterRender.sortingLayerID = layerId;
                this.characterRender.sortingOrder = order;
            }

            if (this.leftRender != null)
            {
                this.leftRender.sortingLayerID = layerId;
                this.leftRender.sortingOrder = order + 1;
            }

            if (this.rightReder != null)
            {
                this.rightReder.sortingLayerID = layerId;
                this.rightReder.sortingOrder = order + 1;
            }

            // A null or empty helper array skips the particle pass.
            if (particleSortingorderHelpers != null
                && particleSortingorderHelpers.Length > 0)
            {
                for (int i = 0; i < particleSortingorderHelpers.Length; ++i)
                {
                    var particle = this.particleSortingorderHelpers[i];
                    if (particle == null)
                    {
                        continue;
                    }

                    particle.SetSortingLayerOrder(layerId, order);
                }
            }
        }

        /// <summary>
        /// flipX is set to isDirectRight on every renderer present, so true flips the sprites.
        /// </summary>
        public void SetDirect(bool isDirectRight)
        {
            if(this.characterRender != null)
            {
                this.characterRender.flipX = isDirectRight;
            }

            if (this.leftRender != null)
            {
                this.leftRender.flipX = isDirectRight;
            }

            if (this.rightReder != null)
            {
                this.rightReder.flipX = isDirectRight;
            }
        }

        /// <summary>
        /// Reads facing from the body only, and reports false when there is no body renderer.
        /// </summary>
        public bool GetDirect()
        {
            if(this.characterRender == null)
            {
                return false;
            }

            return this.characterRender.flipX;
        }
    }
}
