/*
 * Creates SearchService instances for a server name and security session, and offers a shared
 * instance of itself through the Factory property.
 */
using System;
using BusinessObjects.Enterprise.OccaManager.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Exception;

namespace BusinessObjects.Enterprise.Search
{
public class SearchServiceFactory : IOccaFactory
{
	private static readonly object lock_Renamed = new object();
	public SearchServiceFactory() {}
		
	private static SearchServiceFactory singleton;
	
	public static SearchServiceFactory Factory
	{ 
		get
		{
			// The lock makes lazy creation of the shared factory happen once, even when several
			// threads ask at the same time.
			lock(lock_Renamed)
			{
				if (singleton == null) {
					singleton = new SearchServiceFactory();
				}
				return singleton;
			}
		}
	}

	public virtual System.Object MakeOcca(System.String svr, BusinessObjects.Enterprise.Security.Internal.ISecuritySession session)
	{
		try {
			System.Object retval = null;
			retval = new SearchService(svr, session);
			return (System.Object) retval;
		}
		catch (SDKException e)
		{	
			throw e;
		}
	}
}
}
