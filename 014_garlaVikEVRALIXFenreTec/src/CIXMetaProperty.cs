/*
 * Base for a single property instance attached to a meta object. Subclasses supply the value or
 * reference behaviour and the three database operations, and Save chooses between them: an id of 0
 * means the property is not yet stored and is inserted, any other id is updated. The owner's
 * prefix and namespace are copied when the property is created.
 */
using System.Xml;
using System.Data.OleDb;  



namespace garlaVik.EVRALIX.FenreTec
{
	internal abstract class CIXMetaProperty : IIXMetaProperty
	{
		/// <summary>
		/// Stays 0 until an insert stores the id the database returns; Save relies on this.
		/// </summary>
		internal        int                 m_propid;
		internal        IIXMetaObject       m_object;
		internal        IIXPropertyDef      m_propdef;

		/// <summary>
		/// Starts at -1, and nothing in this class changes it.
		/// </summary>
		internal        int                 m_seqno;

		internal        string              m_prefix;
		internal        string              m_namespace;

		internal CIXMetaProperty(IIXMetaObject obj,IIXPropertyDef  prop)
		{
			m_object = obj;
			m_propdef = prop;
			m_propid = 0;
			m_seqno=-1;

			m_prefix = obj.Prefix;
			m_namespace = obj.MetaNamespace;
		}
		/// <summary>
		/// Leaves owner, definition, prefix and namespace unset.
		/// </summary>
		internal CIXMetaProperty()
		{
			m_propid = 0;
			m_seqno=-1;
		}


		#region Methods of IIXMetaProperty
			public       IIXMetaObject       Owner
			{
				get {return m_object; }
			}

			public       int                 ID
			{
				set {  m_propid=value;	}
				get {  return m_propid; }
			}
			public       int                 SeqNo
			{
				get {   return m_seqno; }
			}


			public       IIXPropertyDef      PropertyDef
			{
				get {   return m_propdef; }
				set {	m_propdef=value; }
			}


			public abstract string RefList
				{
					get ;
					set ;
				}


			public abstract void WriteXml(XmlTextWriter wr,string access,bool accept);
			public abstract object Value
				{
					get ;
					set ;
				}

			public override string ToString()
			{
				return "Property: "+m_propdef.Name;
			}


			public void Save()
			{
				if (m_propid==0)		// new property
				{
					ADOInsert();
				}
				else 
				{
					ADOUpdate();
				}
			}

			public abstract IIXMetaObject FindRef(string name);
			public abstract void LoadRef(IIXMetaObject oto,int seqno);
			public abstract void AddRef(IIXMetaObject oto,int seqno);
			public abstract void RemoveRef(int seqno);

			/// <summary>
			/// Removes the row only; m_propid keeps its value afterwards.
			/// </summary>
			public void Delete()
			{
				ADODelete();
			}

			public abstract int[] GetRefIds();
			public abstract IIXMetaObject[] GetRefObjects();

			public abstract IIXMetaObject GetRefObject(int seqno);


		#endregion

		#region ADO database insert and delete abstract methods

		internal abstract void ADOInsert();
		internal abstract void ADOUpdate();
		internal abstract void ADODelete();
		#endregion

	}
}
