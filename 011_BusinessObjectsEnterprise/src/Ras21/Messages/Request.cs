using System.Globalization;

namespace BusinessObjects.Enterprise.Ras21.Messages
{
  using BusinessObjects.Enterprise.Ras21.Serialization;

	/// <summary>
	/// Request header that is only ever sent: a cookie and a trace number written under the class
	/// ID "RQ".
	/// </summary>
	public class Request : IServerSerializable
	{
	  public void setCookie(string i_cookie) 
	  {
		m_cookie = i_cookie;
	  }

	  public void setReqTraceId(int i_nReqTraceId) 
	  {
		m_nReqTraceId = i_nReqTraceId;
	  }

	  public void serialize(IServerSerializer iSerializer) 
	  {
		iSerializer.ObjectName = CLASSID;
		iSerializer.setString(COOKIE, m_cookie);
		iSerializer.setInteger(REQTRACE, m_nReqTraceId);
	  }
				
	  /// <summary>
	  /// Always throws, because this message is never read back.
	  /// </summary>
	  public virtual void deserialize(IServerDeserializer iDeserializer, CultureInfo locale) 
	  {
		throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_INTERNAL, locale), "RASLIB5014", "Shouldn't call deserialize on Request");
	  }

	  public Request() {}

	  string m_cookie;
	  int   m_nReqTraceId;
	  const string CLASSID    = "RQ";
	  const string COOKIE     = "C";
	  const string REQTRACE   = "RT";

	}
}
