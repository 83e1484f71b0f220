using System;
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime
{
    /// <summary>
    /// Interface to xml tree instance.
    /// Description:
    /// A tree instance is an active instance of a XML tree structure, linked to a .xml data source as input, 
    /// to be adapted to a specific output.
    /// </summary>
    [Guid("5A774451-4DE4-4108-A716-A4B96278CABF"), ComVisible(true)]
    public interface IXMLTreeInstance
    {
        /// <summary>
        /// Property of TreeType
        /// </summary>
        /// <returns></returns>
        int GetTreeType();
        /// <summary>
        /// Return the local path of the temp file of the formated rpt file
        /// </summary>
        /// <returns></returns>
        string GetRptTempFilePath();
        /// <summary>
        /// Set the content of the input xml file. 
        /// e-document runtime will convert input xml data to output format.
        /// </summary>
        /// <param name="XMLfile">File content in byte[]</param>
        /// <returns>Validation results.</returns>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        ValidateMessage[] SetContent(Byte[] XMLfile);
        /// <summary>
        /// Set the content of input file by full file path.
        /// e-document runtime will convert input xml data to output format.
        /// </summary>
        /// <param name="XMLfilePath"></param>
        /// <param name="skipInputValidation"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        ValidateMessage[] SetContentFromFilePath(string XMLfilePath, bool skipInputValidation);
        /// <summary>
        /// Property of XMLTreeInstance.Id(Uid)
        /// </summary>
        /// <returns></returns>
        string GetId();
        /// <summary>
        /// Property of Name, Desc
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string GetProperty(string name);
        /// <summary>
        /// Set the content input file by full file path.  
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        ValidateMessage[] SetContentFilePath(string file);
        /// <summary>
        /// Set the content input file by index file path which contains full file path list.
        /// e-document runtime will convert input xml data to output format.
        /// </summary>
        /// <param name="indexFile">The index file containing the files to be merged, every file name is in one line.</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        ValidateMessage[] SetContentWithPlaceHolder(string indexFile);
        /// <summary>
        /// Declared without a MarshalAs attribute, so it uses default bool marshaling for COM.
        /// </summary>
        bool UseHeavyData();
    }
    /// <summary>
    /// Interface of mapping instance.
    /// Description:
    /// A mapping instance is an active instance of mapping, which depends on application (crystal report) document as its source,
    /// and links the application to the adapting tree.
    /// </summary>
    [Guid("B34FB0C9-8B03-4ce0-A88E-8301B653E4DE"), ComVisible(true)]
    public interface IMappingInstance
    {
        /// <summary>
        /// Returned to COM as a SAFEARRAY of IUnknown pointers; changing the element type changes
        /// what COM clients receive.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(XMLTreeInstance))]
        XMLTreeInstance[] GetTreeInstances();
        string GetOutputTempFilePath();
        void SetOutputPath(string path);
        /// <summary>
        /// Validation messages come back as a SAFEARRAY of IUnknown, so COM clients query each
        /// element for IValidateMessage.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        ValidateMessage[] ExecuteAndValidate();
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(ValidateMessage))]
        ValidateMessage[] ExecuteAndValidateEx(bool useTempFile);
        /// <param name="name">Output.Id</param>
        string GetOutputProperty(string name);
    }
}
