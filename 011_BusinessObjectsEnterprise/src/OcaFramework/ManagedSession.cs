using System;
using System.Collections;
using System.Threading;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.Lib.Collections;
using BusinessObjects.Enterprise.Lib.Holder;

namespace BusinessObjects.Enterprise.OcaFramework
{
	using Exception = System.Exception;

    /// <summary>
    /// Represents connection between OCA and CMS/AUS instance or more precisly
    /// between a token and security endpoints in serverGroup. Serves as a service locator
    /// - mapping {service protocol, server} to {managed service}.
    /// </summary>
	internal class ManagedSession 
	{
		private const int OK = 1;
		private const int INVALID = 2;
		private const int EXPIRED = 3;
		private const int LOGGED_OFF = 4;
		private const int NUM_RECONNECT_RETRIES = 5;
		private const String FAILEDOVER_CMS_STARTID = "try <";
		private const String FAILEDOVER_CMS_ENDID = ">";
		private const int UNPREFERRED = 2;

		// the read/write lock for this ManagedSession
		private ReaderWriterLock m_rwlock;

		// holds the references to the ServerMgr and the ManagedSessions container
		private readonly ServiceMgr m_mgr;
		private readonly ManagedSessions m_sessions;
		
		// the state of this session, has to be OK to be used
		private int m_state;
		
		// the name of the APS in this session
		private string m_aps;

		// the uri used by this server
		private string m_uri;
		
		// the server specificatin
		private string m_token;

		// the map of ServiceKey->ManagedService's
		private IDictionary m_services;

		// the last generated id
		private int m_lastID;

		// the logger
        private static readonly ILogger LOG = LoggerManager.GetLogger(typeof (ManagedSession).FullName);

		/// <summary>
		/// Equals 5, the length of "try &lt;".
		/// </summary>
		private int FAILEDOVER_CMS_STARTID_LENGTH = FAILEDOVER_CMS_STARTID.Length;

		public string Cms {
			get { return this.m_aps; }
		}

		public string Uri {
			get { return this.m_uri; }
		}

		public string Token {
			get { return this.m_token; }
		}

		// true if the session is expired
		public bool Expired {
			get
			{
				return m_state == EXPIRED;
			}
		}
			
		// true if the session is logged off (not accessable anymore)
		public bool LoggedOff {
			get { return m_state == LOGGED_OFF ; }
		}

		// true if the session is valid and may be used for making calls to any server in a token
		internal virtual bool Valid {
			get { return m_state == OK; }
		}
		
		/// <summary>
		/// Creates a session for a given aps (obviously an exiting aps) and uri. This serves as a pass-through mechanism
		/// if ZB is disabled or for the sessions on which Logoff has been called. In both cases LB should not attempted.
		/// </summary>
		/// <param name="mgr"></param>
		/// <param name="sessions"></param>
		/// <param name="aps"></param>
		/// <param name="uri"></param>
		/// <param name="token"></param>
		internal ManagedSession(ServiceMgr mgr, ManagedSessions sessions, string aps, string uri, string token)
		{
			this.m_mgr = mgr;
			this.m_sessions = sessions;
			this.m_aps = aps;
			this.m_uri = uri;
			this.m_token = token;
			this.m_state = OK;
			this.m_services = new Hashtable();
			this.m_rwlock = new ReaderWriterLock();
		}
		
