namespace Survivor
{
    using UnityEngine;
    using DrabeVan;

    /// <summary>
    /// Localised text table for card type names.
    /// </summary>
    [CreateAssetMenu(fileName = "StringDB_CardType", menuName = "DrabeVan/LocalizationStringDB/StringDB_CardType")]
    public class StringDB_CardType : LocalizationStringDatabase
    {
        /// <summary>
        /// UnityEditor에서 호출 시 instance에 WorkingInstance가 할당되는 것을 방지하기 위한 변수입니다
        /// </summary>
        private static string databaseName = "StringDB_CardType";

        /// <summary>
        /// 참조 오류 방지를 위쌰 new static 프로퍼티를 작성합니다
        /// </summary>
        public new static LocalizationStringDatabase instance
        {
            // Outside play mode the editor copy is loaded lazily; in play mode Init must have run
            // first.
            get
            {
                // UnityEditor에서 실행 중이 아니고, 인스턴스가 없을 경우 WorkingInstance를 인스턴스로 할당합니다
                if (Application.isPlaying == false && _instance == null) _instance =LocalizationStringDatabase.GetStringDBInstanceOnEditor(databaseName);
                return _instance;
            }
        }
        private static LocalizationStringDatabase _instance = null;

        public override void Init()
        {
            _instance = this;
        }
    }

    
    /// <summary>
    /// Key names for StringDB_CardType; each value equals its field name.
    /// </summary>
    public class StringDB_CardType_Keys
    {
        public readonly static string Action = "Action";
        public readonly static string Skill = "Skill";
        public readonly static string Equipment = "Equipment";
        public readonly static string Item = "Item";
        public readonly static string Power = "Power";
        public readonly static string Status = "Status";
        public readonly static string Combat = "Combat";
        public readonly static string Trap = "Trap";
        public readonly static string Trinket = "Trinket";
    }
}
