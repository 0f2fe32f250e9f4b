using System;

namespace Survivor
{
    /// <summary>
    /// A word written into descriptions by its tag (e.g. "&lt;CARD&gt;"), in the singular or the
    /// plural by the number in front of it.
    /// </summary>
    [Serializable]
    public class KeywordData
    {
        public string key;
        public string tagStr;
        public string singular;
        public string plural;

        public string GetText(int number)
        {
            if (number == 1 || number == -1 || string.IsNullOrEmpty(this.plural))
            {
                return this.singular;
            }

            return this.plural;
        }
    }
}
