/*
 * Provides the card-flag localization string database and the keys for its entries. At run time,
 * Init makes the asset that calls it the static instance. In the editor outside play mode, the
 * getter fetches one through GetStringDBInstanceOnEditor on first use and caches it. The keys come
 * in 20 pairs, each name followed by its Desc key.
 */
namespace Survivor
{
    using UnityEngine;
    using DrabeVan;

    /// <summary>
    /// Adds a create-asset menu entry. New assets default to the file name StringDB_CardFlag, the
    /// same string that databaseName holds.
    /// </summary>
    [CreateAssetMenu(fileName = "StringDB_CardFlag", menuName = "DrabeVan/LocalizationStringDB/StringDB_CardFlag")]
    public class StringDB_CardFlag : LocalizationStringDatabase
    {
        /// <summary>
        /// UnityEditor에서 호출 시 instance에 WorkingInstance가 할당되는 것을 방지하기 위한 변수입니다
        /// </summary>
        private static string databaseName = "StringDB_CardFlag";

        /// <summary>
        /// 참조 오류 방지를 위쌰 new static 프로퍼티를 작성합니다
        /// </summary>
        public new static LocalizationStringDatabase instance
        {
            // Being declared new, it hides the base class property, so only code that names
            // StringDB_CardFlag reaches this getter. During play it returns whatever Init stored,
            // which is null before Init runs.
            get
            {
                // UnityEditor에서 실행 중이 아니고, 인스턴스가 없을 경우 WorkingInstance를 인스턴스로 할당합니다
                if (Application.isPlaying == false && _instance == null) _instance =LocalizationStringDatabase.GetStringDBInstanceOnEditor(databaseName);
                return _instance;
            }
        }
        /// <summary>
        /// Static to this class, so the sibling string databases keep their own instance fields.
        /// </summary>
        private static LocalizationStringDatabase _instance = null;

        /// <summary>
        /// Overwrites unconditionally, so if several assets call Init, the last one wins.
        /// </summary>
        public override void Init()
        {
            _instance = this;
        }
    }

    
    /// <summary>
    /// Values equal their field names, and a flag's description key is its name plus "Desc".
    /// </summary>
    public class StringDB_CardFlag_Keys
    {
        public readonly static string Push = "Push";
        public readonly static string PushDesc = "PushDesc";
        public readonly static string NoCostActOnHit = "NoCostActOnHit";
        public readonly static string NoCostActOnHitDesc = "NoCostActOnHitDesc";
        public readonly static string AddTired = "AddTired";
        public readonly static string AddTiredDesc = "AddTiredDesc";
        public readonly static string Heavy = "Heavy";
        public readonly static string HeavyDesc = "HeavyDesc";
        public readonly static string FirstCard = "FirstCard";
        public readonly static string FirstCardDesc = "FirstCardDesc";
        public readonly static string FirstCardDestroy = "FirstCardDestroy";
        public readonly static string FirstCardDestroyDesc = "FirstCardDestroyDesc";
        public readonly static string Unplayable = "Unplayable";
        public readonly static string UnplayableDesc = "UnplayableDesc";
        public readonly static string Exhaust = "Exhaust";
        public readonly static string ExhaustDesc = "ExhaustDesc";
        public readonly static string Destroy = "Destroy";
        public readonly static string DestroyDesc = "DestroyDesc";
        public readonly static string AutoExhaust = "AutoExhaust";
        public readonly static string AutoExhaustDesc = "AutoExhaustDesc";
        public readonly static string AutoDestroy = "AutoDestroy";
        public readonly static string AutoDestroyDesc = "AutoDestroyDesc";
        public readonly static string RequireTwoHandsToEquip = "RequireTwoHandsToEquip";
        public readonly static string RequireTwoHandsToEquipDesc = "RequireTwoHandsToEquipDesc";
        public readonly static string Pierce = "Pierce";
        public readonly static string PierceDesc = "PierceDesc";
        public readonly static string Reload = "Reload";
        public readonly static string ReloadDesc = "ReloadDesc";
        public readonly static string AddTileStatusBurn = "AddTileStatusBurn";
        public readonly static string AddTileStatusBurnDesc = "AddTileStatusBurnDesc";
        public readonly static string Innate = "Innate";
        public readonly static string InnateDesc = "InnateDesc";
        public readonly static string Retain = "Retain";
        public readonly static string RetainDesc = "RetainDesc";
        public readonly static string Loss = "Loss";
        public readonly static string LossDesc = "LossDesc";
        public readonly static string DisableUnequip = "DisableUnequip";
        public readonly static string DisableUnequipDesc = "DisableUnequipDesc";
        public readonly static string Removable = "Removable";
        public readonly static string RemovableDesc = "RemovableDesc";
    }
}
