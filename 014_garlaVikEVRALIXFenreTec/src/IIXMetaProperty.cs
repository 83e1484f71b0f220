/*
 * COM-visible contract for one property value on an object, tied to its definition and owner. It
 * holds either a plain value or a list of references addressed by sequence number, and it can
 * write itself as XML and persist itself.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ComVisible(true), Guid("F4C0F608-0505-4254-B368-8FA3566AB370")]
	#region IIXMetaProperty : Interface

	public interface IIXMetaProperty
	{
		#region
		int					ID{get; set;}
		#endregion Value Data Members

		#region MetaProperty Relationships
		IIXPropertyDef	PropertyDef{get; set;}
		IIXMetaObject	Owner{get; }
		int				SeqNo{get; }
		/// <summary>
		/// Reference targets are also exposed as a list in text form, besides the id and object
		/// accessors below.
		/// </summary>
		string			RefList{get; set;}
		#endregion

		#region MetaProperty Try Value Accessor
		/// <summary>
		/// Typed as object so that integer, float, string and enum values can share one accessor.
		/// </summary>
		object			Value{get; set;}
		#endregion

		#region MetaProperty References methods
		void			LoadRef(IIXMetaObject oto, int seqno);
		void			AddRef(IIXMetaObject oto, int seqno);
		void			RemoveRef(int seqno);
		IIXMetaObject	FindRef(string name);
		int[]				GetRefIds();
		IIXMetaObject[]		GetRefObjects();
		IIXMetaObject		GetRefObject(int seqno);
		#endregion MetaProperty References methods

		string ToString();
		#region Import & Export 
		/// <summary>
		/// Takes an access string together with an accept flag.
		/// </summary>
		void	WriteXml(XmlTextWriter wr, string access, bool accept);
		#endregion Import & Export 
		#region MetaProperty SqlClient methods
		void	Save();
		void	Delete();
		#endregion MetaProperty SqlClient methods
	}

	#endregion IIXMetaProperty : Interface


}
