namespace DalObjects
{
    /// <summary>
    /// class containing enumeration TransactionLevel
    /// </summary>
    public enum TransactionLevel {
        /* There is no transaction - this is equivalent to a commit=1 for each executed statement */
        None,
        /* Every record that is affected is encapsulated in a separate transaction that is only nested
         * inside any other transaction */
        PerRecord,
        /* All involved records are encapsulated in a single transaction */
        WholeSet
    }
}
