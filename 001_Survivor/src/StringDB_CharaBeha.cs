namespace Survivor
{
    using UnityEngine;
    using DrabeVan;

    /// <summary>
    /// Localised text table, using the same instance rules as the other string tables.
    /// </summary>
    [CreateAssetMenu(fileName = "StringDB_CharaBeha", menuName = "DrabeVan/LocalizationStringDB/StringDB_CharaBeha")]
    public class StringDB_CharaBeha : LocalizationStringDatabase
    {
        /// <summary>
        /// UnityEditor에서 호출 시 instance에 WorkingInstance가 할당되는 것을 방지하기 위한 변수입니다
        /// </summary>
        private static string databaseName = "StringDB_CharaBeha";

        /// <summary>
        /// 참조 오류 방지를 위쌰 new static 프로퍼티를 작성합니다
        /// </summary>
        public new static LocalizationStringDatabase instance
        {
            // Returns null during play until Init has run.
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
}
