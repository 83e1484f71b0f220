/*
 * Holds one outgoing call's parts: the Request header, a processing-request string and a raw byte
 * payload. Setters store the given references and getters return them unchanged, so the byte array
 * stays shared with the caller.
 */
using System;

namespace BusinessObjects.Enterprise.Ras21.Messages
{
  public class FullRequest
  {
    public void setRASRequest(Request i_rasRequest) 
    {
      m_rasRequest = i_rasRequest;
    }

    public Request getRASRequest() 
    {
      return m_rasRequest;
    }

    public void setProcessingRequest(String i_sProcRequest)
    {
      m_sProcRequest = i_sProcRequest;
    }

    public String getProcessingRequest() {
      return m_sProcRequest;
    }

    public void setData(byte[] i_data)
    {
      m_data = i_data;
    }
    public byte[] getData()
    {
      return m_data;
    }
    private Request m_rasRequest;
    private String m_sProcRequest;
    private byte[] m_data;
  }
}
