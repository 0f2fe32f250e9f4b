namespace DrabeVan
{
    using UnityEngine;

    public static class SpriteRendererExtension
    {
        /// <summary>
        /// Color is a struct, so it is read, changed and assigned back. Only alpha changes.
        /// </summary>
        public static void SetAlpha(this SpriteRenderer target, float alpha)
        {
            var color = target.color;
            color.a = alpha;
            target.color = color;
        }
    }
}
