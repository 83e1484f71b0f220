namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// Mime types that can be attached to the SMTP message.
    /// </summary>
    internal enum MimeTypes
    {
        /// <summary>
        /// UNKNOWN is the default, 0, of an unset attachment type.
        /// </summary>
        UNKNOWN,

        APLICATION
    }
}
