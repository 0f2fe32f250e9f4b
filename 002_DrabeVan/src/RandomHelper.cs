/*
 * Rolls an integer percentage chance with Unity's random generator.
 */
namespace DrabeVan
{
    using UnityEngine;

    public class RandomHelper
    {
        /// <summary>
        /// Random.Range(0, 100) with int arguments returns 0..99. So passChance 30 passes for the
        /// 30 values 0..29. Out-of-range values are still used after the warning: 0 or less never
        /// passes, 100 or more always does.
        /// </summary>
        public static bool IsPass(int passChance)
        {
            // 0~100
            if (passChance < 0 || passChance > 100)
            {
                Debug.LogWarning("RandomHelper, passChance is over range[0~100]: " + passChance);
            }
            return Random.Range(0, 100) < passChance;
        }
    }
}
