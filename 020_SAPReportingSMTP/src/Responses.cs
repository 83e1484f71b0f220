/*
 * Names SMTP three-digit reply codes so a parsed numeric reply can be cast to a member; the first
 * digit gives the class: 2 done, 3 waiting, 4 transient, 5 permanent failure.
 */
namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// SMTP messages
    /// </summary>
    public enum Responses
    {
        /// <summary>
        /// Zero is the enum default and matches no reply code.
        /// </summary>
        UNKNOWN = 0,
        SYSTEM_STATUS_REPLY = 211,
        HELP_MESSAGE_REPLY = 214,
        SERVICE_READY = 220,
        SERVICE_CLOSING_TRANSMITION_CHANNEL = 221,
        MAIL_ACTION_OK = 250,
        USER_NOT_LOCAL_WILL_FORWARD = 251,
        CANNOT_VERIFY_USER_BUT_OK = 252,
        /// <summary>
        /// 354 is intermediate: the server waits for message data.
        /// </summary>
        START_MAIL_INPUT = 354,
        SERVICE_NOT_AVAILABLE = 421,
        MAILBOX_UNAVAILABLE_BUSY = 450,
        ACTION_ABORTED_ERROR_IN_PROCESSING = 451,
        INSUFFICIENT_SYSTE_STORAGE = 452,
        SYNTAX_ERROR_UNRECOGNIZED_COMMAND = 500,
        SYNTAX_ERROR_IN_ARGUMENTS = 501,
        COMMAND_NOT_IMPLEMENTED = 502,
        BAD_COMMAND_SEQUENCE = 503,
        PARAMETER_NOT_IMPLEMENTED = 504,
        MAILBOX_UNAVAILABLE_POLICY = 550,
        USER_NOT_LOCAL = 551,
        EXCEEDED_STORAGE_ALLOCATION = 552,
        MAILBOX_NAME_SYNTAX_ERROR = 553,
        TRANSACTION_FAILED = 554,
        GMAIL_SYNTAX_ERROR = 555,
        /// <summary>
        /// 601 and 602 lie outside the 2xx to 5xx range servers send.
        /// </summary>
        WAIT_FOR_RESPONSE_TIMED_OUT = 601,
        NO_EMIDIATE_RESPONSE_AVAILABLE = 602
    }
}
