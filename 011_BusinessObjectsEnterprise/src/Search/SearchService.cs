/*
 * Client for a remote search service: it connects through a managed service proxy, builds command
 * objects, sends their text and returns the parsed reply. Each search overload fills an
 * ExecuteSearchCommand with its own fixed paging and instance values. The SearchResult overloads
 * also decode the reply into info objects, using the session and plugin manager set up by init.
 * Indexing and document creation follow the same path: create, fill, send, parse.
 */
using System;

using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Security;
using BusinessObjects.Enterprise.Framework;
using BusinessObjects.Enterprise.Framework.Internal;
using BusinessObjects.Enterprise.Plugin;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using BusinessObjects.Enterprise.OcaFramework.Oca.OCAsearch;
using BusinessObjects.Enterprise.OccaManager.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Exception;
using log4net;

namespace BusinessObjects.Enterprise.Search
{
public class SearchService : ISearchService
{
	
	/// <summary>
	/// Supplies the stub helper that the managed service uses to narrow remote references to the
	/// search interface.
	/// </summary>
	private class SearchEngineHelperFactory : IHelperFactory
	{
		public virtual IStubHelper makeHelper()
		{
			return new idmHelper();
		}

		private class idmHelper : AbstractStubHelper
		{
			public override object narrow(BusinessObjects.ThirdParty.OMG.CORBA.Object @object)
			{
				return ISearchHelper.narrow(@object);
			}

			public override bool isStateful()
			{
				return true;
			}

			public override bool isRecoverable(System.Exception t)
			{
				// A remote object that no longer exists is reported as not recoverable; every
				// other exception follows the base rule.
				if (t is BusinessObjects.ThirdParty.OMG.CORBA.OBJECT_NOT_EXIST) return false;
				return base.isRecoverable(t);
			}

			public override void release(object @object)
			{
				
			}
		}
	}

	private static readonly IHelperFactory s_helperFactory = new SearchEngineHelperFactory();
	private IPluginMgr m_pluginMgr;
	private ISecuritySession m_session;
	private IEnterpriseSession session;
	private IManagedService m_handler;
	private ISearchOperations m_stub;

	
	/// <summary>
	/// Created in init and read by every command method to build its request.
	/// </summary>
	internal CommandFactory factory;


	
	internal SearchService(string svr, ISecuritySession session)
	{
		try
		{	
			init(svr, session);
		}
		catch (OCAFrameworkException e)
		{
			// Framework failures during setup reach the caller as SDKException.
			throw BusinessObjects.Enterprise.Exception.SDKException.map(e);
		}
	}


	public static ISearchService GetService(IEnterpriseSession session)
	{
		try{
			// A null session gives a null service; otherwise the session must also implement
			// IEnterpriseSessionSecurity or the cast throws.
			if (session == null)
				return null;
			SearchServiceFactory ssf = new SearchServiceFactory();
			return (SearchService) ssf.MakeOcca(session.CmsName, ((IEnterpriseSessionSecurity) session).SecuritySession);
		}
		catch (OCAFrameworkException e)
		{	
			throw e;
		}
		catch (SDKException e)
		{	
			throw e;
		}
	}


	/// <summary>
	/// Gets a ISearchService instance.
	/// </summary>
	/// <param name="CMSName">The CMS name</param>
	/// <param name="sessionURI">The session URI</param>
	/// <param name="token">The logon token</param>
	/// <returns></returns>
	public static ISearchService GetService(string CMSName, string sessionURI, string token, string clusterName)
	{
		try
		{
			// Builds a security session from the name, URI, token and cluster, then connects
			// through the same factory path as the session overload.
			ISecuritySession ss = SecurityFactory.Factory.makeSecuritySession(CMSName, sessionURI, token, clusterName);
			SearchServiceFactory ssf = new SearchServiceFactory();
			return (SearchService) ssf.MakeOcca(CMSName, ss);
		}
		catch (OCAFrameworkException e)
		{	
			throw e;
		}
		catch (SDKException e)
		{	
			throw e;
		}
	}