		/// <summary>
		/// Gets the service with a given service protocol on a given server.
		/// It will return not only a running service, but also a suspended one, (to be resumed), 
		/// as well as one that will complain from the original exception (CORBA exception,fault,etc).
		/// </summary>
		/// <param name="id">the service id</param>
		/// <param name="svc">the service protocol</param>
		/// <param name="spec">server specification</param>
		/// <param name="helper">this helper will create a new helper per a new service</param>
		/// <returns>fresh ManagedService</returns>
		public ManagedService GetService(string id, string svc, ServerSpec spec, IHelperFactory helper)
		{
			// Runs before any lookup, so a logged-off session throws before anything else happens.
			validate();

			// only one thread should succeed doing desparate fail-over
			if (m_sessions.canRedirectServer(spec) && "LB_ID".Equals(id))
			{
				redirectServer(spec);
			}

			// ok, first attempt get request with a read-lock
			ManagedService manService = null;
			// "NEW_ID" always creates a fresh service under a generated id "und:0", "und:1", and
			// so on. m_lastID is incremented under the writer lock so that concurrent callers
			// never get the same id.
			if ("NEW_ID".Equals(id))
			{
				LockModify();
				try 
				{
					id = "und:" + (m_lastID++);
					return newService(spec, id, svc, helper);
				} 
				finally 
				{
					ReleaseLock();
				}
			}

			string serverName = spec.Name;
			
			// Double-checked lookup. The read lock serves the common cached case, and on a miss
			// the lookup is repeated under the writer lock because another thread may have added
			// the service in between.
			LockRead();
			try
			{
				// return if exists 
				manService = getService(id, svc, serverName, spec.Group, spec.GroupMode);
			}
			finally
			{
				ReleaseLock();
			}
			
			if (manService != null)
			{
				return manService;
			}
			
			LockModify();
			try
			{
				// no luck upgrade and try again
				manService = getService(id, svc, serverName, spec.Group, spec.GroupMode);
				if (manService != null)
				{
					return manService;
				}

				// get the service and store it in the map
				manService = newService(spec, id, svc, helper);
			}
			finally
			{
				ReleaseLock();
			}

			LOG.AssertNotNull(manService, "service");

			return manService;
		}

