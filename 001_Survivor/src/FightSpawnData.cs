using System;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One spawn entry of a FightSetting: cnt enemies of enemyData placed distanceBorder rings in
    /// from the border. Entries of one group (groupIndex) gather around the group's leader.
    /// </summary>
    [Serializable]
    public class FightSpawnData
    {
        public EnemyData enemyData;
        public int cnt = 1;
        public int distanceBorder;
        public FightSpawnType spawnType;
        public bool isUseGroup;
        public int groupIndex = -1;
        public bool isLeader;
    }
}
