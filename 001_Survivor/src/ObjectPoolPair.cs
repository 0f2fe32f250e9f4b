/*
 * Pairs a string key with an ObjectPool. ShowAllTypes builds an Odin dropdown list of ActionEffect
 * names, each name used as both label and value.
 */
using UnityEngine;
using DrabeVan;
using Sirenix.OdinInspector;
using System.Collections.Generic;

namespace Survivor
{
    [System.Serializable]
    public class ObjectPoolPair
    {
        public string key;
        public ObjectPool objPool;

        IList<ValueDropdownItem<string>> ShowAllTypes()
        {
            var list = new ValueDropdownList<string>();
            int enumCnt = System.Enum.GetValues(typeof(ActionEffect)).Length;
            // Casts 0 through count-1, so the names match only when ActionEffect values run from 0
            // without gaps.
            for (int i = 0; i < enumCnt; i++)
            {
                var key = ((ActionEffect)i).ToString();
                list.Add(key, key);
            }
            return list;
        }
    }
}
