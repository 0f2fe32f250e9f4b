/*
 * Holds the keyword list and swaps a keyword's tag for its singular or plural word. Init must run
 * before any code reads instance, which stays null until then.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// The keywords descriptions may contain (keys in KeywordDB_Keys). Init makes this the
    /// instance every description reads.
    /// </summary>
    [CreateAssetMenu]
    public class KeywordDatabase : ScriptableObject
    {
        public static KeywordDatabase instance { get; private set; }

        public List<KeywordData> datas = new List<KeywordData>();

        public void Init()
        {
            instance = this;
        }

        public KeywordCheckGroup CreateCheckGroup(string srcDesc)
        {
            return new KeywordCheckGroup(srcDesc, this.datas);
        }

        public void ReplaceKeyword(StringBuilder stb, string key, int number)
        {
            // Looks keywords up by key and takes the first match; an unknown key, or a keyword
            // without a tag, leaves the text unchanged.
            KeywordData data = this.datas.Find(o => o != null && o.key == key);
            if (data == null || string.IsNullOrEmpty(data.tagStr))
            {
                return;
            }

            // Every occurrence of the tag gets the same form: number 3 writes the plural
            // everywhere.
            stb.Replace(data.tagStr, data.GetText(number));
        }

        public string ReplaceKeyword(string text, string key, int number)
        {
            StringBuilder stb = new StringBuilder(text);
            this.ReplaceKeyword(stb, key, number);
            return stb.ToString();
        }
    }
}
