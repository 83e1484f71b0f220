using System.Collections.Generic;

namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// List of existing attachment encoding within SMTP mail. 
    /// </summary>
    internal enum MimeEncoding
    {
        /// <summary>
        /// UNKNOWN is the default, 0, of an unset encoding.
        /// </summary>
        UNKNOWN,

        BASE64
    }
}
