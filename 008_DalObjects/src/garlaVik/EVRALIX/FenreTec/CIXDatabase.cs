/*
 * Wraps a meta-object of type "Database" and reads or writes its Tables, Server, Provider,
 * Identifier, User and Password properties through m_imo. The property definition ids are looked
 * up by name and kept in static fields, so each constructor or Init call overwrites them for all
 * instances.
 */
using System;
using System.Runtime.InteropServices;
using garlaVik.EVRALIX.FenreTec;

namespace garlaVik.EVRALIX.FenreTec
{
	[GuidAttribute("a656b3c2-044d-4cd8-ae49-3ea58e9724f8")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class CIXDatabase : garlaVik.EVRALIX.FenreTec.CIXMetaBase
	{

		private static int p_Tables;
		private static int p_Server;
		private static int p_Provider;
		private static int p_Identifier;
		private static int p_User;
		private static int p_Password;


		public CIXDatabase(IIXMetaObjectStore ios) : base(ios, "Database")
		{			
			p_Tables   =GetPropertyId("Tables");	
			p_Server  =GetPropertyId("Server");	
			p_Provider  =GetPropertyId("Provider");	
			p_Identifier  =GetPropertyId("Identifier");	
			p_User  =GetPropertyId("User");	
			p_Password  =GetPropertyId("Password");	
		}
	

		/// <summary>
		/// Leaves the static ids as they are; Init sets them.
		/// </summary>
		public CIXDatabase()
		{
	}
	

		public virtual int[] Tables
		{
			get {return m_imo.GetRefIds(p_Tables);}		
		}	

		public virtual System.String Server
		{
			get {return  (System.String )m_imo.FindPropertyByDefId(p_Server).Value;}		
			set {m_imo.FindPropertyByDefId (p_Server).Value = value as object;}	
		}	

		public virtual System.String Provider
		{
			get {return  (System.String )m_imo.FindPropertyByDefId(p_Provider).Value;}		
			set {m_imo.FindPropertyByDefId (p_Provider).Value = value as object;}	
		}	

		public virtual System.String Identifier
		{
			get {return  (System.String )m_imo.FindPropertyByDefId(p_Identifier).Value;}		
			set {m_imo.FindPropertyByDefId (p_Identifier).Value = value as object;}	
		}	

		public virtual System.String User
		{
			get {return  (System.String )m_imo.FindPropertyByDefId(p_User).Value;}		
			set {m_imo.FindPropertyByDefId (p_User).Value = value as object;}	
		}	

		/// <summary>
		/// Stored passwords prefixed with a tab are encrypted with EasyEncrypt; the getter strips
		/// the tab and decrypts, and returns any other value unchanged.
		/// </summary>
		public virtual System.String Password
		{
			get 
			{
				string sPassword = (System.String )m_imo.FindPropertyByDefId(p_Password).Value;
				if (sPassword.StartsWith("\t"))
				{
					sPassword = DalObjects.IXDal.EasyDecrypt(sPassword.Substring(1));
				}
				return sPassword;
			}		
			set 
			{
				// A value already starting with a tab is stored as is, so an encrypted value read
				// back raw is not encrypted twice.
				if (value.StartsWith("\t"))
					m_imo.FindPropertyByDefId (p_Password).Value = value as object;
				else
					m_imo.FindPropertyByDefId (p_Password).Value = "\t" + (DalObjects.IXDal.EasyEncrypt(value)) as object;
			}	
		}	

		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios, "Database");			
			p_Tables   =GetPropertyId("Tables");	
			p_Server  =GetPropertyId("Server");	
			p_Provider  =GetPropertyId("Provider");	
			p_Identifier  =GetPropertyId("Identifier");	
			p_User  =GetPropertyId("User");	
			p_Password  =GetPropertyId("Password");	
		}
	}
}
