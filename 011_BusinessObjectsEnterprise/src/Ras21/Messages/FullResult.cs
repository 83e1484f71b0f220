/*
 * Reply counterpart of FullRequest that pairs a Result with a processing-result string and raw
 * bytes. Each setter stores the reference passed in without copying or checking it, and unset
 * parts stay null.
 */
using System;

namespace BusinessObjects.Enterprise.Ras21.Messages
{
  public class FullResult
  {
    public void setRASResult(Result i_rasResult)
    {
      m_rasResult = i_rasResult;
    }
    public Result getRASResult()
    {
      return m_rasResult;
    }

    public void setProcessingResult(String i_sProcResult) 
    {
      m_sProcResult = i_sProcResult;
    }

    public String getProcessingResult()
    {
      return m_sProcResult;
    }

    public void setData(byte[] i_data)
    {
      m_data = i_data;
    }
    public byte[] getData()
    {
      return m_data;
    }
    private Result m_rasResult;
    private String m_sProcResult;
    private byte[] m_data;
  }
}
