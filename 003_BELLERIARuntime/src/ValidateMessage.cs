using System;
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime
{
    /// <summary>
    /// Defines the severity of the Validate Message
    /// </summary>
    public enum ValidateMessageSeverity { Error = 1, Warning, Info }

    /// <summary>
    /// Interacts with a COM client
    /// </summary>
    [Guid("9E721716-3EE0-47c0-98E3-0FCCDA5E5D8D"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class ValidateMessage : IValidateMessage
    {
        /// <summary>
        /// Starts as an empty string so GetText never returns null when the parameterless
        /// constructor is used; the other string fields stay null until set.
        /// </summary>
        private string msg = string.Empty;
        /// <summary>
        /// Holds a ValidateMessageSeverity value as an int (Error = 1, Warning = 2, Info = 3),
        /// because COM clients read it through GetSeverity; zero means no severity was given.
        /// </summary>
        private int severity;
        private string treeUID;
        /// <summary>
        /// Stays 0 unless the error-data constructor sets it.
        /// </summary>
        private int mappingUID;
        private string name;
        private string data;
        private string exceptionMsg;

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public ValidateMessage()
        {}

        /// <summary>
        /// Constructor, taking only values required as parameters 
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="severity">int</param>
        /// <param name="treeUID">string</param>
        public ValidateMessage(string s, int severity, string treeUID)
        {
            // Each richer constructor chains to this one, so text, severity and tree id are always
            // set first.
            msg = s;
            this.severity = severity;
            this.treeUID = treeUID;
        }

        /// <summary>
        /// Constructor, for error data
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="severity">int</param>
        /// <param name="treeUID">string</param>
        /// <param name="name"></param>
        /// <param name="data"></param>
        /// <param name="mappingUID"></param>
        public ValidateMessage(string s, int severity, string name, string data, string treeUID, int mappingUID)
            : this(s, severity, treeUID)
        {
            this.data = data;
            this.name = name;
            this.mappingUID = mappingUID;
        }

        /// <summary>
        /// Complete contructor
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="severity">int</param>
        /// <param name="treeUID">string</param>
        /// <param name="name"></param>
        /// <param name="data"></param>
        /// <param name="mappingUID"></param>
        /// <param name="exception"></param>
        public ValidateMessage(string s, int severity, string name, string data, string treeUID, int mappingUID, string exception)
            : this(s, severity, name, data, treeUID, mappingUID)
        {
            // Only this constructor sets the exception text; messages built otherwise return null
            // from GetExceptionMessage.
            this.exceptionMsg = exception;
        }

       #region Methods

        /// <summary>
        /// Text (COM Dispatch only)
        /// </summary>
        [ComVisible(true)]
        public string GetText()
        {
            return msg;
        }

        /// <summary>
        /// Severity (COM Dispatch only)
        /// </summary>
        [ComVisible(true)]
        public int GetSeverity()
        {
            return severity;
        }

        /// <summary>
        /// GetTreeUID
        /// </summary>
        /// <returns></returns>
        [ComVisible(true)]
        public string GetTreeUID()
        {
            return treeUID;
        }

        /// <summary>
        /// GetData
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        public string GetData()
        {
            // ComVisible(false) and absent from IValidateMessage, so only managed callers can read
            // the data, name and mapping id.
            return data;
        }

        /// <summary>
        /// GetName
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Getter for mappingUID
        /// </summary>
        /// <returns></returns>
        [ComVisible(false)]
        public int GetMappingUID()
        {
            return mappingUID;
        }

        /// <summary>
        /// GetExceptionMessage
        /// </summary>
        /// <returns></returns>
        [ComVisible(true)]
        public string GetExceptionMessage()
        {
            // Visible to COM and declared on IValidateMessage, unlike GetData, GetName and
            // GetMappingUID.
            return exceptionMsg;
        }
        #endregion
    }
}