	public virtual String index()
	{
		try{		
			return  index(false);
		}
		catch (SDKException e)
		{
			throw e;
		}
	}

	public virtual String index(bool asynchronous)
	{
		try {
			MakeIndexCommand request = (MakeIndexCommand) factory.createCommand(MakeIndexCommand.id);
			request.asynchronous = asynchronous;
			// The command's ToString text is what gets sent, and the reply is passed through
			// CommandFactory.parserResult.
			String reply = executeRequest(request.ToString());
			return CommandFactory.parserResult(reply);
		}
		catch (SDKException e)
		{
			throw e;
		}
	}


	/// <summary>
	/// Fills an ExecuteSearchCommand from the arguments and the options and returns the parsed
	/// reply text; begin is always 0.
	/// </summary>
	private String search(String query, String[] categories, String format, int page, int pageSize, float pageFactor, SearchOptions options)
	{		
		ExecuteSearchCommand request = (ExecuteSearchCommand) factory.createCommand(ExecuteSearchCommand.id);

		request.queryString = query;		
		request.format = format;

		request.categories = categories;

		request.begin = 0;
		request.page = page;
		request.pageSize = pageSize;
				
		// A null options value behaves like defaultSearchOptions, giving maxInstances 5 and no
		// qualifiers.
		if (options == null)
		{
			options = defaultSearchOptions();
		}

		request.maxInstances = options.MaxInstances;
		request.qualifiers = options.qualifiers();

		String reply = executeRequest(request.ToString());
		return CommandFactory.parserResult(reply);
	}


	public SearchOptions defaultSearchOptions()
	{
		return new SearchOptions(this);
	}


	public virtual String search(string query, string[] categories, string format, int page, int pageSize, float pageFactor)
	{
		try {
			
			ExecuteSearchCommand request = (ExecuteSearchCommand) factory.createCommand(ExecuteSearchCommand.id);

			request.queryString = query;		
			request.format = format;

			request.categories = categories;

			request.begin = 0;
			request.page = page;
			request.pageSize = pageSize;
			// No qualifiers are set here, and the instance limit is fixed at 5.
			request.maxInstances = 5;
			
			String reply = executeRequest(request.ToString());
			return CommandFactory.parserResult(reply);
		}
		catch (SDKException e)
		{
			throw e;
		}
	}


	public virtual string search(string query, string format)
	{
		try
		{
			// Delegates to the begin/nb overload with no categories, begin 0 and nb 0, so the
			// request asks for page 0 with 50 per page.
			return search(query, new string[0], format, 0, 0);
		}
		catch (SDKException e)
		{
			throw e;
		}
	}


	public virtual String search(string query, string[] categories, string format, int begin, int nb)
	{
		try {
			
			ExecuteSearchCommand request = (ExecuteSearchCommand) factory.createCommand(ExecuteSearchCommand.id);

			request.queryString = query;		
			request.format = format;

			request.categories = categories;

			request.begin = begin;
			// nb is sent as the page number, and the page size is fixed at 50.
			request.page = nb;
			request.pageSize = 50;
			request.maxInstances = 5;
			
			String reply = executeRequest(request.ToString());
			return CommandFactory.parserResult(reply);
		}
		catch (SDKException e)
		{
			throw e;
		}
	}




	public virtual SearchResult search(string query, string[] categories)
	{
		try {

			ExecuteSearchCommand request = (ExecuteSearchCommand) factory.createCommand(ExecuteSearchCommand.id);

			request.queryString = query;		
			// A null category list is sent as an empty array.
			request.categories = categories != null ? categories : new string[0];

			// An empty format and the first page of 50 are requested.
			request.format = "";
			request.begin = 0;
			request.page = 0;
			request.pageSize = 50;
			request.maxInstances = 5;
			
			String reply = executeRequest(request.ToString());
			// Decoded with SearchResult.fromXML, which returns null on failure.
			return SearchResult.fromXML(m_session, m_pluginMgr, CommandFactory.parserResult(reply));
		}
		catch (SDKException e)
		{
			throw e;
		}
	}


