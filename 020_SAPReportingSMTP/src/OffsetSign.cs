namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// Time zone offset sign 
    /// </summary>
    public enum OffsetSign
    {
        /// <summary>
        /// UNKNOWN, 0, is the default until a sign is set.
        /// </summary>
        UNKNOWN,

        POSITIVE,

        NEGATIVE
    }
}
