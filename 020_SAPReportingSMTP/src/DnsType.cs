using System;

/// <summary>
/// Type of DNS resource records used for lookups for the request.
/// </summary>
namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// DNS Types.
    /// </summary>
    public enum DnsType
    {
        /// <summary>
        /// None = 0.
        /// </summary>
        None = 0,
        /// <summary>
        /// A Network host.
        /// </summary>
        ANAME = 1,
        /// <summary>
        /// An authoritative name server. 
        /// </summary>
        NS = 2,
        /// <summary>
        /// A Start of Authority record.
        /// </summary>
        SOA = 6,
        /// <summary>
        /// A mail exchange.
        /// </summary>
        MX = 15
    }
}
