/*
 * Names DNS response codes carried in a reply header; zero means the query succeeded.
 */
namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// DNS returned codes. 
    /// </summary>
    public enum ReturnCode
    {
        Success = 0,
        FormatError = 1,
        ServerFailure = 2,
        NameError = 3,
        NotImplemented = 4,
        Refused = 5,
        Other = 6
    }
}
