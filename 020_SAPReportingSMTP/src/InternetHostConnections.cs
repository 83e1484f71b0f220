/*
 * Builds an ordered list of mail-exchanger host names for a domain and hands out live connections
 * to them one at a time. Both constructors find the local DNS server by parsing ipconfig output,
 * then query it for MX records and keep each record's DomainName in the order MXLookup returns.
 * The two constructors differ only in the port used. FirstValidConnection, NextValidConnection and
 * PreviousValidConnection share currentIndex as a cursor. Each call moves the cursor, skips hosts
 * whose connection Status is not SUCCESS, and leaves it on the host it returns.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace SAP.Reporting.SMTP
{
	public class InternetHostConnections
	{
		/// <summary>
		/// Port used by the two-argument constructor.
		/// </summary>
		public const int SMTP_PORT = 25;

		/// <summary>
		/// Host names stored as strings; each is cast back to string when a connection is made.
		/// </summary>
		private ArrayList serverAddresses;
		/// <summary>
		/// Cursor into serverAddresses. A failed forward walk leaves it at the list count, and a
		/// failed backward walk leaves it at -1.
		/// </summary>
		private int currentIndex;
		private InternetServerTypes serverType;
		private int port;

		public InternetHostConnections(string domainName, InternetServerTypes iServerType)
		{
			IPAddress localDNSServer = null;
			MXRecord[] mxAddresses = null;

			port = SMTP_PORT;

			serverAddresses = new ArrayList();

			// Every lookup goes to this one server: the first DNS server address found in the
			// ipconfig output. Null means no address matched.
			localDNSServer = DNSUtils.GetIPAddressForLocalDNSServer();
			if(localDNSServer == null)
			{
				throw new System.Exception("No information about local DNS was available. Are DNS-lookups on your domain not available, or restricted? If so, it might help to use a relay-server to solve the problem");
			}

			// An exception from any step in this block is rethrown as the same "No address" error,
			// with the cause kept as the inner exception. This includes the unknown-servertype
			// branch.
			try
			{
				switch(iServerType)
				{
					case InternetServerTypes.MAIL_EXCHANGER:
						this.serverType = iServerType;
						mxAddresses = DNSUtils.MXLookup(domainName, localDNSServer);
						Utils.TraceInfo("Getting mx-addresses for domain: " + domainName + ". " + mxAddresses.Length.ToString() + " addresses found on that domain");
						break;
					default:
						throw new System.Exception("An unknown servertype was encountered");
				}
			}
			catch(System.Exception e)
			{
				throw new System.Exception("No address could be found for that domain. DNS-lookup might not be permitted on your network. Try to use a relay-server to solve the problem",e);
			}

			if(mxAddresses == null)
			{
				throw new System.Exception("No address could be found for that domain. DNS-lookup might not be permitted on your network. Try to use a relay-server to solve the problem");
			}

			// Only each record's DomainName is kept, so list order is the only trace of the record
			// order.
			foreach(MXRecord mx in mxAddresses)
			{
				serverAddresses.Add(mx.DomainName);
			}
			currentIndex = 0;
		}

		/// <summary>
		/// Identical to the other constructor, except that connections use portNumber instead of
		/// SMTP_PORT.
		/// </summary>
		public InternetHostConnections(string domainName, InternetServerTypes iServerType, int portNumber)
		{
			IPAddress localDNSServer = null;
			MXRecord[] mxAddresses = null;

			port = portNumber;
			serverAddresses = new ArrayList();

			localDNSServer = DNSUtils.GetIPAddressForLocalDNSServer();
			if(localDNSServer == null)
			{
				throw new System.Exception("No information about local DNS was available. Are DNS-lookups on your domain not available, or restrikted? If so, it might help to use a relay-server to solve the problem");
			}

			try
			{
				switch(iServerType)
				{
					case InternetServerTypes.MAIL_EXCHANGER:
						this.serverType = iServerType;
						mxAddresses = DNSUtils.MXLookup(domainName, localDNSServer);
						Utils.TraceInfo("Getting mx-addresses for domain: " + domainName + ". " + mxAddresses.Length.ToString() + " addresses found on that domain");
						break;
					default:
						throw new System.Exception("An unknown servertype was encountered");
				}
			}
			catch(System.Exception e)
			{
				throw new System.Exception("No address could be found for that domain. DNS-lookup might not be permitted on your network. Try to use a relay-server to solve the problem",e);
			}

			if(mxAddresses == null)
			{
				throw new System.Exception("No address could be found for that domain. DNS-lookup might not be permitted on your network. Try to use a relay-server to solve the problem");
			}

			foreach(MXRecord mx in mxAddresses)
			{
				serverAddresses.Add(mx.DomainName);
			}
			currentIndex = 0;
		}

		/// <summary>
		/// Restarts at the first host and returns the first connection whose Status is SUCCESS. It
		/// returns null if none succeeds, leaving currentIndex equal to the count. Example: with
		/// three hosts where only the second connects, it builds two connections and returns the
		/// second, with currentIndex at 1.
		/// </summary>
		public InternetHostConnection FirstValidConnection()
		{
			InternetHostConnection connection = null;

			currentIndex = 0;

			while( (currentIndex < serverAddresses.Count) && (connection == null) )
			{
				switch(this.serverType)
				{
					case InternetServerTypes.MAIL_EXCHANGER:
						Utils.TraceInfo("The MX-Address tried now is: " + (string)serverAddresses[currentIndex]);
						connection = new InternetHostConnection((string)serverAddresses[currentIndex], this.port);
						break;
					default:
						throw new System.Exception("An unknown servertype was encountered");
				}

				if(connection.Status != ConnectionStatus.SUCCESS)
				{
					if(connection.Status == ConnectionStatus.PERMISSION_DENIED)
					{
						Utils.TraceInfo("Permission was denied when trying to connect to host. Maybe you're behind a firewall that don't permit outgoing traffic on TCP-port 25. In that case, you might try to use a relay-server to solve the problem");
					}
					if(connection.Status == ConnectionStatus.TIMEOUT)
					{
						Utils.TraceInfo("The connection attempt timed out. This may be because the server temporarily is down, or you may be behind a firewall that don't permit outgoing traffic on TCP-port 25. If you are behind a firewall, you might try to use a relay-server to solve the problem");
					}
					else
					{
						Utils.TraceInfo("An error occured while trying to connect");
					}
					// The failed connection object is dropped and the next host is tried.
					connection = null;
					currentIndex++;
				}
			}

			return connection;
		}

		/// <summary>
		/// Continues forward from the host after the current one. Because the constructors set
		/// currentIndex to 0, a call made before FirstValidConnection starts at the second host.
		/// </summary>
		public InternetHostConnection NextValidConnection()
		{
			InternetHostConnection connection = null;

			currentIndex ++;
	
			// The lower bound matters after PreviousValidConnection has run the cursor down to -1.
			// The increment then brings it back to 0, so the walk restarts at the first host.
			while( (currentIndex >= 0) && (currentIndex < serverAddresses.Count) && (connection == null) )
			{
				switch(this.serverType)
				{
					case InternetServerTypes.MAIL_EXCHANGER:
						Utils.TraceInfo("The MX-Address tried now is: " + (string)serverAddresses[currentIndex]);
						connection = new InternetHostConnection((string)serverAddresses[currentIndex], this.port);
						break;
					default:
						throw new System.Exception("An unknown servertype was encountered");
				}


				if(connection.Status != ConnectionStatus.SUCCESS)
				{
					if(connection.Status == ConnectionStatus.PERMISSION_DENIED)
					{
						Utils.TraceInfo("Permission was denied when trying to connect to host. Maybe you're behind a firewall that don't permit outgoing traffic on TCP-port 25. In that case, you might try to use a relay-server to solve the problem");
					}
					if(connection.Status == ConnectionStatus.TIMEOUT)
					{
						Utils.TraceInfo("The connection attempt timed out. This may be because the server temporarily is down, or you may be behind a firewall that don't permit outgoing traffic on TCP-port 25. If you are behind a firewall, you might try to use a relay-server to solve the problem");
					}
					else
					{
						Utils.TraceInfo("An error occured while trying to connect");
					}
					connection = null;
					currentIndex++;
				}
			}

			return connection;
		}

		/// <summary>
		/// Walks backward, starting at the host before the current one. It returns null immediately
		/// if the cursor is already at 0 or below. Otherwise it stops at the first earlier host
		/// that connects, or at index -1.
		/// </summary>
		public InternetHostConnection PreviousValidConnection()
		{
			InternetHostConnection connection = null;


			if(currentIndex <= 0)
			{
				return null;
			}

			currentIndex--;

			while( (currentIndex >= 0) && (currentIndex < serverAddresses.Count) && (connection == null) )
			{
				switch(this.serverType)
				{
					case InternetServerTypes.MAIL_EXCHANGER:
						Utils.TraceInfo("The MX-Address tried now is: " + (string)serverAddresses[currentIndex]);
						connection = new InternetHostConnection((string)serverAddresses[currentIndex], this.port);
						break;
					default:
						throw new System.Exception("An unknown servertype was encountered");
				}

				if(connection.Status != ConnectionStatus.SUCCESS)
				{
					if(connection.Status == ConnectionStatus.PERMISSION_DENIED)
					{
						Utils.TraceInfo("Permission was denied when trying to connect to host. Maybe you're behind a firewall that don't permit outgoing traffic on TCP-port 25. In that case, you might try to use a relay-server to solve the problem");
					}
					if(connection.Status == ConnectionStatus.TIMEOUT)
					{
						Utils.TraceInfo("The connection attempt timed out. This may be because the server temporarily is down, or you may be behind a firewall that don't permit outgoing traffic on TCP-port 25. If you are behind a firewall, you might try to use a relay-server to solve the problem");
					}
					else
					{
						Utils.TraceInfo("An error occured while trying to connect");
					}
					connection = null;
					currentIndex--;
				}
			}

			return connection;
		}

	}

}
