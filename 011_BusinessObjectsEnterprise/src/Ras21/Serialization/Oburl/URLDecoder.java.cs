/*
 * Turns an encoded query-string value back into text. Consecutive %XX escapes are collected as
 * bytes and decoded together as UTF-8, so a multi-byte character split across escapes comes back
 * whole.
 */
using System;
using System.Text;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl{

	/// <summary>
	/// Decodes '+' as a space, a run of "%XX" as the UTF-8 bytes the encoder wrote, and "%uXXXX"
	/// as a four-digit hex char.
	/// </summary>
	public class URLDecoder 
	{
		public static string decode(string s)
		{
			StringBuilder buffer = new StringBuilder();
			System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
			for(int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				// Anything other than a %XX escape first flushes the pending bytes: "%41b" flushes
				// byte 0x41 as "A" before appending b.
				if (ch != '%' || s[i+1] == 'u')
				{
					buffer.Append(Encoding.UTF8.GetString(bytes.ToArray()));
					bytes.Clear();
				}
				switch(ch)
				{
					case '+':
						buffer.Append(' ');
						break;
											
					case '%':
						try
						{
							if(s[i+1] == 'u')
							{
								// Takes the four hex digits after "%u"; i moves ahead 5 here and 1
								// more in the loop.
								buffer.Append((char)System.Convert.ToInt32(s.Substring(i+2,i+6-(i+2)),16));
								i = i + 5;
							}
							else
							{
								bytes.Add((byte)System.Convert.ToInt32(s.Substring(i+1,i+3-(i+1)),16));
								i = i + 2;
							}
						}
						catch (FormatException)
						{
							// A non-hex escape surfaces as an ArgumentException with no message.
							throw new ArgumentException();
						}
						break;

					default:
						buffer.Append(ch);
						break;
				}
			}
			buffer.Append(Encoding.UTF8.GetString(bytes.ToArray()));
			string temp =  buffer.ToString();
			return temp;
		}

		public URLDecoder() {}	

	}
}
