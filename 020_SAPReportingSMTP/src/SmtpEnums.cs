using System.Security;
using System.Net.Sockets;


namespace SAP.Reporting.SMTP
{
    /// <summary>ConnectionStatus
	///		Connection status properties as returned by HostConnection
	///		and HostConnections
	///</summary>
	public enum ConnectionStatus
	{
		/// <summary>ConnectionStatus Unspecified status</summary>
		UNKNOWN,

		/// <summary>ConnectionStatus Successfully established connection</summary>
		SUCCESS,
		
		/// <summary>ConnectionStatus The connection attempt timed out</summary>
		TIMEOUT,
		
		/// <summary>ConnectionStatus Could not connect to the server</summary>
		REFUSED,
		
		/// <summary>ConnectionStatus Connection attempt indicates a firewall or other access blocking activity</summary>
		PERMISSION_DENIED,
		
		/// <summary>ConnectionStatus Other system error prevented connection</summary>
		TEMPORARY_ERROR
		
	}

    /// <summary>DnsClass
	///		Possible class markings for queries to the nameserver
	///</summary>
	public enum DnsClass
	{
		/// <summary>DnsClass Invalid class constant
		///		Do not use
		///</summary>
		None=0,

		/// <summary>DnsClass 0x0001 Class IN constant
		///		As defined in RFC1035. 
		///		The Internet Class.
		///</summary>
		IN=1,

		/// <summary>DnsClass 0x0002 Class CS constant
		///		As defined in RFC1035. 
		///		The CSNET Class
		///		doesn't anymore even exist, 
		///		this constant is provided only for completeness.
		///</summary>
		CS,

		/// <summary>DnsClass 0x0003 Class CH constant
		///		As defined in RFC1035. 
		///		The CHAOS Class. 
		///</summary>
		CH,

		/// <summary>DnsClass 0x0004 Class HS constant
		///		As defined in RFC1035. 
		///		The Hesiod Class
		///</summary>
		HS
	}
		
}
