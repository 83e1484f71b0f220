/*
 * Stores an integer-valued property of a meta object and keeps it in step with the database
 * through stored procedures. The constructor picks a starting value, Value reads and writes it,
 * and WriteXml emits it as a single attribute. The reference members of the base class return
 * empty results or do nothing, since this property points at no other objects. ADOUpdate and
 * ADODelete find the row by m_propid, which ADOInsert fills from the procedure's output. With a
 * null connection, all three database calls return without touching the database.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Xml;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Summary description for CIXEnumProperty.
	/// </summary>
	internal class CIXEnumProperty : CIXMetaProperty
	{
		/// <summary>
		/// Current value; it starts at 0 unless the constructor finds an enum value to copy.
		/// </summary>
		internal int m_value;
		internal CIXEnumProperty(IIXMetaObject obj, IIXPropertyDef prop) : base(obj, prop)
		{	// ensure that the value attribute points to a valid value constant
			// Only the first entry of the related enum type is taken; with no related type or an
			// empty one, m_value stays 0.
			if (prop.RelatedEnumType != null && prop.RelatedEnumType.Count > 0)
			{
				m_value = (int)prop.RelatedEnumType.GetValue(0);
			} 
		}

		public override int[] GetRefIds()
		{
			return new Int32[0];
		}
		public override IIXMetaObject[] GetRefObjects()
		{
			return new IIXMetaObject[0];
		}
		public override IIXMetaObject GetRefObject(int seqno) {
			return (null);
		}
		public override IIXMetaObject FindRef(string name)
		{
			return null;
		}
		public override void LoadRef(IIXMetaObject oto, int seqno)
		{
		}

		public override void AddRef(IIXMetaObject oto, int seqno)
		{
		}

		public override void RemoveRef(int seqno)
		{
		}

		
		public override void WriteXml(System.Xml.XmlTextWriter wr, string access, bool accept)
		{
			// The attribute name is the property definition's name, e.g. a property Color holding
			// 2 becomes Color="2"; access and accept are not used here.
			wr.WriteAttributeString(m_propdef.Name, m_value.ToString());
		}
		public override string ToString()
		{
			// Gives e.g. Car.Color=2 for object Car, property Color and value 2.
			return m_object.Name + "." + m_propdef.Name + "=" + m_value;
		}

		public override object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				// Unboxing cast: the value must be a boxed int, and anything else, including null,
				// throws.
				m_value = (int)value;
			}
		}
		public override string RefList
		{
			get
			{
				return "";
			}
			set
			{
			}
		}

		// Db Calls
		internal override void ADOInsert()
		{
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null) return;//fail silently

			OleDbParameter myParams;
			// OleDb binds stored-procedure parameters by position, so the Add calls below must
			// follow the procedure's parameter order.
			OleDbCommand myCommand = new OleDbCommand("InsertMetaProperty", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			OleDbParameter propidOut = myCommand.Parameters.Add("@propid", OleDbType.Integer);
			propidOut.Direction = ParameterDirection.Output;
			propidOut.Value = m_propid;

			myParams = myCommand.Parameters.Add("@objid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_object.ID;

			myParams = myCommand.Parameters.Add("@propdefid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_propdef.ID;

			myParams = myCommand.Parameters.Add("@ivalue", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_value;

			try
			{
				myCommand.ExecuteNonQuery();
				// The procedure's new row id becomes m_propid, which ADOUpdate and ADODelete later
				// use to address the row.
				m_propid = (int)propidOut.Value;
			}
			catch (Exception e)
			{
				// The error is written to the console and rethrown, and the finally block still
				// disposes the command.
				Console.WriteLine("Exception: {0} ", e);
				throw;
				// process it
			}	
			finally
			{
				myCommand.Dispose();
			}
		}

		internal override void ADOUpdate()
		{
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null) return;//fail silently

			OleDbParameter myParams;
			OleDbCommand myCommand = new OleDbCommand("UpdateMetaProperty", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			myParams = myCommand.Parameters.Add("@propid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_propid;

			myParams = myCommand.Parameters.Add("@ivalue", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_value;

			// The float and text value slots are sent as 0 and an empty string, since this
			// property carries only an integer.
			myParams = myCommand.Parameters.Add("@fvalue", OleDbType.Double);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = 0d;

			myParams = myCommand.Parameters.Add("@cvalue", OleDbType.LongVarWChar, 60000);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = "";

			try
			{
				myCommand.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e.Message);
				throw;
				// process it
			}
			finally
			{
				myCommand.Dispose();
			}
		}

		internal override void ADODelete()
		{
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null) return;//fail silently

			OleDbParameter myParams;
			OleDbCommand myCommand = new OleDbCommand("DeleteMetaProperty", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			myParams = myCommand.Parameters.Add("@propid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_propid;

			try
			{
				myCommand.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				// process it
				throw;
			}
			finally
			{
				myCommand.Dispose();
			}
		}

	}
}
