/*
 * Turns lists of row and column numbers into an A1-style range list such as "A1:B3,A5:B5". Each
 * list is split into runs of consecutive numbers, held as inclusive IndexRange pairs. Every row
 * run is crossed with every column run to form one rectangle, with XLCoord supplying the cell text
 * and the bounds check.
 */
using System.Collections;

namespace SAP.Reporting
{
	internal class IndexRange
	{
		int m_from;
		int m_to;

		internal IndexRange(int from, int to)
		{
			m_from = from;
			m_to = to;
		}

		internal int From
		{
			get { return m_from; }
		}

		internal int To
		{
			get { return m_to; }
		}

		internal bool IsSingle
		{
			get { return (m_from == m_to); }
		}
	}

	public sealed class XLHelper
	{
		private XLHelper()
		{
		}

		/// <summary>
		/// A step of more than one between neighbours starts a new run. For example, rows {1,2,3,5}
		/// and cols {1,2} give row runs 1-3 and 5-5 and the column run 1-2, so range becomes
		/// "A1:B3,A5:B5". Empty arrays leave range empty and return true. Any cell outside the grid
		/// returns false at once, and range keeps the parts joined so far.
		/// </summary>
		public static bool XLRange(int[] rows, int[] cols, ref string range)
		{
			range = "";
			ArrayList rowIndexArray = new ArrayList();
			ArrayList colIndexArray = new ArrayList();
			int i = 0;
			int from = 0;

			i = 0;
			foreach (int iRow in rows) {
				if (i == 0) {
					from = iRow;
				} else if ((iRow - rows[i-1]) > 1) {
					rowIndexArray.Add(new IndexRange(from, rows[i-1]));
					from = iRow;
				}
				if (i == rows.Length-1) {
					rowIndexArray.Add(new IndexRange(from, iRow));
				}
				i++;
			}

			i = 0;
			foreach (int iCol in cols) {
				if (i == 0) {
					from = iCol;
				} else if ((iCol - cols[i-1]) > 1) {
					colIndexArray.Add(new IndexRange(from, cols[i-1]));
					from = iCol;
				}
				if (i == cols.Length-1) {
					colIndexArray.Add(new IndexRange(from, iCol));
				}
				i++;
			}

			XLCoord from1, to1;
			string range1;

			foreach (IndexRange rowIndex in rowIndexArray) {
				foreach (IndexRange colIndex in colIndexArray) {
					range1 = "";
					// A run of one row paired with a run of one column gives a lone cell such as
					// "C4" instead of a pair.
					if (rowIndex.IsSingle && colIndex.IsSingle) {
						from1 = new XLCoord(rowIndex.From, colIndex.From);
						if (!from1.IsValid) {
							return false;
						}
						range1 = range1 + from1.RC;
					} else {
						from1 = new XLCoord(rowIndex.From, colIndex.From);
						to1 = new XLCoord(rowIndex.To, colIndex.To);
						if (!from1.IsValid || !to1.IsValid) {
							return false;
						}
						range1 = from1.RC + ":" + to1.RC;
					}
					if (range.Length > 0) {
						range = range + "," + range1;
					} else {
						range = range1;
					}
				}
			}
			return true;
		}
	}
}
