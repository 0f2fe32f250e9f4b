/*
 * Adds string helpers for text layout and enum parsing. AddChangeLineSymbol inserts newlines
 * before words that would overflow a line. It skips rich-text tags when counting. Page splits
 * words into pages with a given number of lines. Both reuse one static buffer each, which is
 * cleared at the start of every call. The TryEnum and ToEnum methods parse enum names and differ
 * in how they report failure.
 */
namespace DrabeVan
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public static class StringExtension
    {
        /// <summary>
        /// Shared across calls; the returned string is built from a copy of it, so reusing it does
        /// not alter earlier results.
        /// </summary>
        private static List<char> lineSymbolResult = new List<char>(); // 重複使用此值減少記憶體消耗
        /// <summary>
        /// Works word by word: at each space or newline the word that just ended is copied out. If
        /// the line length counted so far, that word included, is past charOfLine, a newline goes
        /// in before the word. Example with charOfLine 5 and "abc defg hi": "abc " fits (4), "defg"
        /// reaches 8, so a newline comes before it and the count restarts at 5. "hi" reaches 7, so
        /// it too moves down, giving "abc \ndefg \nhi".
        /// </summary>
        public static string AddChangeLineSymbol(this string target, int charOfLine)
        {
            // 字串太短不處理
            if (target.Length <= charOfLine)
            {
                return target;
            }

            // 以2個游標去處理字串
            // 遇到空格或換行符號，且大於該行字元設定時，才會替換換行符號
            var charArray = target.ToCharArray();
            lineSymbolResult.Clear();
            int firstChar = 0;
            int lineChar = 0;
            // True between '<' and '>'; characters inside a tag, and the brackets themselves, do
            // not count toward line length.
            bool inRichText = false;
            // Visible characters of the current word, used to restart the line count when that
            // word moves to a new line.
            int unNormalChar = 0;

            for (int i = 0; i < charArray.Length; i++)
            {
                var c = charArray[i];
                switch (c)
                {
                    // A space or newline ends a word, and the separator itself is kept in the
                    // output.
                    case '\n':
                    case ' ':
                        int addStringCount = i - firstChar + 1;
                        if (lineChar > charOfLine)
                        {
                            lineSymbolResult.Add('\n');
                            // The new line already holds the moved word plus its trailing
                            // separator.
                            lineChar = unNormalChar + 1;
                        }
                        else
                        {
                            lineChar++;
                        }
                        unNormalChar = 0;

                        // Copies from the first character of the word through the separator, tags
                        // included.
                        lineSymbolResult.AddRange(target.Substring(firstChar, addStringCount));
                        firstChar = i + 1;
                        // An existing newline starts a fresh line, so the count goes back to zero
                        // whatever was decided above.
                        if (charArray[i] == '\n')
                        {
                            lineChar = 0;
                        }
                        break;
                    case '<':
                        inRichText = true;
                        break;
                    case '>':
                        inRichText = false;
                        break;
                    default:
                        if (!inRichText)
                        {
                            ++lineChar;
                            ++unNormalChar;
                        }
                        break;
                }
            }

            // 加上最後一段字串
            int finalCount = charArray.Length - firstChar;
            // The last word has no trailing separator, so the same overflow check is made here
            // before it is copied.
            if (lineChar > charOfLine)
            {
                lineSymbolResult.Add('\n'); // 先加一個'\n'
            }

            lineSymbolResult.AddRange(target.Substring(firstChar, finalCount));
            return new string(lineSymbolResult.ToArray());
        }

        private static List<string> pages = new List<string>(); // 重複使用此值減少記憶體消耗
        /// <summary>
        /// 字串分頁
        /// </summary>
        /// <param name="target"></param>
        /// <param name="separator">分割字元</param>
        /// <param name="charOfLine">每行字元數</param>
        /// <param name="lineCnt">最大行數</param>
        /// <returns></returns>
        public static string[] Page(this string target, char[] separator, int charOfLine, int lineCnt)
        {
            // Each word costs its length plus one for the joining space. A word goes to the next
            // line when it passes charOfLine times the current line number, and to the next page
            // when it passes charOfLine times lineCnt. Example with charOfLine 5, lineCnt 2 and
            // "aa bb cc dd": aa costs 3; bb reaches 6 and gets a newline; cc reaches 10 and fits;
            // dd reaches 13 and starts a new page. The result is ["aa \nbb cc", "dd"].
            pages.Clear();
            int maxCharCnt = charOfLine * lineCnt;
            // Repeated separators yield empty words, and each one still costs one character.
            var words = target.Split(separator);
            int charCnt = 0;
            int nowLine = 1;
            List<string> pageTexts = new List<string>();

            for (int i = 0; i < words.Length; i++)
            {
                int extend = charCnt + 1 + words[i].Length;
                // The Count check keeps a word longer than a whole page from being retried
                // forever; on an empty page it is added anyway.
                if (pageTexts.Count > 0 && extend > maxCharCnt)
                {
                    // 超過一頁上限
                    pages.Add(string.Join(" ", pageTexts.ToArray()));
                    pageTexts.Clear();
                    charCnt = 0;
                    nowLine = 1;
                    // Steps back so that the same word is measured again on the new, empty page.
                    i--;
                }
                else if (extend > charOfLine * nowLine)
                {
                    // 本行過長，跳行繼續加字
                    pageTexts.Add("\n" + words[i]);
                    // The count jumps to the start of the next line plus the word, so the space
                    // left unused on the line before is counted as used.
                    charCnt = charOfLine * nowLine + words[i].Length;
                    nowLine++;
                }
                else
                {
                    // 一般情況，加字
                    pageTexts.Add(words[i]);
                    charCnt = extend;
                }
            }

            // 文字加入最後一頁
            pages.Add(string.Join(" ", pageTexts.ToArray()));

            // The last page is always added, even when it is empty, so at least one page comes
            // back.
            return pages.ToArray();
        }

        /// <summary>
        /// Only reports success; the parsed value is thrown away.
        /// </summary>
        public static bool TryEnum<T>(this string target)
        {
            T result = default;
            return target.TryEnum(out result);
        }

        public static bool TryEnum<T>(this string target, out T result)
        {
            result = default;
            try
            {
                // Enum.Parse matches names case-sensitively and also accepts numeric strings, even
                // values no member defines.
                result = (T)System.Enum.Parse(typeof(T), target);
                return true;
            }
            catch (System.ArgumentException)
            {
                // A null string throws ArgumentNullException, which derives from
                // ArgumentException, so it also gives false. A type that is not an enum gives
                // false in the same way.
                return false;
            }
        }

        // IsNullOrEmpty<T>
        public static bool IsNullOrEmpty<T>(this System.Collections.Generic.IEnumerable<T> sequence)
        {
            // Any() stops after at most one element, so the check does not walk the whole
            // sequence.
            return null == sequence || !sequence.Any();
        }

        /// <summary>
        /// On failure logs an error and returns default(T), the enum value 0, so callers cannot
        /// tell a failure from a real zero member.
        /// </summary>
        public static T ToEnum<T>(this string target) where T : struct
        {
            T result = default;
            bool success = System.Enum.TryParse(target, out result);
            if (!success)
            {
                Debug.LogError($"[StringExtension] ToEnum ERROR: [{target}] Parse to [{typeof(T)}] fail");
            }
            return result;
        }
    }
}
