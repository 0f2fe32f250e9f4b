/*
 * Lets code set only the alpha of a UI Image's color.
 */
namespace DrabeVan
{
    using UnityEngine.UI;

    public static class ImageExtension
    {
        /// <summary>
        /// Color is a struct, so it is read, changed and written back; the RGB channels are kept.
        /// </summary>
        public static void SetAlpha(this Image target, float alpha)
        {
            var color = target.color;
            color.a = alpha;
            target.color = color;
        }
    }
}
