using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// The real ninja calls up copies of itself (spawnPrefab) with its own hp; a copy is not the
    /// real one and dies at the first hit.
    /// </summary>
    public class AIActionKageBunshin : AIActionSpawn
    {
        [SerializeField] private int startRound = 1;
        [SerializeField] private int bunshinCountMin = 2;
        [SerializeField] private int bunshinCountMax = 4;

        public bool isRealOne = true;

        private int needSpawnCnt;

        /// <summary>
        /// How many fighters the ninja wants on the board: none before startRound, then more as it
        /// loses hp, up to bunshinCountMax.
        /// </summary>
        public int GetNeedBunshinCount(float lostHpPercent, int roundCnt)
        {
            if (roundCnt < this.startRound)
            {
                return 0;
            }
            return Mathf.Min(this.bunshinCountMax, this.bunshinCountMin + (int)(lostHpPercent * this.bunshinCountMax));
        }

        /// <summary>
        /// Also keeps the shortfall as the number of copies the next DoPrepareAction calls up.
        /// </summary>
        public bool IsNeedToBunshin(int alivedCnt, int needCnt)
        {
            this.needSpawnCnt = needCnt - alivedCnt;
            return this.needSpawnCnt > 0;
        }

        public void DoPrepareAction()
        {
            this.DoPrepareAction(this.needSpawnCnt);
        }

        protected override void OnSpawned(CharacterBase spawnChar)
        {
            AIActionKageBunshin bunshinAct = spawnChar.GetComponent<AIActionKageBunshin>();
            if (bunshinAct != null)
            {
                bunshinAct.isRealOne = false;
            }
            spawnChar.SetHp(Mathf.Min(this.characterBase.hp, spawnChar.GetHpMax()));
            spawnChar.UpdateHpViews(spawnChar.hp);
        }
    }
}