	public SearchResult search(string query, string[] categories, int page, int pageSize, float pageFactor)
	{
		try {
			// Uses fresh default options, so at most 5 instances and no qualifiers.
			return search(query, categories, page, pageSize, pageFactor, defaultSearchOptions());
		}
		catch (SDKException e)
		{
			throw e;
		}
	}


	public SearchResult search(string query, string[] categories, int page, int pageSize, float pageFactor, SearchOptions options)
	{
		try {
			String reply = search(query, categories, "", page, pageSize, pageFactor, options);
			// The reply is parsed by the private search and then decoded; a decoding failure
			// yields null instead of an exception.
			return SearchResult.fromXML(m_session, m_pluginMgr, reply);
		}
		catch (SDKException e)
		{
			throw e;
		}
	}

	
	/// <summary>
	/// Order matters: the managed service handler must exist before the proxy stub wraps it, and
	/// the plugin manager is created last for use when results are decoded.
	/// </summary>
	private void init(string svr, ISecuritySession session)
	{
		try {
			
			m_session =session;			
			// Opens the managed service for the given server with the session's user URI and logon
			// token, passing the helper factory above.
			m_handler = ServiceMgrFactory.ServiceMgr.getManagedService("NO_ID", "PlatformSearchServiceOCA", new ServerSpec(svr, "pjs", session.APSName, session.ClusterName), session.UserUri, session.LogonToken, s_helperFactory);
			m_stub =new _ISearchProxy((IProxyHandler) m_handler);

			// Commands created by this factory carry the session's logon token.
			factory = new ClientCommandFactory(session.LogonToken);
			m_pluginMgr = (IPluginMgr) OCCAMgrFactory.OCCAMgr.getOCCAFactory("PluginDistribution").MakeOcca(svr, session);
		}
		catch (OCAFrameworkException e)
		{
			throw e;
		}
		catch (SDKException e)
		{
			throw e;
		}
	}


	/// <summary>
	/// Remote invocation failures are logged and rethrown to the caller.
	/// </summary>
	private string executeRequest(string request)
	{
		string s = null;
		try {
			s = m_stub.executeRequest(request);
		}
		catch (RemoteMethodInvocationException e) { Console.Error.WriteLine(e); throw; }
		// The raw reply is returned unparsed; every caller runs it through
		// CommandFactory.parserResult.
		return s;
	}


	public string CreateDocument( CreateDocumentRequest request )
	{
		try{
			// Copies the universe CUID, title, run and drill flags and the three object lists from
			// the request into a CreateDocumentCommand before sending it.
			CreateDocumentCommand CreateDocumentCommand = (CreateDocumentCommand) factory.createCommand(CreateDocumentCommand.id);
			CreateDocumentCommand.m_cuid = request.UniverseCUID;
			CreateDocumentCommand.m_title = request.Title;
			CreateDocumentCommand.m_autorun = request.AutoRun;
			CreateDocumentCommand.m_autodrill = request.AutoDrill ;
			CreateDocumentCommand.m_resultObjects = request.m_resultObjects;
			CreateDocumentCommand.m_filterObjects = request.m_filterObjects;
			CreateDocumentCommand.m_filterValuesObjects = request.m_filterValuesObjects;
			String reply = executeRequest(CreateDocumentCommand.ToString());
			return CommandFactory.parserResult(reply);
		}
		catch (SDKException e)
		{	
			throw e;
		}
	}

	public CreateDocumentRequest NewCreateDocumentRequest()
	{
		try{
			// The new request receives this service.
			return new CreateDocumentRequest( this );
		}
		catch (SDKException e)
		{	
			throw e;
		}
	}


	public string ServerName
	{
		get
		{
			// Reads the server name from the managed service handler; null if no handler is set.
			if (m_handler != null) return m_handler.getSvr().Name;
			return null;
		}
	}
}
}
