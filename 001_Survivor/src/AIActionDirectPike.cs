using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Pike thrust along a line. Its select area holds the first tiles of each line; its execute
    /// area reaches farther.
    /// </summary>
    public class AIActionDirectPike : AIActionAttackBase
    {
        /// <summary>
        /// With isReachByExecuteArea the select radius grows to the execute radius, so a map built
        /// from it finds every tile from which the thrust reaches the target.
        /// </summary>
        public AIActionMethod CreateActionMethod(bool isReachByExecuteArea)
        {
            AIActionMethod actMethod = this.CreateActionMethod();
            if (isReachByExecuteArea)
            {
                actMethod.selectArea.radius = Mathf.Max(actMethod.selectArea.radius, actMethod.executeArea.radius);
            }
            return actMethod;
        }
    }
}
