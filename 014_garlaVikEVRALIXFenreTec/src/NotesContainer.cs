/*
 * Keeps a set of text notes keyed by id in a SortedList and lets a provider subclass mirror each
 * change to storage. The string indexer on CIXNotes decides whether a write is an insert, a delete
 * or an update, and calls the matching abstract hook. CIXNotesDefaultProvider keeps notes in
 * memory only, while CIXNotesDbProvider runs SQL through its CIXMetaConnection and fills the list
 * in Load. Note is a struct, so every read hands out a copy.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace garlaVik.EVRALIX.FenreTec
{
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
		public bool IsEmpty()
		{
			// Only an empty string counts; a null note text is not empty.
			return (note == "");
		}
		public bool Accepts(string acc)
		{
			// "*" accepts every note; any other string is checked against the note's access value
			// by Access.
			if (acc == "*")
				return true;

			Access ac = new Access(access);
			return ac.Accept(acc);
		}
	}

	internal abstract class CIXNotes
	{
		// member variable
		internal SortedList m_notes;

		internal CIXNotes()
		{
			// Sorted by key, so the int indexer and GetNoteId walk the notes in key order.
			m_notes = new SortedList();
		}

		internal bool Exists(string key)
		{
			return m_notes.Contains(key);
		}
		internal Note this[string key]
		{
			get
			{
				return (Note)m_notes[key];
			}
			set
			{
				// A missing key reads as null, and a null key throws from SortedList before any
				// hook runs. A new note is inserted even if its text is empty, since emptiness
				// only deletes an existing note. Insert runs before the in-memory Add.
				if (m_notes[key] == null)
				{	// insert new note
					Insert(key, value);
					m_notes.Add(key, value);
				}
				else if (value.IsEmpty())
				{
					m_notes.Remove(key);
					Delete(key);
				}
				else 
				{	// update if text or access differ
					Note old = (Note)m_notes[key];
					// When text and access are unchanged the write is skipped, so a different
					// modified time alone causes no update.
					if (old.note != value.note || old.access != value.access)
					{
						m_notes[key] = value;
						Update(key, value);
					}
				}
			}
		}
		internal Note this[int index]
		{
			get
			{
				// index runs from 0 to Count-1 in key order.
				return (Note)m_notes.GetValueList()[index];
			}
		}
		internal int Count
		{
			get
			{
				return m_notes.Count;
			}
		}

		internal string GetNoteId(int index)
		{
			return (string)m_notes.GetKeyList()[index];
		}
		internal abstract void Clear();
		internal abstract void Load();
		internal abstract void Insert(string key, Note value);
		internal abstract void Update(string key, Note value);
		internal abstract void Delete(string key);
	}

	internal class CIXNotesDefaultProvider : CIXNotes
	{
		internal CIXNotesDefaultProvider() : base()
		{
		}
		internal override void Insert(string key, Note n)
		{
		}
		internal override void Update(string key, Note n)
		{
		}
		internal override void Delete(string key)
		{
		}
		internal override void Load()
		{
		}
		internal override void Clear()
		{
			m_notes.Clear();
		}
	}

	internal class CIXNotesDbProvider : CIXNotes
	{
		private CIXMetaConnection m_conn;

		internal CIXNotesDbProvider(CIXMetaConnection conn): base()
		{
			m_conn = conn;
		}

		internal override void Load()
		{	
			string sql = "SELECT \"noteid\",\"notetext\",\"access\",\"modified\" FROM ¤SXRNO ORDER BY \"noteid\"";
			OleDbCommand cmd = m_conn.GetCommand(sql);
			OleDbDataReader dataReader = cmd.ExecuteReader();
			// The list is cleared only after the query has run. Rows are then stored straight into
			// m_notes, so no Insert hook fires.
			Clear();
			while (dataReader.Read())
			{	
				string k = dataReader.GetString(0);
				// NULL text and access become empty strings, and a NULL modified becomes the
				// current time.
				string n = dataReader.IsDBNull(1) ? "" : dataReader.GetString(1);
				string a = dataReader.IsDBNull(2) ? "" : dataReader.GetString(2);
				DateTime m = dataReader.IsDBNull(3) ? DateTime.Now : dataReader.GetDateTime(3);
				m_notes[k] = new Note(k, n, a, m);
			}
			dataReader.Close();
			cmd.Dispose();
		}

		internal override void Insert(string key, Note n)
		{	
			if (key == null || key == "")
				return; // blow off new no key notes, bad should never happen
			
			// n is a copy, so this time does not reach the note held in m_notes; the row gets the
			// database's GetDate().
			n.modified = DateTime.Now;

			// The ? placeholders are bound by position, so the parameters below must be added in
			// column order.
			string sql = "INSERT INTO SXRNO(\"noteid\",\"notetext\", \"access\", \"modified\") VALUES(?,?,?,GetDate())";
			OleDbCommand cmd = m_conn.GetCommand(sql);
			cmd.CommandType = CommandType.Text;
			cmd.Parameters.AddWithValue("@noteid", n.key ?? "");
			cmd.Parameters.AddWithValue("@notetext", n.note ?? "");
			cmd.Parameters.AddWithValue("@access", n.access ?? "");
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				// Errors are written to the console and swallowed, so the caller's in-memory
				// change goes ahead even if the row was not written.
				Console.WriteLine("Exception: {0} ", e);
			}
			cmd.Dispose();
		}
		
		internal override void Update(string key, Note n)
		{	
			n.modified = DateTime.Now;

			// Parameter order is text, access, then id, matching the three placeholders.
			string sql = "UPDATE SXRNO SET \"notetext\"=?, access=?,modified=GetDate() WHERE \"noteid\"=?";
			OleDbCommand cmd = m_conn.GetCommand(sql);
			cmd.CommandType = CommandType.Text;
			cmd.Parameters.AddWithValue("@notetext", n.note ?? "");
			cmd.Parameters.AddWithValue("@access", n.access ?? "");
			cmd.Parameters.AddWithValue("@noteid", key ?? "");
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
			}
			cmd.Dispose();
		}

		internal override void Delete(string key)
		{	
			string sql = "DELETE FROM SXRNO WHERE \"noteid\"=?";
			OleDbCommand cmd = m_conn.GetCommand(sql);
			cmd.CommandType = CommandType.Text;
			cmd.Parameters.AddWithValue("@noteid", key ?? "");
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
			}
			cmd.Dispose();
		}

		internal override void Clear()
		{
			m_notes.Clear();
		}
	}
}
