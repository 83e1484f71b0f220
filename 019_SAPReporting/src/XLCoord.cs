/*
 * Converts spreadsheet cell references between row and column numbers and A1-style text such as
 * "$B$3". A coordinate is built from numbers or parsed from text, then checked against a grid of
 * 65536 rows by 256 columns. IsValid reports the result of that check, and the constructor does
 * not throw on a bad value. Column letters come from IndexToString, a base-26 scheme with no zero
 * digit.
 */
using System;

namespace SAP.Reporting
{
	public class XLCoord
	{
		const int MaxRows = 65536;
		const int MaxColumns = 256;

		bool m_valid = false;
		int m_row = 0;
		int m_col = 0;

		public XLCoord(int row, int col)
		{
			m_row = row;
			m_col = col;
			CheckValid();
		}

		public XLCoord(string xlCoord)
		{
			if (xlCoord == null) {
				throw new ArgumentNullException("xlCoord");
			}
			// Letters build up the column and digits build up the row, ignoring case and any "$".
			// For example, "AA10" gives column 1, then 1*26+1 = 27, and row 10.
			foreach (char c in xlCoord.Replace("$", "").ToLower().ToCharArray()) {
				if (c >= 'a' && c <= 'z') {
					m_col = (m_col * 26) + (c - 'a' + 1);
				} else if (c >= '0' && c <= '9') {
					m_row = (m_row * 10) + (c - '0');
				} else {
					// illegal char detected. Let it be invalid.
					return;
				}
			}
			CheckValid();
		}

		public int Row
		{
			get { return m_row; }
		}

		public int Column
		{
			get { return m_col; }
		}

		public bool IsValid
		{
			get { return m_valid; }
		}

		public string RC
		{
			get { return ToString(); }
		}

		public override string ToString()
		{
			return IndexToString(m_col) + m_row;
		}

		public string ToString(bool absoluteRow, bool absoluteCol)
		{
			return (absoluteCol ? "$" : "") + IndexToString(m_col) + (absoluteRow ? "$" : "") + m_row;
		}

		public static implicit operator string(XLCoord coord)
		{
			return coord.ToString();
		}

		public static char IndexToChar(int i)
		{
			if (i < 1 || i > 26) {
				throw new ArgumentOutOfRangeException("i", i, "Index must be between 1 and 26.");
			}
			return (char)(i + (int)'A' - 1);
		}

		public static string IndexToString(int i)
		{
			if (i < 1) {
				throw new ArgumentOutOfRangeException("i", i, "Index must be greater than or equal to 1.");
			}
			if (i < 27) {
				return IndexToChar(i).ToString();
			} else {
				// For example, 28 gives IndexToString(1) + IndexToChar(2) = "AB", 27 gives "AA",
				// and 256 gives "IV".
				return IndexToString((i - 1) / 26) + IndexToChar((i - 1) % 26 + 1);
			}
		}

		private void CheckValid()
		{
			m_valid = (m_row >= 1 && m_row <= MaxRows && m_col >= 1 && m_col <= MaxColumns);
		}

	}
}