		/// <summary>
		/// An expired session is simply marked OK again here; the actual reconnect happens later,
		/// when a server is found invalid. A logged-off session cannot be revived.
		/// </summary>
		private void validate() 
		{
			LockRead();
			try 
			{
				// Session has logged off
				if (LoggedOff)
				{
					throw new OCAFrameworkException.LogonFailoverException(m_aps, null);
				}
			
				if (!Expired) 
				{
					return;
				}
			}
			finally
			{
				ReleaseLock();
			}

			// acquire the writers lock and try to validate session
			LockModify();
			try 
			{
				m_state = OK;
			}
			finally 
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Redirect desparately the incoming servant spec
		/// </summary>
		/// <param name="spec"></param>
		private void redirectServer(ServerSpec spec) 
		{
			// The first redirect attempt runs without a lock. Only the fallback, which may rewrite
			// m_aps through ensureAPS, runs under the writer lock.
			try 
			{
				m_mgr.redirectServer(spec, m_uri);
				m_sessions.setServerRedirected(true);
			}
			catch (OCAFrameworkException e) 
			{
				// best effort 
				if (!"aps".Equals(spec.Kind)) 
				{
					LockModify();
					try 
					{
						try 
						{
							if (!m_aps.Equals(spec.APS) && m_state == OK) 
							{
								spec.APS = m_aps;
								m_mgr.redirectServer(spec, m_uri);
							} 
							else 
							{
								ensureAPS(spec);
								spec.APS = m_aps;
								m_mgr.redirectServer(spec, m_uri);
							}

							m_sessions.setServerRedirected(true);
						} 
						catch (OCAFrameworkException e2) 
						{
							LOG.Warn("(redirectServer:316): best effort", e2);
							throw e2;
						}
					}
					finally 
					{
						ReleaseLock();
					}
				} 
				else 
				{
					// this will happen only if all the CMSes dies
					// ignore since it is best effort
					LOG.Warn("(redirectServer:322): this will happen only if all the CMSes dies. Ignore since it is best effort", e);
				}
			} 
		}

		/// <summary>
		/// Ensure the APS is valid - cannot be called in LOCK.read mode
		/// </summary>
		/// <param name="spec"></param>
		private void ensureAPS(ServerSpec spec) 
		{
			// Must run under the writer lock, because it may change m_aps and m_state and rekey
			// the service map.
			ServerSpec aps = new ServerSpec(spec.APS, "aps", spec.APS, spec.Cluster);
			if (!m_mgr.isServerValid(aps)) 
			{
				invalidate(aps);
				string oldAps = m_aps;
				validateServer(aps, m_uri);
				m_state = OK;
				m_sessions.validate(this);
				// Services are rekeyed only when the APS name actually changed.
				if (!oldAps.Equals(m_aps)) 
				{
					updateServiceMap();
				}
			}
		}

		/// <summary>
		/// Invalidate this (ManagedSession) instance 
		/// To be called after unsuccessful lookup in ServerMgr
		/// </summary>
		internal virtual void invalidate(ServerSpec spec) 
		{
			// acquire the writers lock and invalidate this session
			LockModify();
			try 
			{
				if (LOG.IsDebugEnabled())
				{
					LOG.Debug("Invalidating");
				}
				
				string serverName = spec.Name;
				string aps = spec.APS;
				IEnumerator e = m_services.GetEnumerator();
				while (e.MoveNext())
				{
					ManagedService manService = (ManagedService) ((DictionaryEntry) e.Current).Value;
					if (serverName.Equals(manService.getSvr().Name) || ("aps".Equals(spec.Kind) && manService.APS.Equals(aps)))
					{
						if (LOG.IsDebugEnabled())
						{
							LOG.Debug("Invalidated " + manService);
						}
						manService.invalidate();
					}
				}
	
				m_state = INVALID;
				m_sessions.invalidate(spec, this);
			}
			finally 
			{
				ReleaseLock();
			}
		}
		
		/// <summary>
		/// A stateful service is removed before validation and put back afterwards, so it is
		/// re-registered under whatever server name validation left on its spec.
		/// </summary>
		private void newStatefulService(ManagedService managed)
		{
			LockModify();
			try
			{
				Remove(managed);
				// if this service is stateful, attempt to validate it immediately
				try 
				{
					managed.validate();
				} 
				catch (Exception e) 
				{
					LOG.Warn("(newStatefulService:397): fail to validate server, spec:" + managed.getSvr(), e);
					validateStatefulService(managed);
				}

				putService(managed);
			}
			finally
			{
				ReleaseLock();
			}
		}
		
		/// <summary>
		/// The server status check runs before the writer lock is taken. Any failure during
		/// revalidation goes to handleConnectionError, which always throws.
		/// </summary>
		private void validateStatefulService(ManagedService managed)
		{
			ServerSpec spec = managed.getSvr();
			m_mgr.verifyServerStatus(spec, m_uri);
			LockModify();
			try
			{
				try
				{
					removeService(managed);
					managed.validate();
					putService(managed);
				}
				catch (Exception e)	
				{
					handleConnectionError(spec, e);
				}
			}
			finally
			{
				ReleaseLock();
			}
		}
		
		/// <summary>
		/// Kills stateful services on the failed server and suspends stateless ones whose server is
		/// not replaceable. It then invalidates the server in the manager and always throws
		/// CommunicationErrorException. The loop walks a copy of the keys because entries are
		/// removed afterwards.
		/// </summary>
		internal void handleConnectionError(ServerSpec spec, Exception e)
		{
			LOG.Warn("(handleConnectionError:1): validation failed, spec:" + spec, e);

			ArrayList killedServices = new ArrayList();

			string serverName = spec.Name;

			// kill or suspend stateful and stateless clones respectivley
			IEnumerator i = new Set(m_services).GetEnumerator();				
			ManagedService manServ;
			while (i.MoveNext())
			{
				manServ = (ManagedService) m_services[i.Current];
				if (serverName.Equals(manServ.getSvr().Name))
				{
					if (manServ.Helper.isStateful())
					{
						if (LOG.IsDebugEnabled())
						{
							LOG.Debug("(handleConnectionError:2):killing " + manServ);
						}
						manServ.kill(e);
						killedServices.Add(i.Current);
					}
					else if (!manServ.getSvr().isReplaceable())
					{
						if (LOG.IsDebugEnabled())
						{
							LOG.Debug("(handleConnectionError:3):suspending " + manServ);
						}
						manServ.suspend(e);
					}
				}
			}

			// remove all kill()ed manageded services
			foreach (Object t in killedServices)
			{
				m_services.Remove(t);
			}
			
			m_mgr.invalidateServer(spec, Uri);

			throw new OCAFrameworkException.CommunicationErrorException(spec.Name, e);
		}

		/// <summary>
		/// With enforceLB the manager may pick a different server. The new name is written into the
		/// shared spec, and if an APS name changes, every service key is rebuilt.
		/// </summary>
		internal virtual void validate(ManagedService m, bool enforceLB)
		{
			ServerSpec spec = m.getSvr() ;
			
			if (enforceLB)
			{
				try
				{
					string oldServerName = spec.Name;
					string newServerName = m_mgr.validateServer(spec, m.Uri);
					spec.Name = newServerName;
					if ("aps".Equals(spec.Kind))
					{
						spec.APS = newServerName;
						if (!oldServerName.Equals(newServerName))
						{
							LockModify();
							try
							{
								m_aps = newServerName;
								updateServiceMap();
							}
							finally
							{
								ReleaseLock();
							}
						}
					}
				}
				catch (Exception e)
				{
					LOG.Warn("validate server failed:" + m.getSvr(),e);
					validateStatefulService(m);
				}
			}
			
			if ("aps".Equals(m.getSvr().Kind))
			{
				validateStatelessService(m);
			}
			else if (m.Helper.isStateful())
			{
				validateStatefulService(m);
			}
			else
			{
				validateStatelessService(m);
			}
		}

		internal virtual void validate(ManagedService m)
		{
			if ("aps".Equals(m.getSvr().Kind))
			{
				validateStatelessService(m);
			}
			else if (m.Helper.isStateful())
			{
				validateStatefulService(m);
			}
			else
			{
				validateStatelessService(m);
			}
		}
			
		/// <summary>
		/// Revalidates the server behind a stateless or APS service and re-registers it under its
		/// possibly new name. The loop ends in one of three ways: success, a rethrow when the APS
		/// itself fails, or a second failure after the APS has already been retried once.
		/// </summary>
		private void validateStatelessService(ManagedService managed) 
		{
			ServerSpec spec = managed.getSvr();

			// we want to upgrade the lock, so we don't get a dead-lock if two services
			// try to upgrade to write-lock simoultanously
			LockModify();
			try 
			{
				if (LOG.IsDebugEnabled())
				{
					LOG.Debug("Validating: " + managed);
				}
				
				// isValid records whether the session was OK on entry. The first failure on a
				// valid session is treated as a dead service: the server is invalidated and the
				// loop runs again before the APS is questioned.
				bool isValid = (m_state == OK);

				// keep track of number of times this service is validated
				// to prevent infinite loop in resolving APS reference (see below)
                bool apsHasBeenValidated = false;

				while (true) 
				{
					try 
					{
						if (m_state == INVALID || !"aps".Equals(spec.Kind) && !m_mgr.isServerValid(spec)) 
						{	// validate server

							string uri = managed.Uri;
							string server = spec.Name;
							string svrName = validateServer(new ServerSpec(spec), uri);
							if (!server.Equals(svrName)) 
							{
								if ("aps" == spec.Kind)
								{
									updateServiceMap(); // update the name of the APS in the map
								} else 
								{
									removeService(managed);
									spec.Name = svrName;
								}
							}

							// if managed's reference to ServerSpec is different from
							// current spec, start over.
							if (spec != managed.getSvr()) 
							{
								spec = managed.getSvr();
								continue;
							}
						}

						if (m_state == INVALID) 
						{	
							// the server is valid but, its managed session is invalid
							m_state = OK;
							m_sessions.validate(this);
						}

						managed.validate();
						putService(managed);
						break;
					} 
					catch (OCAFrameworkException e) 
					{
						if (isValid) 
						{	
							// server is valid, but managed service is invalid because the service
							// has been terminated ==> invalidate it->remove its entry from the hash
							// and retry again.
							invalidate(spec);
							isValid = false;
						} 
						else 
						{
							if ("aps" == spec.Kind || apsHasBeenValidated) 
							{	// both target & aps spec are invalid,
                                throw e;  // give up
							}
								
							// From here on the loop validates the APS spec, so an APS failover can
							// rename the session's APS before the service is retried.
							spec = new ServerSpec(spec.APS, "aps", spec.APS, spec.Cluster);
							invalidate(spec); /* invalidate aps session */
							apsHasBeenValidated = true; /* prevent infinite loop */
						}
					}
				}
			}
			finally 
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Called by validateStatelessService can't grab lock - may lurk for deadlock.
		/// </summary>
		private void updateServiceMap() 
		{
			IEnumerator i = new ArrayList(m_services.Values).GetEnumerator();
			while (i.MoveNext())
			{
				ManagedService m = (ManagedService) i.Current;
				ServerSpec spec = m.getSvr();
				spec.APS = m_aps;
				if (spec.Kind.Equals("aps")) 
				{
					removeService(m);
					spec.Name = m_aps; // use different name is there are two aps in same token
					putService(m);
				}
			}
		}
			
		/// <summary>
		/// Removes the service from a managed session. This is should be called when the service is abnormally terminated.
		/// </summary>
		/// <param name="service"></param>
		public void Remove(ManagedService service) 
		{
			LockModify();
			try 
			{
				if (LOG.IsDebugEnabled())
				{
					LOG.Debug("remove(): removing " + service);
				}
				
				ArrayList keysToRemove = new ArrayList();
				foreach (Object obj in m_services.Keys)
				{
					Object k = obj;
					ManagedService m = (ManagedService) m_services[k];
					if (!service.Equals(m))
					{
						continue;
					}				
					keysToRemove.Add(k);
				}
				foreach(Object j in keysToRemove)
				{
					Object k = j;
					m_services.Remove(k);
				}
			}
			finally 
			{
				ReleaseLock();
			}
		}
		
		/// <summary>
		/// Removes a managed service - relatively non-intrusing
		/// </summary>
		/// <param name="id"></param>
		/// <param name="svc"></param>
		/// <param name="spec"></param>
		public void Remove(string id, string svc, ServerSpec spec) 
		{
			string server = spec.Name;
			LockRead();
			ManagedService manService = null;
			try 
			{
				manService = getService(id, svc, server, spec.Group, spec.GroupMode);
				if (manService == null) 
				{
					return;
				}
			}
			finally 
			{
				ReleaseLock();
			}
			LockModify();
			try 
			{
				manService = getService(id, svc, server, spec.Group, spec.GroupMode);
				if (manService != null) 
				{
					Remove(manService);
				}
			}
			finally 
			{
				ReleaseLock();
			}
		}

		private string validateServer(ServerSpec spec, string uri) 
		{
			string svrName = m_mgr.validateServer(spec, uri);
			if (spec.Kind == "aps") 
			{
				// prefetch APS by "pinging" at APS
				m_aps = svrName;
				// have to redo the logon to get the servant with spec.Name = APS
				if (m_token.Length > 0) 
				{
					reconnectCMS(spec, m_aps, NUM_RECONNECT_RETRIES, true);
					svrName = m_aps;
				}
			}
			return svrName;
		}

		/// <summary>
		/// Logs on again with the current token against cms and adopts the returned uri and token.
		/// Only a LogonFailoverException with a Cause is retried; each retry costs one of
		/// numRetries. With NUM_RECONNECT_RETRIES of 5 the recursion is at most six levels deep
		/// before the exception is rethrown.
		/// </summary>
		private void reconnectCMS(ServerSpec spec, string cms, int numRetries, bool tryCluster) 
		{
			try 
			{
				FailoverLogonService ss = new FailoverLogonService();
				StringHolder uriHolder = new StringHolder(m_uri);
				StringHolder tokenHolder = new StringHolder(m_token);
				// attempt to reconnect again
				ss.logonWithToken(cms, m_token, uriHolder, tokenHolder);
				if (LOG.IsDebugEnabled()) 
				{
					LOG.Debug("Reconnecting: " + this);
				}
				m_uri = uriHolder.get();
				m_token = tokenHolder.get();
				if (LOG.IsDebugEnabled()) 
				{
					LOG.Debug("Reconnected: " + this);
				}
				// m_aps, spec.Name and spec.APS are updated only after a successful logon, so a
				// failed attempt leaves the previous APS in place.
				m_aps = cms;
				spec.Name = cms;
				spec.APS = cms;
			} 
			catch (OCAFrameworkException.LogonFailoverException e) 
			{
				if (numRetries <= 0) 
				{
					if (LOG.IsWarnEnabled()) 
					{
						LOG.Warn("reconnectCMS(): Failed to reconnectCMS, no more retries", e);
					}
					throw e;
				} 
				// A failover exception without a cause carries no redirect hint, so it is rethrown
				// at once.
				if (e.Cause != null) 
				{
					if (LOG.IsWarnEnabled()) 
					{
						LOG.Warn("reconnectCMS(): ERR_RETRY_FAILOVER_LOGON", e);
					}
					string failedoverCMS = getFailedOverCMS(e);
					 if ((failedoverCMS != null) && (!failedoverCMS.Equals(""))) 
					{
						reconnectCMS(spec, failedoverCMS, numRetries - 1, tryCluster);
					} 
					else 
					{
						bool isTryingCMS = true;
						// Cluster members are tried with tryCluster false, so a member's own
						// failure falls back to retrying that member rather than fanning out over
						// the cluster again.
						if (tryCluster) 
						{
							string[] clusterMembers = m_mgr.getClusterMembers(spec);
							if (clusterMembers != null && clusterMembers.Length > 0) 
							{
								isTryingCMS = false;
								for (int i = 0; i < clusterMembers.Length; i++) 
								{
									string member = clusterMembers[i];
									try
									{
										reconnectCMS(spec, member, numRetries - 1, false);
										break;
									}
									catch (OCAFrameworkException.LogonFailoverException)
									{
										if (i == clusterMembers.Length - 1)
											throw;
									}
								}
							}
						}
						if (isTryingCMS) 
						{
							reconnectCMS(spec, cms, numRetries - 1, tryCluster);
						}
					}
				} 
				else 
				{
					throw e;
				}
			}
		}

		/// <summary>
		/// Pulls the suggested CMS name out of the abuse details, taking the text between "try
		/// &lt;" and the first "&gt;". For example "down, try &lt;cmsB&gt;" gives "cmsB". If "&gt;"
		/// appears only before "try &lt;", or either marker is absent, or details is empty, it
		/// returns "". It assumes Cause is an oca_abuse.
		/// </summary>
		private string getFailedOverCMS(OCAFrameworkException.LogonFailoverException t) 
		{
			string details = ((oca_abuse) t.Cause).details;
			if (details.Length != 0) 
			{
				int start = details.IndexOf(FAILEDOVER_CMS_STARTID);
				int end = details.IndexOf(FAILEDOVER_CMS_ENDID);
				if (start >= 0 && end >= 0 && start < end) 
				{
					// The start offset skips the 5 characters of "try <". The length is end minus
					// that offset, so "try <cmsB>" with start 0 and end 9 gives Substring(5, 4).
					return details.Substring((start + FAILEDOVER_CMS_STARTID_LENGTH), (end) - (start + FAILEDOVER_CMS_STARTID_LENGTH));
				}
			}
			return "";
		}
	
		public void LockRead() 
		{
			// Timeout.Infinite makes the caller block until the lock is granted; there is no
			// timeout path out of any locked section in this class.
			m_rwlock.AcquireReaderLock(Timeout.Infinite/* -1 */);
		}
	
		/// <summary>
		/// The writer lock is reentrant for the thread that owns it, so writer-locked paths such as
		/// validateStatelessService can call invalidate or Remove, which lock again; each nested
		/// acquire needs its own release.
		/// </summary>
		public void LockModify() 
		{
			m_rwlock.AcquireWriterLock(Timeout.Infinite/* -1 */);
		}

		public void LockUpgrade() 
		{
			m_rwlock.UpgradeToWriterLock(Timeout.Infinite/* -1 */);
		}
		
		public void LockDowngrade() 
		{
			LockCookie lc = new LockCookie();
			m_rwlock.DowngradeFromWriterLock(ref lc);
		}

		/// <summary>
		/// Releases whichever lock the current thread holds, checking the reader lock first. Every
		/// LockRead or LockModify must be paired with exactly one call here, which is why each is
		/// wrapped in try/finally. Calling it with nothing held throws.
		/// </summary>
		public void ReleaseLock() 
		{
			if (m_rwlock.IsReaderLockHeld) 
			{
				m_rwlock.ReleaseReaderLock();
			} 
			else if (m_rwlock.IsWriterLockHeld) 
			{
				m_rwlock.ReleaseWriterLock();
			} 
			else 
			{
				throw new ApplicationException("no lock held");
			}
		}

		/// <summary>
		/// compares if aps and uri are equal
		/// </summary>
		/// <param name="obj">compared ManagedSession</param>
		/// <returns>true if both obj is ManagedSession and aps and uri are equal</returns>
		public override bool Equals(Object obj) 
		{
			if (this == obj) 
			{
				return true;
			} 
			else if (obj is ManagedSession) 
			{
				ManagedSession other = (ManagedSession) obj;
				return this.m_aps.Equals(other.m_aps) && this.m_uri.Equals(other.m_uri);
			} 
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// sums hashCode of aps and uri
		/// </summary>
		/// <returns>see description</returns>
		public override int GetHashCode() 
		{
			return m_aps.GetHashCode() + m_uri.GetHashCode();
		}

		private void putService(ManagedService service) 
		{
			// The key is built from id, service, server name, group and group mode; the two string
			// slots are always empty here, so lookups must pass the same empty values.
			ServiceKey serviceKey = new ServiceKey(service.ID, service.getSvc(), service.getSvr().Name, String.Empty, string.Empty, service.getSvr().Group, service.getSvr().GroupMode);
			m_services[serviceKey] = service;
		}

		internal virtual void putService(ServerSpec spec, ManagedService service) 
		{
			ServiceKey serviceKey = new ServiceKey(service.ID, service.getSvc(), spec.Name, String.Empty, string.Empty, spec.Group, spec.GroupMode);
			m_services[serviceKey] = service;
		}

		internal virtual ManagedService removeService(ManagedService service) 
		{
			ServiceKey serviceKey = new ServiceKey(service.ID, service.getSvc(), service.getSvr().Name, String.Empty, string.Empty, service.getSvr().Group, service.getSvr().GroupMode);
			ManagedService managedService = (ManagedService) m_services[serviceKey];
			m_services.Remove(serviceKey);
			return managedService;
		}

		private ManagedService getService(string id, string service, string server, int group, int groupMode) 
		{
			ServiceKey serviceKey = new ServiceKey(id, service, server, String.Empty, string.Empty, group, groupMode);
			ManagedService managedService = (ManagedService) m_services[serviceKey];
			return managedService;
		}
		
		/// <summary>
		/// Tries the RebeanService on each cluster server name from last to first. j starts at the
		/// count and is decremented on each failure.
		/// </summary>
		private ManagedService newPJSService(string[] serverNames, ServerSpec originalSpec, ServerSpec spec, string id, string svc, IHelperFactory helper)
		{
			ManagedService service = null;
			ServerSpec cp = new ServerSpec(originalSpec);
			int j = serverNames.Length;
			do
			{
				service = new ManagedService(m_mgr, this, id, svc, new ServerSpec(spec), helper.makeHelper());
				putService(service);
				try 
				{
					validateStatelessService(service);
					putService(cp, service);
				} 
				catch (Exception e) 
				{
					if (j > 0) 
					{
						Remove(service);
						j -= 1;
						if (j >= 0)
							spec.Name = serverNames[j];
						continue;
					}
					Remove(service);				
					if (e is OCAFrameworkException) 
					{
						LOG.Warn("get(): failed to validate new service, svc=" + svc
							+ ",spec=" + spec + ",aps=" + m_aps + ",uri=" + m_uri, e);
						throw (OCAFrameworkException) e;
					} 
					else if (e is SystemException) 
					{
						LOG.Warn("get(): failed to validate new service, svc=" + svc 
							+ ",spec=" + spec + ",aps=" + m_aps + ",uri=" + m_uri, e);
						throw (SystemException) e;
					} 
					else if (e is ApplicationException) 
					{
						LOG.Warn("get(): failed to validate new service, svc=" + svc
							+ ",spec=" + spec + ",aps=" + m_aps + ",uri=" + m_uri, e);
						throw (ApplicationException) e;
					} 
					else 
					{ // should never ever happen
						LOG.Error("get(): should never happen, msg=" + e.Message, e);	
					}
				}
				return service;
			}
			while (j >= 0);
			return service;
		}
		
		/// <summary>
		/// A copy of the requested spec is kept, so the service is also reachable under the
		/// caller's original key after validation renames its server.
		/// </summary>
		private ManagedService newService(ServerSpec spec, string id, string svc, IHelperFactory helper) 
		{
			ManagedService service;
			ServerSpec cp = new ServerSpec(spec);
			
			// attempt to redirect the service(s) if it's uri hasn't been valitaded to this token
			// the condition to exit is that the loop iterated less that the numbers of servers
			if (m_sessions.canRedirectServer(spec)) 
			{
				redirectServer(spec);
			}
			
			// deal here with PJS rebean mapto cluster specs
			if ("pjs" == spec.Kind && "RebeanService" == svc) 
			{
				string[] serverNames = m_mgr.getServerNames(new ServerSpec(cp), true);
				return newPJSService(serverNames, new ServerSpec(cp), spec, id, svc, helper);
			}
				
			service = new ManagedService(m_mgr, this, id, svc, new ServerSpec(spec), helper.makeHelper());
			// The service is stored before validation because validateStatelessService removes and
			// re-puts it by key; on failure Remove clears every key.
			putService(service);
			try 
			{
				validateStatelessService(service);
				putService(cp, service);
			} 
			catch (Exception e) 
			{
				Remove(service);				
				if (e is OCAFrameworkException) 
				{
					LOG.Warn("get(): failed to validate new service, svc=" + svc
						+ ",spec=" + spec + ",aps=" + m_aps + ",uri=" + m_uri, e);
					throw (OCAFrameworkException) e;
				} 
				else if (e is SystemException) 
				{
					LOG.Warn("get(): failed to validate new service, svc=" + svc 
						+ ",spec=" + spec + ",aps=" + m_aps + ",uri=" + m_uri, e);
					throw (SystemException) e;
				} 
				else if (e is ApplicationException) 
				{
					LOG.Warn("get(): failed to validate new service, svc=" + svc
						+ ",spec=" + spec + ",aps=" + m_aps + ",uri=" + m_uri, e);
					throw (ApplicationException) e;
				} 
				else 
				{ // should never ever happen
					LOG.Error("get(): should never happen, msg=" + e.Message, e);	
				}
			}
			return service;
		}

		/// <summary>
		/// Change state to expired
		/// </summary>
		internal void Expire() 
		{
			LockRead();
			try 
			{
				if (Expired) 
				{
					return;
				}
			}
			finally 
			{
				ReleaseLock();
			}

			// The state is checked again under the writer lock because another thread may have
			// changed it after the read lock was released.
			LockModify();
			try
			{ if (m_state != EXPIRED && m_state != LOGGED_OFF)
					m_state = EXPIRED;
			}
			finally
			{
				ReleaseLock();
			}
		}

		internal void Logoff() 
		{
			// Aquire reader-lock and check if session is already logged off
			LockRead();
			try 
			{
				if (LoggedOff) 
				{
					return;
				}
			}
			finally 
			{
				ReleaseLock();
			}

			LockModify();
			try
			{ if (m_state != LOGGED_OFF)
					m_state = LOGGED_OFF;
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Unlike validate(), this takes no lock and rejects expired sessions as well as logged-off
		/// ones.
		/// </summary>
		internal virtual void checkValidity() 
		{
			if (Expired || LoggedOff) {
				throw new OCAFrameworkException.LogonFailoverException(m_aps, null);
			}
		}
	}
}
