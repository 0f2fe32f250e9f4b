/*
 * Declares localization statuses and the contract for a localizable database whose data travels as
 * untyped objects; callers pair them with the Type from GetLocalizationDataType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DrabeVan
{
    /// <summary>
    /// Status of a localization entry; None is the default zero value.
    /// </summary>
    public enum LocalizationStatus
    {
        None,
        New,
        Changed,
        Edit,
        NoInfo,
        Translate,
    }

    public interface ILocalizableDatabase
    {
        /// <summary>
        /// 目前檔案在 resources 底下以及 json 檔名
        /// </summary>
        string jsonFileName { get; }

        /// <summary>
        /// 初始化設定
        /// </summary>
        void Init();

        /// <summary>
        /// 取得需更新的那包資料型態
        /// </summary>
        Type GetLocalizationDataType();

        /// <summary>
        /// 取得需更新的那包資料
        /// </summary>
        object GetLocalizationDatas();

        void SetLocalizationDatas(object data);

        /// <summary>
        /// 更新本地端的資料
        /// </summary>
        object UpdateLocalizationDatas(object oldData, object engData);

        void CleanLocalization();
        int GetWordsCount(object data);
        int GetCharactersCount(object data);
        /// <summary>
        /// Adds characters from the given data into the caller's set, which is taken by ref, so an
        /// implementation may also assign a new set.
        /// </summary>
        void FetchUniqueCharacters(object serializeData, ref HashSet<char> uniqueCharacters);
        void ValidateLocalizationDatas(object data);
        void ResetLocalizationStatus();
    }
}
