/*
 * Stores and retrieves serialized meta definitions as rows of the REPOSITORY table through OLE DB,
 * each row keyed by name, contents flag and version. LoadInfo lists rows without their payload,
 * Load fetches one row's payload, Save writes one row (optionally after Delete removes the
 * matching row), and Delete removes rows. Every method opens its own connection from the
 * Connection's OLE DB string and wraps any failure in a MetaStoreException with its own Source.
 * Integer columns go through GetInt32 so the reader call fits the connection type, and payloads
 * pass through Deflate on save and Inflate on load.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace garlaVik.Meta
{
	public class RepositoryManager
	{
		/// <summary>
		/// The constructor is private and all members are static, so no instance is ever created.
		/// </summary>
		private RepositoryManager() {}
		
		public static RepositoryInfo[] LoadInfo(Connection metaconn, RepositoryContents cs )
		{
			OleDbCommand cmd = null;
			OleDbDataReader rdr = null;
			OleDbConnection oconn = null;
			string connstr = metaconn.OleDbConnectString;
			ArrayList infos = new ArrayList();
			string query = "SELECT NAME, VERSION, CONTENTS,SAVED,DESCRIPTION,UNPACKEDSIZE,PACKEDSIZE,CHECKSUM FROM REPOSITORY";
			// Undefined (-1) lists every row. Any other value matches the stored CONTENTS number
			// exactly, so Standard reads only rows saved with 15, not those saved with 271.
			if (cs != RepositoryContents.Undefined) {
				query += " WHERE CONTENTS=" + Convert.ToString((int)cs);
			}
			
			try {
				oconn = new OleDbConnection(connstr);
				oconn.Open();
				cmd = new OleDbCommand(query,oconn);
				// With CloseConnection, closing the reader also closes the connection. The finally
				// block still closes it when an exception occurs before the reader is closed.
				rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
				while (rdr.Read()) {
					RepositoryInfo info = new RepositoryInfo();
					info.name = rdr.IsDBNull(0) ? "" : rdr.GetString(0);
					info.version = rdr.GetString(1);
					info.contents = (RepositoryContents)RepositoryManager.GetInt32(metaconn.ConnectionType,rdr,2);
					info.saved = rdr.GetDateTime(3);
					info.description =  rdr.IsDBNull(4) ? "" : rdr.GetString(4);
					info.unpackedSize = RepositoryManager.GetInt32(metaconn.ConnectionType,rdr,5);
					info.packedSize = RepositoryManager.GetInt32(metaconn.ConnectionType,rdr,6);
					// 20 bytes is the length of the SHA-1 hash that Save stores through
					// ComputeChecksum.
					info.checksum = new byte[20];
					rdr.GetBytes(7, 0, info.checksum, 0, 20);
					infos.Add(info);
				}
				rdr.Close();
			}
			catch (Exception e) {
				MetaStoreException ex = new MetaStoreException("Could not load meta info",e);
				ex.Source = "RepositoryManager.LoadInfo";
				infos.Clear();
				throw ex;
			}
			finally {
				if (oconn != null &&  oconn.State == ConnectionState.Open) {
					oconn.Close();
				}
				if (cmd != null) {
					cmd.Dispose();
				}
			}
		
			return (RepositoryInfo[])infos.ToArray(typeof(RepositoryInfo));
		}
		
		public static void Delete(Connection metaconn, string name, RepositoryContents cs, string version)
		{
			OleDbCommand cmd = null;
			OleDbConnection oconn = null;
			string connstr = metaconn.OleDbConnectString;
			// A null or empty version drops the VERSION condition, so every version of that name
			// and contents is deleted.
			bool useVer = (version != null && version.Length > 0);
			string query = useVer ? "DELETE FROM REPOSITORY WHERE NAME = ? AND CONTENTS = ? AND VERSION = ?" :
			"DELETE FROM REPOSITORY WHERE NAME = ? AND CONTENTS = ?";
			
			try {
				oconn = new OleDbConnection(connstr);
				oconn.Open();
				cmd = new OleDbCommand(query,oconn);
				
				// OLE DB binds ? placeholders by position, so parameters must be added in the same
				// order as they appear in the query.
				cmd.Parameters.AddWithValue("@name", DbType.String).Value = name;
				cmd.Parameters.AddWithValue("@contents", DbType.Int32).Value = (int)cs;
				if (useVer)
					cmd.Parameters.AddWithValue("@version", DbType.String).Value = version;
				cmd.ExecuteNonQuery();
			}
			catch (Exception e) {
				MetaStoreException ex = new MetaStoreException("Could not delete RepositoryManager object",e);
				ex.Source = "RepositoryManager.Delete";
				throw ex;
			}
			finally {
				if (oconn != null &&  oconn.State == ConnectionState.Open) {
					oconn.Close();
				}
				if (cmd != null) {
					cmd.Dispose();
				}
			}
		}
		
		public static void Save(Connection metaconn, RepositoryInfo info, 
			bool compress, bool overwrite, byte[] b)
		{
			int unpackedsize = b.Length;
			int packedsize = 0;
			// The checksum and unpacked size are taken from the bytes before Deflate, so they
			// describe the payload that Load returns after Inflate.
			byte[] checksum = ComputeChecksum(b);
			
			if (compress) b = Deflate(b);
			packedsize = b.Length;
			
			// Overwrite runs Delete on its own connection before the insert, matching name,
			// contents and version. A null or empty version removes all versions of that name.
			if (overwrite) RepositoryManager.Delete(metaconn,info.name,info.contents,info.version);
			
			string query = "INSERT INTO REPOSITORY (NAME,DESCRIPTION,VERSION,SAVED,CONTENTS,PACKEDSIZE,UNPACKEDSIZE,CHECKSUM,META) "+
				"VALUES(?,?,?,?,?,?,?,?,?)";
			
			OleDbConnection oconn = null;
			OleDbCommand cmd = null;
			
			try {
				oconn = new OleDbConnection(metaconn.OleDbConnectString);
				cmd = new OleDbCommand(query, oconn);
				
				cmd.Parameters.AddWithValue ("name",DbType.String).Value = info.name;
				cmd.Parameters.AddWithValue ("description",DbType.String).Value = info.description;
				cmd.Parameters.AddWithValue ("version",DbType.String).Value = info.version;
				// SAVED gets the local time of the save, not any value held in info.
				cmd.Parameters.AddWithValue ("saved",DbType.DateTime).Value = DateTime.Now;
				cmd.Parameters.AddWithValue ("contents",DbType.Int32).Value = (int) info.contents;
				cmd.Parameters.AddWithValue ("packedsize",DbType.Int32).Value = (int) packedsize;
				cmd.Parameters.AddWithValue ("unpackedsize",DbType.Int32).Value = (int)unpackedsize;
				cmd.Parameters.Add("checksum",OleDbType.Binary).Value = checksum;
				cmd.Parameters.Add("meta",OleDbType.Binary,b.Length).Value = b;
			
				oconn.Open();
				cmd.ExecuteNonQuery();
				oconn.Close();
			}
			catch (Exception e) {
				MetaStoreException ex = new MetaStoreException("Could not save repository object \"" + info.name + "\"",e);
				ex.Source = "Repository.Save";
				throw ex;
			}
			finally {
				if (oconn != null) oconn.Close();
				if (cmd != null) cmd.Dispose();
			}
		}
		
		public static byte[] Load(Connection metaconn, RepositoryInfo info)
		{
			byte[] blob = new byte[0];

			OleDbCommand cmd = null;
			OleDbDataReader rdr = null;
			OleDbConnection oconn = null;
		
			string query = "SELECT CONTENTS,DESCRIPTION,UNPACKEDSIZE,PACKEDSIZE,CHECKSUM,META FROM REPOSITORY WHERE NAME=? AND CONTENTS=? AND VERSION=?";
			
			try {
				oconn = new OleDbConnection(metaconn.OleDbConnectString);
				oconn.Open();
				cmd = new OleDbCommand(query,oconn);
				
				cmd.Parameters.AddWithValue("@name", DbType.String).Value = info.name;
				cmd.Parameters.AddWithValue("@contents", DbType.Int32).Value = (int)info.contents;
				cmd.Parameters.AddWithValue("@version", DbType.String).Value = info.version;
		
				// SequentialAccess requires the columns to be read in ascending order, which is
				// why CHECKSUM and META are read last.
				rdr = cmd.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.CloseConnection);
				if (rdr.Read()) {
					info.contents = (RepositoryContents)RepositoryManager.GetInt32(metaconn.ConnectionType, rdr, 0);
					info.description = rdr.IsDBNull(1) ? "" : rdr.GetString(1);
					info.unpackedSize = RepositoryManager.GetInt32(metaconn.ConnectionType,rdr,2);
					info.packedSize = RepositoryManager.GetInt32(metaconn.ConnectionType,rdr,3);
					object checkSumVal = rdr.GetValue(4);
					info.checksum = (byte[]) checkSumVal;
					
					// Passing a null buffer makes GetBytes return the field length, which sizes
					// blob before the second call copies the data. If no row matches, blob stays
					// empty and info keeps its fields.
					long l = rdr.GetBytes(5,0,null,0,0);
					blob = new byte[l];
					rdr.GetBytes(5,0,blob,0,(int)l);
					blob = Inflate(blob);
				}
				rdr.Close();
			}
			catch (Exception e) {
				MetaStoreException ex = new MetaStoreException("Could not load meta definition",e);
				ex.Source = "Repository.Load";
				throw ex;
			}
			finally {
				if (oconn != null &&  oconn.State == ConnectionState.Open) {
					oconn.Close();
				}
				if (cmd != null) {
					cmd.Dispose();
				}
			}
		
			return blob;
		}
	
		
		/// <summary>
		/// Reads an integer column according to the connection's media type. SQL Server kinds read
		/// an Int32 directly, and Oracle kinds read a decimal and convert it. Any other type
		/// returns 0 without reading the column.
		/// </summary>
		private static int GetInt32(MediaType mtype, OleDbDataReader rdr, int index) {
			switch (mtype) {
				case MediaType.mediaSsdb:
					return rdr.GetInt32(index);
				case MediaType.mediaSsrep:
					return rdr.GetInt32(index);
				case MediaType.mediaOradb:
					return Decimal.ToInt32(rdr.GetDecimal(index));
				case MediaType.mediaOrarep:
					return Decimal.ToInt32(rdr.GetDecimal(index));
			}
			return 0;
		}
		/// <summary>
		/// Returns the 20-byte SHA-1 hash of the given bytes.
		/// </summary>
		private static byte[] ComputeChecksum(byte[] b) {
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			return sha1.ComputeHash(b);
		}
		
		/// <summary>
		/// Writes the bytes through a BinaryWriter into a memory stream and returns the stream's
		/// array, which holds the same bytes in the same order.
		/// </summary>
		private static byte[] Deflate(byte[] b) {
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			bw.Write(b);
			bw.Flush();
			return ms.ToArray();
		}
		
		/// <summary>
		/// Copies the input in 32768-byte chunks until a read returns fewer bytes. For example,
		/// 70000 bytes are read as 32768, 32768 and 4464, while exactly 65536 bytes need a third,
		/// empty read to stop.
		/// </summary>
		private static byte[] Inflate(byte[] b) {
			MemoryStream oms = new MemoryStream();
			
			MemoryStream ims = new MemoryStream(b);
			BinaryReader br = new BinaryReader(ims);
			
			byte[] temp;
			do {
				temp = br.ReadBytes(32768);
				oms.Write(temp,0,temp.Length);
			} while (temp.Length >= 32768);
			
			return oms.ToArray();
		}
	}
}
