using System;
using System.Collections;

namespace garlaVik.Meta
{
	/// <summary>
	/// A note in a note collection
	/// </summary>
	public struct Note
	{
		public string key;
		public string note;
		public string access;
		public DateTime modified;

		public Note(string k, string n, string a, DateTime m)
		{
			key = k;
			note = n; 
			modified = m;
			access = a;
		}
	
		
		/// <summary>
		/// iSee if this note can be viewed by the specified access
		/// </summary>
		/// <param name="acc"></param>
		/// <returns></returns>
		public bool Accepts(string acc)
		{
			// "*" accepts every note without parsing the note's access string.
			if (acc == "*")
				return true;
		
			garlaVik.Meta.Access ma = new garlaVik.Meta.Access(access);
			return ma.Accept(acc);
		}

		public bool IsEmpty()
		{
			return note=="";
		}
	}

	/// <summary>
	/// A sorted collection of notes
	/// </summary>
	public class Notes
	{
		public delegate void NoteFunc(Note n);

		// Key+description
		SortedList m_notes;

		public Notes()
		{
			m_notes = new SortedList();
		}

		/// <summary>
		/// Clear all notes
		/// </summary>
		public void Clear()
		{
			m_notes.Clear();
		}
	
	
		public void ProcessNotes(NoteFunc nfunc)
		{
			// Notes are visited in key order, as SortedList keeps them sorted.
			foreach(Note n in m_notes.Values)
			{
				nfunc(n);
			}
		}


		/// <summary>
		/// Retrieve an annotation based on key (read only)
		/// </summary>
		public bool Exists(string key)
		{
			return m_notes.Contains(key);
		}

		/// <summary>
		/// Retrieve or update an annotation based on key
		/// </summary>
		public Note this[string key]
		{
			get
			{
				return (Note)m_notes[key];
			}
			set
			{
				// SortedList returns null for a missing key, so this branch means the key is new.
				// Even an empty note is added in that case.
				if (m_notes[key] == null)
				{
					// Add it
					m_notes.Add(key, value);
				}
				else if (value.IsEmpty())
				{
					// Delete it
					m_notes.Remove(key);
				}
				else 
				{
					// update, but only when not identical
					Note old = (Note)m_notes[key];
					// A change to the modified date alone does not replace the stored note.
					if ((old.note != value.note) || (old.access != value.access))
						m_notes[key] = value;
				}

			}
		}

		/// <summary>
		/// Retrieve an annotation based on ordinal
		/// </summary>
		public Note this[int index]
		{
			get
			{
				return (Note)m_notes.GetValueList()[index];
			}
		}
	
		/// <summary>
		/// Number of notes in collection
		/// </summary>
		public int Count
		{
			get
			{
				return m_notes.Count;
			}
		}

		/// <summary>
		/// Get note id
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetNoteId(int index)
		{
			return (string)m_notes.GetKeyList()[index];
		}
	}
}
