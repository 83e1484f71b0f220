namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// Categories of FTP codes
    /// </summary>
    public enum ResponseCategory
    {
        /// <summary>
        /// UNKNOWN is the default value, 0, of an unset category.
        /// </summary>
        UNKNOWN,

        SYNTAX,

        INFORMATION,

        CONNECTION,

        SYSTEM
    }
}
