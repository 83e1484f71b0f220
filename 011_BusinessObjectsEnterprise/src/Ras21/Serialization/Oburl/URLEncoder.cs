using System;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl
{
	/// <summary>
	/// URLEncoder provides the static method "encode" similar 
	/// to the java.net.URLEncoder class.
	/// </summary>
	public class URLEncoder
	{

		/// <summary>
		/// Distance between a lower-case letter and its upper-case form, 32; it also equals the
		/// code of the space character, which is why it is used to mark space below.
		/// </summary>
		internal const int caseDiff = ('a' - 'A');

		internal static System.Collections.BitArray dontNeedEncoding;
		
		static URLEncoder()
		{
			// One bit per character code 0 to 255; a set bit means the character is written as-is.
			// Codes above 255 are never looked up here.
			dontNeedEncoding = new System.Collections.BitArray(256);
			int i;
			for (i = 'a'; i <= 'z'; i++)
			{
				SupportClass.BitArraySupport.Set(dontNeedEncoding, i);
			}
			for (i = 'A'; i <= 'Z'; i++)
			{
				SupportClass.BitArraySupport.Set(dontNeedEncoding, i);
			}
			for (i = '0'; i <= '9'; i++)
			{
				SupportClass.BitArraySupport.Set(dontNeedEncoding, i);
			}
			// Marks the space character (32) as not needing encoding, so encode can turn it into
			// '+' rather than "%20".
			SupportClass.BitArraySupport.Set(dontNeedEncoding, caseDiff);
			SupportClass.BitArraySupport.Set(dontNeedEncoding, System.Convert.ToInt32('-'));
			SupportClass.BitArraySupport.Set(dontNeedEncoding, System.Convert.ToInt32('_'));
			SupportClass.BitArraySupport.Set(dontNeedEncoding, System.Convert.ToInt32('.'));
			SupportClass.BitArraySupport.Set(dontNeedEncoding, System.Convert.ToInt32('*'));
		}

		/// <summary>
		/// Hide the constructor from standard instantiation
		/// </summary>
		private URLEncoder()
		{
		}
		
		/// <summary>
		/// Translates a string into x-www-form-urlencoded format. 
		/// Unsafe characters are written as "%xy", or as "%uwxyz" 
		/// when their value is above 255.
		/// </summary>
		/// <param name="s">String to be translated.</param>
		/// <returns>The translated string.</returns>
		public static string encode(string s)
		{
			// A null string throws here; the capacity is only a starting size, since escaped
			// characters grow to three or six characters.
			System.Text.StringBuilder out_Renamed = new System.Text.StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				int c = (int) s[i];
				if (c < 256 && dontNeedEncoding.Get(c))
				{
					if (c == ' ')
					{
						c = '+';
					}
					out_Renamed.Append((char) c);
				}
				else
				{
					out_Renamed.Append('%');
					int bits;
					// Characters above 255 get four hex digits after "%u"; the rest get two. For
					// example 'é' (233) becomes "%E9" and 'Ω' (937) becomes "%u03A9".
					if (c > 255)
					{
						bits = 3;
						out_Renamed.Append('u');
					}
					else
					{
						bits = 1;
					}
					for (int j = bits; j >= 0; j--)
					{
						// Takes the j-th hex nibble, highest first. For 937 (0x3A9) and j = 1 this
						// gives 0xA.
						int k = (int) (((uint) (c & (0xf << (j * 4)))) >> (j * 4));
						k += 48; //'0';
						// Nibbles 10 to 15 are moved past the punctuation between '9' and 'A', so
						// 10 becomes 'A' (65).
						if (k > 57)
						{
							//'9'
							k += 65 - 58; //'A'
						}
						out_Renamed.Append((char) k);
					}
				}
			}
			return out_Renamed.ToString();
		}
	}
}
