using System;
using System.IO;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl
{
	/// <summary>
	/// The URLEncodingWriter class encodes unsafe URL characters to be "x-www-form-urlencoded" encoding instead of UTF-8.
	/// It does this by overiding the Write function.
	/// x-www-form-urlencoded format will only affect unsafe URL chars.
	/// <para>The characters "a" through "z", "A" through "Z", 
	/// "0" through "9", "{", "}", "-", "_" and "*" remain the same. The space character " " is
	/// converted into a plus sign "+".</para>
	/// <para>All other characters are unsafe and are represented by the 3-character string
	/// "<code>%<i>xy</i></code>", where <i>xy</i> is the
	/// two-digit hexadecimal representation of the character, or by
	/// "<code>%u<i>wxyz</i></code>" when the character is above 255.</para>
	/// <para>Example: "'Example Co&lt;L&gt;' &lt;info@example.com&gt;"<br />
	/// <code>"%27Example+Co%3CL%3E%27+%3Cinfo%40example%2Ecom%3E"</code></para>
	/// </summary>
	public class URLEncodingWriter : System.IO.StreamWriter
	{
		/// <summary>
		/// Constructor that takes a Stream object
		/// </summary>
		/// <param name="to">Stream object</param>
		public URLEncodingWriter(Stream to):base(to, new System.Text.UTF8Encoding())
		{
		}

		/// <summary>
		/// Writes out a single character in URL encoded form
		/// </summary>
		/// <param name="c">Integer value for a single char</param>
		public override void Write(int c)
		{
			// intercept this write function to encode URL the correct way
			if (c == ' ') // write '+' instead of ' '
			{
				// Writes straight to the base stream, bypassing the writer's own buffer and UTF-8
				// encoder, so each output byte is exactly one ASCII character.
				this.BaseStream.WriteByte((byte) '+');
			}
			// these don't ever need to be encoded
			else if (((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '{' || c == '}' || c == '-' || c == '_' || c == '*'))
			{
				// Unlike URLEncoder, '{' and '}' pass through unescaped here, while '.' is
				// escaped.
				this.BaseStream.WriteByte((byte) c);
			}
			else // these are the ones we encode
			{
				this.BaseStream.WriteByte((byte) '%');
				int bits;
				// Same hex layout as URLEncoder.encode: "%xy" for codes up to 255 and "%uwxyz"
				// above.
				if (c > 255)
				{
					bits = 3;
					this.BaseStream.WriteByte((byte) 'u');
				}
				else
				{
					bits = 1;
				}
				for (int j = bits; j >= 0; j--)
				{
					int k = (int) (((uint) (c & (0xf << (j * 4)))) >> (j * 4));
					k += 48; //'0';
					if (k > 57)
					{
						//'9'
						k += 65 - 58; //'A'
					}
					this.BaseStream.WriteByte((byte) k);
				}
			}
		}

		/// <summary>
		/// Writes out a set of characters
		/// </summary>
		/// <param name="cbuf">Set of characters to write</param>
		/// <param name="off">Offset in the data set</param>
		/// <param name="len">Length of the set to write out</param>
		public override void Write(char[] cbuf, int off, int len)
		{
			// Sends every character through Write(int) so a bulk write is escaped the same way as
			// a single one; the buffer bounds are not checked against cbuf.Length.
			for (int i = off; i < off + len; i++)
				Write((int) cbuf[i]);
		}

		/// <summary>
		/// Gets the stream output as a String object
		/// </summary>
		/// <returns>The String versions of the stream</returns>
		public override string ToString()
		{
			// save this streams position
			long currPos = this.BaseStream.Position;

			// Reads the whole stream from the start, so the base stream must be seekable and
			// readable.
			this.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			System.IO.StreamReader reader = new System.IO.StreamReader(this.BaseStream, this.Encoding);
			string data = reader.ReadToEnd();

			// Puts the position back so later writes append instead of overwriting what was
			// already written.
			this.BaseStream.Seek(currPos, System.IO.SeekOrigin.Begin);

			return data;
		}
	}
}
