// Replaces UnidecodeSharpFork: Unidecoder.UnidecodeJSON, with the transliteration handed to AnyAscii.
using System.Text;
using AnyAscii;

namespace UnidecodeSharpFork
{
    public static class Unidecoder
    {
        /// <summary>
        /// The JSON text with every non-ASCII character turned into ASCII. Quotes, backslashes and
        /// control characters a transliteration yields are escaped, so a curly quote inside a
        /// string stays inside it.
        /// </summary>
        public static string UnidecodeJSON(string p_json)
        {
            if (null == p_json)
            {
                return null;
            }
            StringBuilder result = new StringBuilder(p_json.Length);
            for (int i = 0; i < p_json.Length; i++)
            {
                char c = p_json[i];
                if (c < 128)
                {
                    result.Append(c);
                    continue;
                }
                int length = char.IsSurrogatePair(p_json, i) ? 2 : 1;
                string ascii = p_json.Substring(i, length).Transliterate();
                i += length - 1;
                foreach (char a in ascii)
                {
                    if (a == '"' || a == '\\')
                    {
                        result.Append('\\').Append(a);
                    }
                    else if (a >= ' ')
                    {
                        result.Append(a);
                    }
                }
            }
            return result.ToString();
        }
    }
}
