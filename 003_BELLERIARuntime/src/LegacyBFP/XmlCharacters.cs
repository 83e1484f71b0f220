/*
 * Returns a copy of the string, of the same length, in which every character not allowed in XML
 * 1.0 text becomes '?'. Tab, LF, CR, 0x20–0xD7FF, 0xE000–0xFFFD and well-formed surrogate pairs
 * are kept. A null input throws NullReferenceException.
 */
namespace BELLERIA.Runtime.LegacyBFP
{
    public class XmlCharacters
    {
        public static string Validate(string strInput)
        {
            int index = 0;
            char[] chars = new char[strInput.Length];
            for (; index < strInput.Length; index++)
            {
                char c1 = strInput[index];
                if (c1 == '\t' || c1 == '\n' || c1 == '\r'
                    || (0x20 <= c1 && c1 <= 0xD7FF)
                    || (0xE000 <= c1 && c1 <= 0xFFFD)
                    )
                {
                    chars[index] = c1;
                }
                else if (0xD800 <= c1 && c1 <= 0xDBFF
                    && index < strInput.Length - 1)
                {
                    // A high surrogate that has a following character consumes that character. If
                    // it is a low surrogate, the pair is kept; otherwise both become '?', so a
                    // high surrogate followed by 'A' gives "??".
                    chars[index] = c1;
                    index++;
                    c1 = strInput[index];
                    if (0xDC00 <= c1 && c1 <= 0xDFFF)
                    {
                        chars[index] = c1;

                    }
                    else
                    {
                        chars[index - 1] = '?';
                        chars[index] = '?';
                    }
                }
                else
                {
                    // Covers control characters other than tab, LF and CR, 0xFFFE, 0xFFFF, lone
                    // low surrogates, and a high surrogate in the last position.
                    chars[index] = '?';
                }
            }
            return new string(chars);
        }
    }
}
