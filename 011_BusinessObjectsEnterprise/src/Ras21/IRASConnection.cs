using BusinessObjects.Enterprise.Ras21.Messages;
using BusinessObjects.Enterprise.Ras21.Serialization;

namespace BusinessObjects.Enterprise.Ras21
{
	/// <summary>
	/// A connection to one document on the report application server.
	/// </summary>
	public interface IRASConnection
	{
		/// <summary>
		/// Sends the request and fills the result; error results are thrown as RASException or
		/// RASConnectionException.
		/// </summary>
		void processRequest(FullRequest i_fullRequest, FullResult io_fullResult);

		/// <summary>
		/// Releases the server's document connection.
		/// </summary>
		void free();
	}

	/// <summary>
	/// The server-side service a connection was served by, kept so a deserialized connection goes
	/// back to it.
	/// </summary>
	public interface IRASConnectionInitService : IServerSerializable
	{
	}

	/// <summary>
	/// Root cause identifiers of the document errors the server reports.
	/// </summary>
	public class CommonMessages
	{
		public const string RASLIB100 = "RASLIB100";
		public const string RASLIB101 = "RASLIB101";
		public const string RASLIB102 = "RASLIB102";
		public const string RASLIB105 = "RASLIB105";
		public const string RASLIB106 = "RASLIB106";
		public const string RASLIB107 = "RASLIB107";
		public const string RASLIB109 = "RASLIB109";
		public const string RASLIB121 = "RASLIB121";
		public const string RASLIB125 = "RASLIB125";
		public const string RASLIB126 = "RASLIB126";
		public const string RASLIB128 = "RASLIB128";
		public const string RASLIB141 = "RASLIB141";
		public const string RASLIB142 = "RASLIB142";
		public const string RASLIB147 = "RASLIB147";
		public const string RASLIB175 = "RASLIB175";
	}

	/// <summary>
	/// Codes and root cause of the connection errors: the server failed, or could not be reached.
	/// </summary>
	public class Clientrasconnectionexception
	{
		public const int CN_SERVER_ERROR = RASException.ErrorFailure;
		public const int CN_COMMUNICATION_ERROR = RASException.ErrorTryAgain;
		public const string SERVER_FAILURE = "RASLIB5003";
	}
}
