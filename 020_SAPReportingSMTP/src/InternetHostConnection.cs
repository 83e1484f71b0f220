/*
 * Opens a TCP connection to a host given either as a name or as a dotted IPv4 string, and stores
 * the outcome in three fields exposed as read-only properties. The constructor does all the work.
 * A literal address is first reverse-resolved to a name, and that name is then forward-resolved.
 * Each address returned is tried in order until one connects. Resolution and connect failures are
 * caught, not thrown, so callers must check Status before using Connection, which stays null
 * unless Status is SUCCESS.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SAP.Reporting.SMTP
{
	public class InternetHostConnection
	{
		private Socket connection;
		private ConnectionStatus status;
		private string hostName = string.Empty;

		public Socket Connection
		{
			get {return connection;}
		}

		public ConnectionStatus Status
		{
			get {return status;}
		}

		public string HostName
		{
			get {return hostName;}
		}

		public InternetHostConnection(string hostAddress, int port)
		{
			establishConnectionToHost(hostAddress, port);
		}

		/// <summary>
		/// A string that is not a valid dotted IPv4 address is returned unchanged. A valid one is
		/// reverse-looked-up. If that lookup throws a SocketException, the original address string
		/// is returned, so the forward lookup can still work from it.
		/// </summary>
		private string resolveHostName(string hostAddress)
		{

			IPAddress address = null;
			string name = string.Empty;
			IPHostEntry entry = null; 

			if(isValidIPAddress(hostAddress))
			{
				address = IPAddress.Parse(hostAddress);
				try
				{
					entry = Dns.GetHostEntry(address);
				}
				catch(SocketException reverseLookupException)
				{
					Utils.TraceError(reverseLookupException);
					return hostAddress;
				}
				if (entry != null)
				{
					name = entry.HostName;
				}
				else
				{
					name = string.Empty;
				}
			}
			else
			{
				name = hostAddress;
			}

			return name;
		}

		/// <summary>
		/// Each connect failure overwrites all three fields. After a pass in which no address
		/// connects, Status therefore describes the last address tried.
		/// </summary>
		private void establishConnectionToHost(string hostAddress, int port)
		{
			IPHostEntry hostEntry = null;
			IPEndPoint serverInfo = null;
			Socket homeUserSocket = null;

			// This local shadows the hostName field. The field receives the resolved name only
			// when a socket connects; every failure path clears it.
			string hostName = string.Empty;

			hostName = resolveHostName(hostAddress);

			try 
			{
				hostEntry	= Dns.GetHostEntry(hostName);
			}
			catch(SocketException connectionException)
			{
				connection = null;
				this.status = getConnectionStatusFromSocketException(connectionException);
				this.hostName = string.Empty;

				Utils.TraceError(connectionException);
				Utils.TraceError("An error occured while resolving the host-address: " + hostName);
			}		
			catch(Exception e)
			{
				connection = null;
				this.status = ConnectionStatus.UNKNOWN;
				this.hostName = string.Empty;

				Utils.TraceError(e);
				Utils.TraceError("An error occured while trying to resolve host-address: " + hostName);
			}

			// Resolution failed and the catch blocks above have already set the fields, so no
			// connect is attempted.
			if(hostEntry == null)
			{
				return;
			}

			Utils.TraceInfo("Found " + hostEntry.AddressList.Length.ToString() + " ip-entries for hostName: " + hostAddress);
			foreach(IPAddress address in hostEntry.AddressList)
			{
				try
				{
					Utils.TraceInfo("Trying to connect to IP " + address.ToString());

					serverInfo = new IPEndPoint(address, port);
					// The socket takes the endpoint's address family, so an IPv6 entry from the
					// lookup gets an IPv6 socket.
					homeUserSocket = new Socket(serverInfo.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					homeUserSocket.Connect(serverInfo);

					if(homeUserSocket.Connected)
					{
						Utils.TraceInfo("Connection to " + address.ToString() + " succeeded");
						this.connection = homeUserSocket;
						this.status = ConnectionStatus.SUCCESS;
						this.hostName = hostName;
						// Stop at the first working address. Later entries are never tried, so the
						// connected socket is not overwritten.
						break;
					}
					else
					{
						connection = null;
						this.status = ConnectionStatus.UNKNOWN;
						this.hostName = string.Empty;

						Utils.TraceError("An error occured while trying to connect to IP " + address.ToString() + ". Trying next entry");
						continue;
					}		
				}
				catch(SocketException connectionException)
				{
					connection = null;
					this.status = getConnectionStatusFromSocketException(connectionException);
					this.hostName = string.Empty;

					Utils.TraceError(connectionException);
					Utils.TraceError("An error occured while trying to connect to IP " + address.ToString() + ". Trying next entry");
					continue;
				}			
				catch(Exception e)
				{
					connection = null;
					this.status = ConnectionStatus.UNKNOWN;
					this.hostName = string.Empty;

					Utils.TraceError(e);
					Utils.TraceError("An error occured while trying to connect to IP " + address.ToString() + ". Trying next entry");
					continue;
				}			
			}
		}

		/// <summary>
		/// Maps a socket error code to a coarse ConnectionStatus, which InternetHostConnections
		/// uses to choose a log message. Any code not listed falls to UNKNOWN, as do the two codes
		/// placed directly above the default.
		/// </summary>
		private ConnectionStatus getConnectionStatusFromSocketException(SocketException connectionException)
		{
			switch(connectionException.ErrorCode)
			{
				case 10035:
					return ConnectionStatus.TEMPORARY_ERROR;
				case 10013:
				case 10053:
					return ConnectionStatus.PERMISSION_DENIED;
				case 11001:
				case 10060:
				case 10064:
					return ConnectionStatus.TIMEOUT;
				case 10061:
				case 10054:
					return ConnectionStatus.REFUSED;
				case 10063:
				case 10062:
				default:
					return ConnectionStatus.UNKNOWN;
			}
		}

		private bool isValidIPAddress(string ipAddress)
		{
			string patternString = string.Empty;
			Match match = null;
			string[] ipParts = null;
			int ipPart = 0;

			patternString = @"\A"
				+ @"([\d]{1,3}\x2E[\d]{1,3}\x2E[\d]{1,3}\x2E[\d]{1,3})"
				+ @"\z"; 

			match = Regex.Match(ipAddress, patternString);

			if(match.Success)
			{
				ipParts = ipAddress.Split(new Char [] {'.'});
				if(ipParts.Length == 4)
				{
					// test validity of each part, and return false on a non valid format
					try
					{
						// The pattern's \d also matches non-ASCII Unicode digits, which int.Parse
						// rejects with an exception. The catch below turns that exception into
						// false.
						ipPart = int.Parse(ipParts[0]);
						if(ipPart < 0 || ipPart > 255)
							return false;

						ipPart = int.Parse(ipParts[1]);
						if(ipPart < 0 || ipPart > 255)
							return false;

						ipPart = int.Parse(ipParts[2]);
						if(ipPart < 0 || ipPart > 255)
							return false;

						ipPart = int.Parse(ipParts[3]);
						if(ipPart < 0 || ipPart > 255)
							return false;

						return true;
					}
					catch // if somekind of parse error, then address is not valid
					{
						return false;
					}

				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}

		}
	}
}
