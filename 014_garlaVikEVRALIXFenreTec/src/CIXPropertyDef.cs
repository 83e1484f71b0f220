/*
 * Describes one property of a metaclass: its name, description, sequence number, type code and,
 * for reference or enum types, the related metaclass or enum type. Static helpers sort type codes
 * into value, reference and enum groups and map them to display text and to the property class
 * used for values. Instances can be cloned, compared field by field and written to or removed from
 * the database through OLE DB stored procedures. Every database call gets its connection and class
 * ID from the owner metaclass, so that must be set first.
 */
using System;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Summary description for CIXPropertyDef.
	/// </summary>
	[System.Runtime.InteropServices.Guid("0EBA7946-17CB-4ffd-9BF2-BDA12C9C3D94")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class CIXPropertyDef : IIXPropertyDef
	{
		#region internals

		/// <summary>
		/// Zero marks a definition not yet stored; Save and Insert branch on it, and ADOInsert
		/// replaces it with the ID returned by the procedure.
		/// </summary>
		internal int m_propdefid;
		internal string m_name;
		internal string m_description;
		/// <summary>
		/// Starts at -1; both insert procedures return a sequence number that overwrites this field
		/// after a successful call.
		/// </summary>
		internal int m_seqno;
		internal PropType m_proptype;
		internal IIXMetaClass m_ownerclass = null;
		internal IIXMetaClass m_relatedclass = null;
		internal IIXEnumType m_relatedenum = null;

		#endregion

		#region statics

		/// <summary>
		/// Aggregate and Associate are the two reference kinds; IsReference, Clone and ADOInsert
		/// use this test to decide whether the related class matters.
		/// </summary>
		public static bool PropertyIsReference(PropType pt)
		{
			return ((pt == PropType.PropTypeAssociate) || (pt == PropType.PropTypeAggregate));
		}

		public static bool PropertyIsEnum(PropType pt)
		{
			return (pt == PropType.PropTypeEnum);
		}

		/// <summary>
		/// Integer, Float and String count as value types; Enum, Unknown and any other code fall
		/// through to false.
		/// </summary>
		public static bool PropertyIsValue(PropType pt)
		{
			return ((pt == PropType.PropTypeFloat)
				|| (pt == PropType.PropTypeInteger)
				|| (pt == PropType.PropTypeString));
		}

		/// <summary>
		/// Maps a type code to the class that holds a value of that kind; all three value kinds
		/// share CIXValueProperty, and an unlisted code, Unknown included, yields typeof(object).
		/// </summary>
		public static System.Type CIXType(PropType pt)
		{
			switch (pt)
			{
				case PropType.PropTypeInteger	: return typeof(CIXValueProperty);
				case PropType.PropTypeFloat		: return typeof(CIXValueProperty);
				case PropType.PropTypeString	: return typeof(CIXValueProperty);
				case PropType.PropTypeAggregate	: return typeof(CIXRefProperty);
				case PropType.PropTypeAssociate	: return typeof(CIXRefProperty);
				case PropType.PropTypeEnum		: return typeof(CIXEnumProperty);
				default				: return typeof(object);
			}


		}

		/// <summary>
		/// The texts here match the cases in PropTypeFromText, so a known type survives a round
		/// trip; note the enum kind is spelled "Enumeration".
		/// </summary>
		public static string PropTypeText (PropType pt)
		{
			switch (pt)
			{
				case PropType.PropTypeInteger	: return "Integer";
				case PropType.PropTypeFloat		: return "Float";
				case PropType.PropTypeString	: return "String";
				case PropType.PropTypeAggregate	: return "Aggregate";
				case PropType.PropTypeAssociate	: return "Associate";
				case PropType.PropTypeEnum		: return "Enumeration";
				default				: return "Unknown";
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "integer" or "Enum" give PropTypeUnknown; a
		/// null string also reaches the default branch.
		/// </summary>
		public static PropType PropTypeFromText (string s)
		{
			switch (s)
			{
				case "Integer"		: return PropType.PropTypeInteger;
				case "Float"		: return PropType.PropTypeFloat;
				case "String"		: return PropType.PropTypeString;
				case "Aggregate"	: return PropType.PropTypeAggregate;
				case "Associate"	: return PropType.PropTypeAssociate;
				case "Enumeration"	: return PropType.PropTypeEnum;
				default				: return PropType.PropTypeUnknown;
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Internal, so definitions are created by other classes of this assembly for a given
		/// owner; the defaults mean unsaved (ID 0), no sequence (-1) and String type.
		/// </summary>
		internal CIXPropertyDef(IIXMetaClass cls)
		{
			m_ownerclass = cls;
			m_propdefid = 0;
			m_name = "NewProp";
			m_description = "";
			m_seqno = -1;
			m_proptype = PropType.PropTypeString;
		}

		/// <summary>
		/// Copies through the public setters, so the type is set before the related links and only
		/// the link that matches the type is carried over; a related class stored on an Integer
		/// definition, for example, is dropped.
		/// </summary>
		public IIXPropertyDef Clone ()
		{
			CIXPropertyDef newpd = new CIXPropertyDef(this.m_ownerclass);
			IIXPropertyDef ret = newpd as IIXPropertyDef;
			ret.ID = this.m_propdefid;
			ret.Name = this.m_name;
			ret.Description = this.m_description;
			ret.SeqNo = this.m_seqno;
			ret.PropertyType = this.m_proptype;
			if (ret.IsReference())
			{
				ret.RelatedMetaClass = this.m_relatedclass;
			}
			else if (ret.IsEnum())
			{
				ret.RelatedEnumType = this.m_relatedenum;
			}
			return ret;
		}

		public bool IsEqual(IIXPropertyDef ipd)
		{
			// Rejects only when this ID is nonzero and the other is zero: IDs 5 and 0 give false,
			// 0 and 7 continue, and 5 and 7 also continue to the field checks.
			if ((this.m_propdefid != ipd.ID) && (this.m_propdefid != 0) && (ipd.ID == 0))
			{
				return false;
			}
			if (this.m_name != ipd.Name)
			{
				return false;
			}
			if (this.m_description != ipd.Description)
			{
				return false;
			}
			if (this.m_seqno != ipd.SeqNo)
			{
				return false;
			}
			if (this.m_proptype != ipd.PropertyType)
			{
				return false;
			}
			// Related class and enum must both be null or both be set; when both are set, only
			// their IDs are compared, not the objects.
			if ((this.m_relatedclass == null) && (ipd.RelatedMetaClass != null))
			{
				return false;
			}
			if ((this.m_relatedclass != null) && (ipd.RelatedMetaClass == null))
			{
				return false;
			}
			if ((this.m_relatedclass != null) && (ipd.RelatedMetaClass != null) 
				&& (this.m_relatedclass.ID != ipd.RelatedMetaClass.ID))
			{
				return false;
			}
			if ((this.m_relatedenum == null) && (ipd.RelatedEnumType != null))
			{
				return false;
			}
			if ((this.m_relatedenum != null) && (ipd.RelatedEnumType == null))
			{
				return false;
			}
			if ((this.m_relatedenum != null) && (ipd.RelatedEnumType != null) 
				&& (this.m_relatedenum.ID != ipd.RelatedEnumType.ID))
			{
				return false;
			}
			return true;
		}

		public override string ToString ()
		{
			// Related enum types are not shown; the class name is appended only for Aggregate or
			// Associate, so a related class on a value type stays hidden.
			string s="PropertyDef '" + Name + "' id=" + ID + " Description="
				+ Description + " Type=" + PropertyType;
			if (m_relatedclass!=null)
			{
				if (m_proptype==PropType.PropTypeAggregate)
				{
					s+= " Aggregate class:" + m_relatedclass.Name;
				}
				else if (m_proptype==PropType.PropTypeAssociate)
				{
					s+= " Associate class: " + m_relatedclass.Name;
				}
			}
			return s;
		}
		#endregion

		#region Public properties

		public string Name
		{
			get {return m_name;}
			set 
			{
				m_name = value;
				// Spaces become underscores, so "Order Date" is stored as "Order_Date"; a null
				// value reaches Replace and throws NullReferenceException after the field was
				// already set.
				m_name = m_name.Replace(' ','_');
			}
		}

		public string Description
		{
			get {return m_description;}
			set {m_description = value;}
		}

		public int ID
		{
			get {return m_propdefid;}
			set {m_propdefid = value;}
		}

		public int SeqNo
		{
			get {return m_seqno;}
			set {m_seqno = value;}
		}

		public PropType PropertyType
		{
			get {return m_proptype;}
			set {m_proptype = value;}
		}

		/// <summary>
		/// Builds a type name from the property kind: a value kind gives its text ("Float"), a
		/// reference to a class named Order gives "CIXOrder[]", and an enum gives the enum type's
		/// name. Reference and enum kinds read the related object without a null check, so it must
		/// be set before this getter is used.
		/// </summary>
		public string ReturnType
		{
			get 
			{
				if (PropertyIsValue(m_proptype))
				{
					return PropTypeText(m_proptype);
				}
				else if (PropertyIsReference(m_proptype))
				{
					return ("CIX" + m_relatedclass.Name + "[]");
				}
				else if (PropertyIsEnum(m_proptype))
				{
					return m_relatedenum.Name;
				}
				else
				{
					return "Unknown";
				}
			}
		}

		public IIXMetaClass OwnerMetaClass
		{
			get {return m_ownerclass;}
			set {m_ownerclass = value;}
		}

		public IIXMetaClass RelatedMetaClass
		{
			get {return m_relatedclass;}
			set {m_relatedclass = value;}
		}

		public IIXEnumType RelatedEnumType
		{
			get {return m_relatedenum;}
			set {m_relatedenum = value;}
		}
		#endregion

		#region Public instance methods

		public bool IsReference()
		{
			return PropertyIsReference(this.m_proptype);
		}

		public bool IsEnum()
		{
			return PropertyIsEnum(this.m_proptype);
		}

		public bool IsValue()
		{
			return PropertyIsValue(this.m_proptype);
		}

		/// <summary>
		/// Picks the procedure by ID: zero inserts and takes a new ID from the database, any other
		/// value updates the row with that ID.
		/// </summary>
		public void Save()
		{
			if (m_propdefid == 0)
			{
				this.ADOInsert();
			}
			else
			{
				this.ADOUpdate();
			}
		}

		/// <summary>
		/// Unlike Save, a nonzero ID is inserted as given through ADOInsertId instead of updating,
		/// which allows a definition to be stored under a known ID.
		/// </summary>
		public void Insert()
		{
			if (m_propdefid == 0)
			{
				this.ADOInsert();
			}
			else
			{
				this.ADOInsertId();
			}
		}

		/// <summary>
		/// Removes the definition row first, then calls the dependent-property procedure with the
		/// same ID; errors from the second step are only written to the console.
		/// </summary>
		public void Delete()
		{
			this.ADODelete();
			this.ADODeleteDependentProperties();
		}

		public void DeleteDependentProperties()
		{
			this.ADODeleteDependentProperties();
		}
		#endregion

		#region ADO access methods

		internal void ADOInsert()
		{
			// When the owner's connection is null the method returns without touching the
			// database, so the ID stays 0 and the caller gets no signal.
			System.Data.OleDb.OleDbConnection oledbconn = m_ownerclass.Connection.Connection;
			if (oledbconn == null)
			{
				return;
			}
			System.Data.OleDb.OleDbParameter oledbParm;

			// Create our stored procedure Command
			System.Data.OleDb.OleDbCommand oledbAuthorCmd
				= new System.Data.OleDb.OleDbCommand("InsertPropertyDef", oledbconn);
			
			// Setup the command to execute a Stored Proc
			oledbAuthorCmd.CommandType = System.Data.CommandType.StoredProcedure;

			// Add the Input parameters
			System.Data.OleDb.OleDbParameter oledbPropdefIdOut = oledbAuthorCmd.Parameters.Add("@propdefid",
				System.Data.OleDb.OleDbType.Integer);
			// The procedure returns the new ID through this output parameter; the value set here
			// is just the current ID.
			oledbPropdefIdOut.Direction = System.Data.ParameterDirection.Output;
			oledbPropdefIdOut.Value = this.m_propdefid;

			oledbParm = oledbAuthorCmd.Parameters.Add("@classid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_ownerclass.ID;

			oledbParm = oledbAuthorCmd.Parameters.Add("@seqnoin",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_seqno;

			// The sequence number goes in as @seqnoin and comes back through @seqnoout, so the
			// procedure can assign or adjust it.
			System.Data.OleDb.OleDbParameter oledbSeqnoOut = oledbAuthorCmd.Parameters.Add("@seqnoout",
				System.Data.OleDb.OleDbType.Integer);
			oledbSeqnoOut.Direction = System.Data.ParameterDirection.Output;
			oledbSeqnoOut.Value = this.m_seqno;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Name",
				System.Data.OleDb.OleDbType.VarWChar,50);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_name;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Description",
				System.Data.OleDb.OleDbType.VarWChar,255);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_description;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Type",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_proptype;

			oledbParm = oledbAuthorCmd.Parameters.Add("@refid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			// A reference definition must have its related class set, or reading its ID throws;
			// every other kind sends 0 as @refid.
			if (IsReference())
			{
				oledbParm.Value = this.m_relatedclass.ID;
			}
			else
			{
				oledbParm.Value = 0;
			}

			oledbParm = oledbAuthorCmd.Parameters.Add("@enumid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			// Likewise an enum definition needs its related enum set, and other kinds send 0 as
			// @enumid.
			if (IsEnum())
			{
				oledbParm.Value = this.m_relatedenum.ID;
			}
			else
			{
				oledbParm.Value = 0;
			}
			// execute the command
			try
			{
				oledbAuthorCmd.ExecuteNonQuery();
				// Output values are read only after ExecuteNonQuery returns; the casts assume the
				// procedure filled both parameters with integers.
				this.m_seqno = (int)oledbSeqnoOut.Value;
				this.m_propdefid = (int)oledbPropdefIdOut.Value;
			}
			catch (Exception e)
			{
				// Failures are written to the console and passed on to the caller.
				Console.WriteLine("Exception: {0} ", e);
				throw;
			}
			finally
			{
				oledbAuthorCmd.Dispose();
			}
		}

		internal void ADOInsertId()
		{
			System.Data.OleDb.OleDbConnection oledbconn = m_ownerclass.Connection.Connection;
			if (oledbconn == null)
			{
				return;
			}
			System.Data.OleDb.OleDbParameter oledbParm;

			// Create our stored procedure Command
			System.Data.OleDb.OleDbCommand oledbAuthorCmd
				= new System.Data.OleDb.OleDbCommand("InsertPropertyDefId", oledbconn);
			
			// Setup the command to execute a Stored Proc
			oledbAuthorCmd.CommandType = System.Data.CommandType.StoredProcedure;

			// Add the Input parameters
			oledbParm = oledbAuthorCmd.Parameters.Add("@propdefid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_propdefid;

			oledbParm = oledbAuthorCmd.Parameters.Add("@classid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_ownerclass.ID;

			oledbParm = oledbAuthorCmd.Parameters.Add("@seqnoin",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_seqno;

			System.Data.OleDb.OleDbParameter oledbSeqnoOut = oledbAuthorCmd.Parameters.Add("@seqnoout",
				System.Data.OleDb.OleDbType.Integer);
			oledbSeqnoOut.Direction = System.Data.ParameterDirection.Output;
			oledbSeqnoOut.Value = this.m_seqno;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Name",
				System.Data.OleDb.OleDbType.VarWChar,50);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_name;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Description",
				System.Data.OleDb.OleDbType.VarWChar,255);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_description;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Type",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_proptype;

			oledbParm = oledbAuthorCmd.Parameters.Add("@refid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			if (IsReference())
			{
				oledbParm.Value = this.m_relatedclass.ID;
			}
			else
			{
				oledbParm.Value = 0;
			}

			oledbParm = oledbAuthorCmd.Parameters.Add("@enumid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			if (IsEnum())
			{
				oledbParm.Value = this.m_relatedenum.ID;
			}
			else
			{
				oledbParm.Value = 0;
			}
			// execute the command
			try
			{
				oledbAuthorCmd.ExecuteNonQuery();
				// Only the sequence number is updated here, since the ID was supplied by the
				// caller and is not returned.
				this.m_seqno = (int)oledbSeqnoOut.Value;
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				throw;
			}
			finally
			{
				oledbAuthorCmd.Dispose();
			}
		}

		internal void ADOUpdate()
		{
			System.Data.OleDb.OleDbConnection oledbconn = m_ownerclass.Connection.Connection;
			if (oledbconn == null)
			{
				return;
			}
			System.Data.OleDb.OleDbParameter oledbParm;

			// Create our stored procedure Command
			System.Data.OleDb.OleDbCommand oledbAuthorCmd
				= new System.Data.OleDb.OleDbCommand("UpdatePropertyDef", oledbconn);
			
			// Setup the command to execute a Stored Proc
			oledbAuthorCmd.CommandType = System.Data.CommandType.StoredProcedure;

			// Add the Input parameters
			oledbParm = oledbAuthorCmd.Parameters.Add("@propdefid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_propdefid;

			oledbParm = oledbAuthorCmd.Parameters.Add("@classid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_ownerclass.ID;

			oledbParm = oledbAuthorCmd.Parameters.Add("@seqno",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_seqno;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Name",
				System.Data.OleDb.OleDbType.VarWChar,50);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_name;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Description",
				System.Data.OleDb.OleDbType.VarWChar,255);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_description;

			oledbParm = oledbAuthorCmd.Parameters.Add("@Type",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_proptype;

			// This procedure names the parameter @classrefid rather than @refid, and the ID is
			// sent based on whether the link is null, not on the property type.
			oledbParm = oledbAuthorCmd.Parameters.Add("@classrefid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			if (this.m_relatedclass != null)
			{
				oledbParm.Value = this.m_relatedclass.ID;
			}
			else
			{
				oledbParm.Value = 0;
			}

			oledbParm = oledbAuthorCmd.Parameters.Add("@enumid",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			if (this.m_relatedenum != null)
			{
				oledbParm.Value = this.m_relatedenum.ID;
			}
			else
			{
				oledbParm.Value = 0;
			}
			// execute the command
			try
			{
				oledbAuthorCmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				throw;
			}
			finally
			{
				oledbAuthorCmd.Dispose();
			}
		}

		/// <summary>
		/// Deletes by ID only; with a null connection it returns silently, and with ID 0 the
		/// procedure is still called with 0.
		/// </summary>
		internal void ADODelete()
		{
			System.Data.OleDb.OleDbConnection oledbconn = m_ownerclass.Connection.Connection;
			if (oledbconn == null)
			{
				return;
			}
			System.Data.OleDb.OleDbParameter oledbParm;

			// Create our stored procedure Command
			System.Data.OleDb.OleDbCommand oledbAuthorCmd
				= new System.Data.OleDb.OleDbCommand("DeletePropertyDef", oledbconn);
			
			// Setup the command to execute a Stored Proc
			oledbAuthorCmd.CommandType = System.Data.CommandType.StoredProcedure;

			// Add the Input parameters
			oledbParm = oledbAuthorCmd.Parameters.Add("@id",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_propdefid;

			// execute the command
			try
			{
				oledbAuthorCmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				throw;
			}
			finally
			{
				oledbAuthorCmd.Dispose();
			}
		}

		/// <summary>
		/// Calls the dependent-property procedure with this definition's ID; unlike the other
		/// database methods it has no null-connection check.
		/// </summary>
		internal void ADODeleteDependentProperties()
		{
			System.Data.OleDb.OleDbConnection oledbconn = m_ownerclass.Connection.Connection;
			System.Data.OleDb.OleDbParameter oledbParm;

			// Create our stored procedure Command
			System.Data.OleDb.OleDbCommand oledbAuthorCmd
				= new System.Data.OleDb.OleDbCommand("DeleteDependentPRoperties", oledbconn);
			
			// Setup the command to execute a Stored Proc
			oledbAuthorCmd.CommandType = System.Data.CommandType.StoredProcedure;

			// Add the Input parameters
			oledbParm = oledbAuthorCmd.Parameters.Add("@id",
				System.Data.OleDb.OleDbType.Integer);
			oledbParm.Direction = System.Data.ParameterDirection.Input;
			oledbParm.Value = this.m_propdefid;

			// execute the command
			try
			{
				oledbAuthorCmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				// The exception is written to the console but not rethrown, so Delete and
				// DeleteDependentProperties return normally even when this procedure fails.
				Console.WriteLine("Exception: {0} ", e);
			}
			// Disposal happens after the try block and is reached on success and after a caught
			// failure.
			oledbAuthorCmd.Dispose();		
		}
		#endregion

	}
}
