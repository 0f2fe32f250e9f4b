/*
 * Finds a Transform by name anywhere below a given one, not only among its direct children.
 */
namespace DrabeVan
{
    using UnityEngine;

    public static class TransformExtension
    {
        /// <summary>
        /// At each level the direct children are checked first, through Find; then each child's
        /// subtree is searched in child order. The first match found is returned, or null when the
        /// whole subtree has none.
        /// </summary>
        public static Transform FindGrandChild(this Transform target, string name)
        {
            // Transform.Find also takes a slash-separated path relative to this transform.
            var result = target.Find(name);
            if (null != result)
            {
                return result;
            }

            for (int i = 0; i < target.childCount; i++)
            {
                result = target.GetChild(i).FindGrandChild(name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
