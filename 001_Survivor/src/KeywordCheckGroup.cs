using System.Collections.Generic;

namespace Survivor
{
    /// <summary>
    /// The keywords found in one source description. Each takes its number from the nearest
    /// checked tag written before it (e.g. "&lt;V0&gt; &lt;CARD&gt;"): when that tag is replaced
    /// by a number, Check records the number so the keyword can then be written in the right form.
    /// A keyword with no checked tag before it keeps the number 1.
    /// </summary>
    public class KeywordCheckGroup
    {
        public class Info
        {
            public KeywordData data;
            public int keywordIndex;
            public int numberTagIndex = -1;
            public int number = 1;
        }

        public List<Info> infos = new List<Info>();

        private string srcDesc;

        public KeywordCheckGroup(string srcDesc, List<KeywordData> datas)
        {
            this.srcDesc = srcDesc;
            if (string.IsNullOrEmpty(srcDesc) || datas == null)
            {
                return;
            }

            foreach (KeywordData data in datas)
            {
                if (data == null || string.IsNullOrEmpty(data.tagStr))
                {
                    continue;
                }

                int index = srcDesc.IndexOf(data.tagStr, System.StringComparison.Ordinal);
                if (index < 0)
                {
                    continue;
                }

                Info info = new Info();
                info.data = data;
                info.keywordIndex = index;
                this.infos.Add(info);
            }
        }

        public void Check(string tag, int number)
        {
            if (string.IsNullOrEmpty(this.srcDesc) || string.IsNullOrEmpty(tag))
            {
                return;
            }

            foreach (Info info in this.infos)
            {
                if (info.keywordIndex < tag.Length)
                {
                    continue;
                }

                int index = this.srcDesc.LastIndexOf(tag, info.keywordIndex - 1, System.StringComparison.Ordinal);
                if (index >= 0 && index > info.numberTagIndex)
                {
                    info.numberTagIndex = index;
                    info.number = number;
                }
            }
        }
    }
}
