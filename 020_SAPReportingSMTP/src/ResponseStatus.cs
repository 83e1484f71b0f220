namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// Main categories of FTP responses.
    /// </summary>
    public enum ResponseStatus
    {
        /// <summary>
        /// UNKNOWN is first, so it is the default value, 0, of an unset status.
        /// </summary>
        UNKNOWN,

        POSITIVE_PRELIMINARY,

        POSITIVE_COMPLETION,

        POSITIVE_INTERMEDIATE,

        NEGATIVE_TRANSIENT,

        NEGATIVE_PERMANENT,

        NO_RESPONSE
    }
}
