/*
 * Holds a plain integer, float or string value of a meta object and stores it through the
 * InsertMetaProperty, UpdateMetaProperty and DeleteMetaProperty stored procedures. The table has
 * one column per value type: only the column that matches the property type carries the value, and
 * the other two get fixed fillers. The reference operations do nothing or return empty results. A
 * missing owner connection makes every database method return without doing anything.
 */
using System;
using System.Xml;
using System.Data;
using System.Data.OleDb;

namespace garlaVik.EVRALIX.FenreTec
{


	internal class CIXValueProperty : CIXMetaProperty
	{
		internal object m_value;

		internal CIXValueProperty(IIXMetaObject obj,IIXPropertyDef ipd) :base(obj , ipd)
		{
			// The start value matches the property type: "" for string, 0.0 for float, 0 for
			// integer. Other types leave m_value null.
			switch(ipd.PropertyType )
			{
				case (PropType.PropTypeString):
					m_value = "";
					break;
				case (PropType.PropTypeFloat):
					m_value = (double) 0 ;
					break;
				case (PropType.PropTypeInteger):
					m_value = (int) 0 ;
					break;
				default:
					break;
			}

		}

		public override IIXMetaObject FindRef(string name)
		{
			return null;
		}
		public override void LoadRef(IIXMetaObject oto,int seqno)
		{
			// should never be called for value properties
		}
		public override void AddRef(IIXMetaObject oto,int seqno)
		{
			// obj insertion should never go to value properties
		}

		public override void RemoveRef(int seqno)
		{
			// do nothing
		}
		
		public override int[] GetRefIds()
		{
			return new int[0];
		}

		public override IIXMetaObject[] GetRefObjects()
		{
			return new IIXMetaObject[0];
		}

		public override IIXMetaObject GetRefObject(int seqno)
		{
			return null;
		}

		public override string ToString()
		{
			return m_object.Name+"."+m_propdef.Name+"="+m_value;
		}

		public override void WriteXml(XmlTextWriter wr,string access,bool accept)
		{
			// The value goes out as an attribute named after the property definition, in its
			// ToString form.
			wr.WriteAttributeString(m_propdef.Name,m_value.ToString());
		}
		public override string RefList
		{
			get {return "";}
			set {}
		}
		public override object Value
		{
			set {m_value=value;}
			get {return m_value;}
		}
		/// <summary>
		/// A null connection returns quietly and keeps m_propid at 0, so the next Save tries an
		/// insert again.
		/// </summary>
		internal override void ADOInsert()
		{
			OleDbConnection cn=m_object.Connection.Connection;
			if (cn==null)
			{
				return;
			}

			OleDbParameter adparam;
			OleDbParameter idparam;
			OleDbCommand cmd=new OleDbCommand("InsertMetaProperty",cn);
			cmd.CommandType=CommandType.StoredProcedure;

			// The database fills this output parameter with the new property id, which is read
			// back after the call.
			idparam = cmd.Parameters.Add("@propid",OleDbType.Integer);
			idparam.Direction = ParameterDirection.Output;
			idparam.Value = 0;

			adparam = cmd.Parameters.Add("@objid",OleDbType.Integer);
			adparam.Direction = ParameterDirection.Input;
			adparam.Value = m_object.ID;

			adparam = cmd.Parameters.Add("@propdefid",OleDbType.Integer);
			adparam.Direction = ParameterDirection.Input;
			adparam.Value = m_propdef.ID;

			adparam = cmd.Parameters.Add("@ivalue",OleDbType.Integer);
			adparam.Direction = ParameterDirection.Input;
			// The unboxing cast needs Value to hold an int for integer properties (and a double
			// for float ones below); any other boxed type throws InvalidCastException.
			adparam.Value = (m_propdef.PropertyType==PropType.PropTypeInteger)?(int)m_value:0;

			adparam = cmd.Parameters.Add("@fvalue",OleDbType.Double);
			adparam.Direction = ParameterDirection.Input;
			adparam.Value = (m_propdef.PropertyType==PropType.PropTypeFloat)?(double)m_value:(double)0;

			// String values go to a wide long-text parameter sized 60000; non-string properties
			// write "?" here on insert.
			adparam = cmd.Parameters.Add("@cvalue",OleDbType.LongVarWChar,60000);
			adparam.Direction = ParameterDirection.Input;
			adparam.Value = (m_propdef.PropertyType==PropType.PropTypeString)?(string)m_value:"?";
			try
			{
				cmd.ExecuteNonQuery();
				m_propid = (int)idparam.Value;
			}
			catch(Exception exp)	
			{
				Console.WriteLine("Exception: {0} ",exp.Message);
				// The error is printed and then rethrown, so m_propid stays 0 and the caller sees
				// the failure.
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		}
		/// <summary>
		/// Updates only the three value columns of the row found by m_propid; the owner and
		/// definition ids are not sent. Non-string properties write "" to cvalue here.
		/// </summary>
		internal override void ADOUpdate()
		{
			OleDbConnection cn=m_object.Connection.Connection;
			if (cn==null)
			{
				return;
			}

				OleDbParameter adparam;
				OleDbCommand cmd=new OleDbCommand("UpdateMetaProperty",cn);
				cmd.CommandType=CommandType.StoredProcedure;

				adparam = cmd.Parameters.Add("@propid",OleDbType.Integer);
				adparam.Direction = ParameterDirection.Input;
				adparam.Value = m_propid;

				adparam = cmd.Parameters.Add("@ivalue",OleDbType.Integer);
				adparam.Direction = ParameterDirection.Input;
				adparam.Value = (m_propdef.PropertyType==PropType.PropTypeInteger)?(int)m_value:0;

				adparam = cmd.Parameters.Add("@fvalue",OleDbType.Double);
				adparam.Direction = ParameterDirection.Input;
				adparam.Value  = (m_propdef.PropertyType==PropType.PropTypeFloat)?(double)m_value:(double)0;

				adparam = cmd.Parameters.Add("@cvalue",OleDbType.LongVarWChar,60000);
				adparam.Direction = ParameterDirection.Input;
				adparam.Value = (m_propdef.PropertyType==PropType.PropTypeString)?(string)m_value:"";

				try
				{
					cmd.ExecuteNonQuery();
				}
				catch(Exception exp)	
				{
					Console.WriteLine("Exception: {0} ",exp.Message);
					throw;
				}
				finally
				{
					cmd.Dispose();
				}
		}
		/// <summary>
		/// Deletes the row by m_propid; errors are printed and rethrown.
		/// </summary>
		internal override void ADODelete()
		{
			OleDbConnection cn=m_object.Connection.Connection;
			if (cn==null)
			{
				return;
			}

			OleDbParameter adparam;
			OleDbCommand cmd=new OleDbCommand("DeleteMetaProperty",cn);
			cmd.CommandType=CommandType.StoredProcedure;

			adparam = cmd.Parameters.Add("@propid",OleDbType.Integer);
			adparam.Direction = ParameterDirection.Input;
			adparam.Value = m_propid;

			try
			{
				cmd.ExecuteNonQuery();
			}

			catch(Exception exp)	
			{
				Console.WriteLine("Exception: {0} ",exp);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		}
	}
}
