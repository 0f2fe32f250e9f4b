using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Keeps the renderers of a particle effect in the sorting layer and order of the character
    /// that carries it.
    /// </summary>
    public class ParticleSortingorderHelper : MonoBehaviour
    {
        [SerializeField] private Renderer[] renderers;

        /// <summary>
        /// Added to the given order, so an effect can sit in front of (or behind) the body.
        /// </summary>
        [SerializeField] private int orderOffset = 0;

        public void SetSortingLayerOrder(int layerId, int order)
        {
            if (this.renderers == null)
            {
                return;
            }

            for (int i = 0; i < this.renderers.Length; i++)
            {
                var render = this.renderers[i];
                if (render == null)
                {
                    continue;
                }

                render.sortingLayerID = layerId;
                render.sortingOrder = order + this.orderOffset;
            }
        }
    }
}
