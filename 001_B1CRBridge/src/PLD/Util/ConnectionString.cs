/*
 * Parses and rebuilds key="value"; strings, such as report objects' CssClass text, held as a
 * key-to-value map. Setting StringLine parses the text into the map. The indexer reads a value, or
 * null for an absent key. Getting StringLine writes the map back out with quotes, backslashes and
 * line breaks escaped.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace B1CRBridge.PLD.Util
{
    public class ConnectionString
    {
        /// <summary>
        /// Read cursor and input length shared by Pop and IsEof during one Import; length stays -1
        /// until StringLine is first set.
        /// </summary>
        private int index;
        private int length = -1;//The length of input
        private Dictionary<String, String> map = new Dictionary<String, String>();
        private String stringLine;
        /// <summary>
        /// Setting parses the text into the map; getting rebuilds the text from the map, so it
        /// reflects any indexer writes made since.
        /// </summary>
        public String StringLine
        {
            get
            {
                Export();
                return stringLine;
            }
            set
            {
                stringLine = value;
                Import();
            }
        }
        /// <summary>
        /// Reads return null for an absent key; writing null is ignored, so keys cannot be removed
        /// through the indexer.
        /// </summary>
        public string this[string attrib]
        {
            get 
            {
                return (map.ContainsKey(attrib)) ? map[attrib] : null;
            }
            set 
            {
                if (value != null)
                {
                    map[attrib] = value;
                }
            }
        }

        private void Export()
        {
            StringBuilder sb = new StringBuilder();
            String key, value;
            foreach (String s in map.Keys)
            {
                key = s;
                value = map[key];
                // Backslashes are doubled first so that the backslashes added by the later
                // replacements are not doubled again; a key A with value x"y is written as
                // A="x\"y";.
                value = value.Replace("\\", "\\\\");
                value = value.Replace("\r\n", "\\r,\\n");
                value = value.Replace("\"", "\\\"");
                sb.Append(key).Append("=").Append("\"").Append(value).Append("\";");
            }
            stringLine = sb.ToString();
        }

        private bool IsEof()
        {
            return index >= length;
        }

        /// <summary>
        /// Does no bounds check; callers test IsEof before each Pop.
        /// </summary>
        private char Pop()
        {
            char ch = stringLine[index];
            index++;
            return ch;
        }

        /// <summary>
        /// Text before the opening quote is dropped. An unterminated quote consumes the rest of the
        /// input. Escapes other than \\, \", \r and \n drop the escaped character.
        /// </summary>
        private String ProcessValue()
        {
            // Called with the cursor just past '=', it stops after the closing quote, so ="x\"y";
            // yields x"y and leaves ';' for Import to read.
            StringBuilder value = new StringBuilder();
            bool Quote = false, Escape = false;

            while (!IsEof())
            {
                char ch = Pop();
                if (Quote)
                {
                    if (Escape)
                    {
                        if (ch == '\"')
                        {
                            value.Append('\"');
                        } else if (ch == '\\')
                        {
                            value.Append('\\');
                        } else if (ch == 'r')
                        {
                            value.Append('\r');
                        } else if (ch == 'n')
                        {
                            value.Append('\n');
                        }
                        Escape = false;
                    }
                    else if (ch == '\\')
                    {
                        Escape = true;
                    } else if (ch == '\"')
                    {
                        break;
                    }
                    else
                    {
                        value.Append(ch);
                    }
                }
                else
                {
                    if (ch == '\"')
                    {
                        Quote = true;
                    }
                }
                
            }

            return value.ToString();
            
        }

        private void Import()
        {
            try
            {
                // The map is not cleared, so keys from an earlier assignment stay, and a key seen
                // twice makes Add throw.
                length = stringLine.Length;
                index = 0;
                StringBuilder token = new StringBuilder();
                while (!IsEof())
                {
                    // Text since the last ';' or value becomes the key at '=', trimmed of spaces,
                    // so Type="3"; Section="RAD1"; gives Type 3 and Section RAD1. Trailing text
                    // with no '=' is dropped.
                    char ch = Pop();
                    if (ch == '=')
                    {
                        String value = ProcessValue();
                        String key = token.ToString();
                        key = key.Trim();

                        map.Add(key, value);

                        token = new StringBuilder();
                    }
                    else if (ch == ';')
                    {
                        token = new StringBuilder();
                    }
                    else
                    {
                        token.Append(ch);
                    }
                }
            } catch (Exception ex)
            {
                // Any failure, including null input or a duplicate key, is logged and rethrown as
                // a plain Exception that does not carry the original as its inner exception.
                B1CRBridge.Logger.LogException("Parse Token Failed", ex);
                throw new Exception("Parse Token Failed");
            }
        }

        public ConnectionString()
        {
        }
    }
}
