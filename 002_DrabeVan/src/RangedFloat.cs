/*
 * Serializable float min/max pair that Unity can store in fields.
 */
using System;

namespace DrabeVan
{
    [Serializable]
    public struct RangedFloat
    {
        public float minValue;
        public float maxValue;
    }
}
