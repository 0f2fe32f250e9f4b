/*
 * A ScriptableObject keeps a list of rows of type T for one named sheet. It fills that list from a
 * JSON array through an IJsonConvert. Code outside sees it through IGoogleDataBase: it reads
 * sheetName, pushes JSON into SetDatas, then can call OnFetchDataEnd.
 */
namespace DrabeVan
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class GoogleDataBase<T> : ScriptableObject, IGoogleDataBase where T : class
    {
        /// <summary>
        /// Defaults to Newtonsoft through JsonDotNetLinker; subclasses may swap it before SetDatas
        /// runs.
        /// </summary>
        protected IJsonConvert jsonConvert = new JsonDotNetLinker();

        [SerializeField] public string sheetName;
        [SerializeField] public List<T> datas = new List<T>();

        /// <summary>
        /// The interface members are explicit and forward to the public members, so IGoogleDataBase
        /// callers still reach the virtual SetDatas and any override of it.
        /// </summary>
        string IGoogleDataBase.sheetName { get { return sheetName; } }
        void IGoogleDataBase.SetDatas(string json)
        {
            SetDatas(json);
        }

        UnityEngine.Object IGoogleDataBase.obj
        {
            get { return this; }
        }

        public virtual void SetDatas(string json)
        {
            // Clearing first means that any failure leaves datas as null, not as the old rows.
            // That includes JSON that deserializes to null, since a List cannot be built from a
            // null array.
            this.datas = null;
            try
            {
                // The JSON must be a top-level array; each element becomes one T.
                this.datas = new List<T>(jsonConvert.DeserializeObject<T[]>(json));
            }
            catch (Exception e)
            {
                Debug.LogError("[GoogleDataBase] JsonConvert error:" + e);
            }
        }

        /// <summary>
        /// Only logs; subclasses override it to act once data has been set.
        /// </summary>
        public virtual void OnFetchDataEnd()
        {
            Debug.Log("[GoogleDataBase] OnFetchEnd Start: " + sheetName);
        }
    }
}
