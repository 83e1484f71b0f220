using System;
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime
{
    /// <summary>
    /// To enumerate the possibilities of the state of a parse instance.
    /// </summary>
    public enum TreeInstanceState { NotFound, NoData, NotXML, WellFormed, Valid }

    /// <summary>
    /// The types of the flow format
    /// </summary>
    public enum TreeType { XML = 0, CSV = 1, RPT= 2, TXT = 3}

    /// <summary>
    /// Interface of e-document runtime
    /// </summary>
    [Guid("F0967844-59DF-42b4-B754-CD78D86A6C9E"), ComVisible(true)]
    public interface IFlowInstance
    {

        /// <summary>
        /// Return mapping instance ids
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(MappingInstance))]
        MappingInstance[] GetMappingInstances();
        /// <summary>
        /// To clean up temp files created by the runtime.
        /// </summary>
        void Clean();
        /// <summary>
        /// Takes a property name and returns its value as a string for COM clients.
        /// </summary>
        string GetProperty(string name);
        /// <summary>
        /// To get the result rpt file by giving rpt file name and input xml file name.
        /// </summary>
        /// <param name="rptFileName"></param>
        /// <param name="inputTextFile"></param>
        /// <returns></returns>
        string ExportCRToXML(string rptFileName, string inputTextFile);
    }
    /// <summary>
    /// The Guid fixes the COM interface identity; changing it breaks registered clients.
    /// </summary>
    [Guid("21DC510B-0044-441f-9DA3-2BF0D0CDBB64"), ComVisible(true)]
    public interface IFlowManager
    {
        /// <summary>
        /// isBase64 tells the manager whether the format bytes are base64 text to decode first.
        /// </summary>
        FlowInstance GetInstance(Byte[] szFormatContent, bool isBase64);
    }
}
