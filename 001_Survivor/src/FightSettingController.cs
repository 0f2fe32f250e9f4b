/*
 * Scene component that fetches fights from the FightDatabase and wraps them in FightSettingInfo
 * placed on the TileController's board. Init must run first, since both getters read mainCtrl for
 * the build version and pass tileCtrl on. The chosen fight is only stored when a caller passes it
 * to SetCurrentFightSettingInfo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class FightSettingController : MonoBehaviour
    {
        [SerializeField]
        public FightDatabase fightDB = null;

        private MainController mainCtrl = null;
        private TileController tileCtrl = null;
        public FightSettingInfo currentFightSetting { get; private set; }

        public void Init(MainController mainCtrl, TileController tileCtrl)
        {
            this.mainCtrl = mainCtrl;
            this.tileCtrl = tileCtrl;
        }

        public void SetCurrentFightSettingInfo(FightSettingInfo info)
        {
            currentFightSetting = info;
        }

        public FightSettingInfo GetFightSettingInfo(int idxOfStage, int lvOfStage, FightType fightType, GameProgressEventsOfStage gpe)
        {
            // 判斷是否為Demo
            bool isDemo = mainCtrl.buildVersion == BuildVersion.SteamDemo;
            // Demo builds are those whose buildVersion is SteamDemo; a null FightSetting from the
            // database still yields an info object, with an empty spawn map.
            return new FightSettingInfo(fightDB.GetFightSetting(idxOfStage, lvOfStage, fightType, gpe, isDemo), tileCtrl);
        }

        public FightSettingInfo GetBossFigthSettingInfo(int idxOfStage, UnlockedInfo unlockedInfo = null)
        {
            // 判斷是否為Demo
            bool isDemo = mainCtrl.buildVersion == BuildVersion.SteamDemo;
            return new FightSettingInfo(fightDB.GetBossFigthSetting(idxOfStage, unlockedInfo, isDemo), tileCtrl);
        }

        // 取敵人數量
        public int GetEnemyAmountOfFightSetting()
        {
            // Returns 0 before any fight is set; otherwise it returns the requested enemy count
            // from GetCharacterAmount.
            if (currentFightSetting == null)
                return 0;

            return currentFightSetting.fightSetting.GetCharacterAmount();
        }
    }
}
