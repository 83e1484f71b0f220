using System;

namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// Type of internet service 
    /// </summary>
    public enum InternetServerTypes
    {
        /// <summary>
        /// UNKNOWN is the default, 0, so MAIL_EXCHANGER must be set explicitly.
        /// </summary>
        UNKNOWN,

        MAIL_EXCHANGER
    }
}
