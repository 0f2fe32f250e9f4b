using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every enemy by asset name; the asset names match the enemy prefabs' object names.
    /// </summary>
    [CreateAssetMenu]
    public class EnemyDatabase : ScriptableDatabase<EnemyData>
    {
        /// <summary>
        /// The entries in database order, for the enemy collection screen (which does its own
        /// hiding).
        /// </summary>
        public List<EnemyData> GetDatasForCollection()
        {
            return new List<EnemyData>(this.datas);
        }
    }
}
