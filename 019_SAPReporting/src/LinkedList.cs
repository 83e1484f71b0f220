/*
 * Wraps CollectionBase's InnerList with head and tail access, range-checked insert and remove, and
 * cursor-style walking. Head, Tail, GetAt, GetNext and GetPrevious return null rather than
 * throwing when the list is empty or the index is out of range.
 */
using System;
using System.Collections;

namespace SAP.Reporting
{
	/// <summary>
	/// Summary description for LinkedList.
	/// </summary>
	public class LinkedList : CollectionBase {
		public LinkedList() {}

		public object Head {
			get {
				if (InnerList.Count > 0) {
					return InnerList[0];
				} else {
					return null;
				}
			}
		}

		public object Tail {
			get {
				if (InnerList.Count > 0) {
					return InnerList[InnerList.Count-1];
				} else {
					return null;
				}
			}
		}

		public void AddHead(object value) {
			InnerList.Insert(0, value);
		}

		public void AddTail(object value) {
			InnerList.Add(value);
		}

		public void Insert (int index, object value)
		{
			if (index < 0 || index > InnerList.Count)
				throw new ArgumentOutOfRangeException ("index",index,"Index out-of-range.");
			InnerList.Insert (index, value);
		}

		public object Remove(int index)
		{
			if (index < 0 || index >= InnerList.Count)
				throw new ArgumentOutOfRangeException ("index",index,"Index out-of-range.");
			object obj = InnerList [index];
			InnerList.RemoveAt (index);
			return obj;
		}

		public void RemoveRange (int index)
		{
			// Removes from index to the end; for example, with Count 5 and index 2, three items
			// are removed.
			RemoveRange (index,InnerList.Count - index);
		}

		public void RemoveRange (int index, int count)
		{
			if (index < 0 || index >= InnerList.Count)
				throw new ArgumentOutOfRangeException ("index",index,"Index out-of-range.");
			InnerList.RemoveRange (index,count);
		}

		/// <summary>
		/// Returns the item at index, then advances index, so a caller can loop from 0 until null;
		/// with three items, index runs 0, 1, 2, 3 and the fourth call returns null.
		/// </summary>
		public object GetNext(ref int index) 
		{
			if (index > -1 && index < InnerList.Count) 
			{
				return InnerList[index++];
			} 
			else 
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the item at index, then moves index back; starting at Count-1 walks to the head
		/// and leaves index at -1.
		/// </summary>
		public object GetPrevious(ref int index) 
		{
			if (index > -1 && index < InnerList.Count) 
			{
				return InnerList[index--];
			} 
			else 
			{
				return null;
			}
		}

		public object GetAt (int index)
		{
			if (index > -1 && index < InnerList.Count) 
			{
				return InnerList[index];
			} 
			else 
			{
				return null;
			}
		}
	}
}
