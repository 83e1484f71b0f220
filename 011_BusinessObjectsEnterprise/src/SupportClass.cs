using System.Collections;

public class SupportClass // Class created to contain static methods for .NET Compiler
{
	public class BitArraySupport
	{
		/// <summary>
		/// Sets the bit at the specified index to true. If the index
		/// given is not smaller than the current BitArray size, the
		/// BitArray is grown in steps of 64 bits until it holds the index.
		/// </summary>
		/// <param name="bits">The BitArray to be set</param>
		/// <param name="index">The index of the bit to be set</param>
		public static void Set(System.Collections.BitArray bits, int index)
		{
			int tempLength = 0;
			// The first pass adds zero, so growth always happens in steps of 64, e.g. length 10
			// and index 100 become 74, then 138.
			while (index >= bits.Length)
			{
				bits.Length += tempLength;
				tempLength = 64;
			}
			bits.Set(index, true);
		}

		/// <summary>
		/// Converts a BitArray to a string
		/// </summary>
		/// <param name="bits">The BitArray to be converted</param>
		/// <returns>The indexes of the set bits separated by commas, in braces</returns>
		public static string ToString(System.Collections.BitArray bits)
		{
			System.Text.StringBuilder temp = new System.Text.StringBuilder();
			// A null array yields the text "null"; an array with no set bits yields "{}".
			if (bits != null)
			{
				for (int i=0; i<bits.Length; i++)
				{
					if (bits[i])
					{
						if (temp.Length > 0)
							temp.Append(", ");
						temp.Append(i);
					}
				}
				temp.Insert(0, "{");
				temp.Append("}");
			}
			else
				temp.Insert(0, "null");
			return temp.ToString();
		}
	}
}
