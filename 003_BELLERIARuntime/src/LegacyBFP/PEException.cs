/*
 * Exceptions whose details live in a Status rather than in the Exception message. Each constructor
 * sets a code and a message format: 001 for invalid rules (shared by the conversion, mapping and
 * regex variants), 002 for a file/statement mismatch, 003 for a failed operation, and 005 for a
 * statement that cannot be created. Argument values fill the {0} placeholders when Status.ToString
 * is called.
 */
using System;

namespace BELLERIA.Runtime.LegacyBFP
{
    /// <summary>
    /// The status field is assigned only by derived constructors; the base Exception message is
    /// left at its default.
    /// </summary>
    public abstract class PEException : Exception
    {
        protected Status status;
        public Status Status
        { get { return status; } }
        protected PEException() { }
    }

    /// <summary>
    /// File format mismatch to see if the rule is legal
    /// </summary>
    public class InvalidRuleException : PEException
    {
        public InvalidRuleException(string strFormatName)
        {
            this.status = new ErrorStatus();
            this.status.Code = "001";
            this.status.Message = "Invalid file format {0}";
            // The format name becomes argument 0 and fills {0} in this message and in the messages
            // set by derived classes.
            this.Status.Arguments.Add(strFormatName);
        }
    }
    public class InvalidCRuleException : InvalidRuleException
    {
        public InvalidCRuleException(string strFormatName) : base(strFormatName)
        {
            // Only the message text changes; code 001 and the format-name argument come from the
            // base constructor.
            this.status.Message = "Invalid conversion rule in file format {0}";
        }
    }
    public class InvalidMRuleException : InvalidRuleException
    {
        public InvalidMRuleException(string strFormatName) : base(strFormatName)
        {
            this.status.Message = "Invalid mapping rule in file format {0}";
        }
    }
    public class InvalidRegexException : InvalidCRuleException
    {
        public InvalidRegexException(string strRegex, string strTagName, string strAlias, string strFormatName)
            : base(strFormatName)
        {
            // Braces from the regex and names are doubled so that Status.ToString does not read
            // them as placeholders. For example, \d{3} is stored as \d{{3}} and formats back to
            // \d{3}. The appended {0} stays a real placeholder for the format name. The alias is
            // shown as the node and the tag name as the node ID.
            this.status.Message = string.Format("Invalid regular expression syntax: {0} in node {2} (Node ID: {1})", strRegex, strTagName, strAlias).Replace("{", "{{").Replace("}", "}}");
            this.status.Message += "  in file format {0}";
        }
    }
    /// <summary>
    /// File format and Bank Statement format do not match
    /// </summary>
    public class FileDismatchRuleException : PEException
    {
        public FileDismatchRuleException()
        {
            this.status = new ErrorStatus();
            this.status.Code = "002";
            this.status.Message = "File format and bank statement mismatch";
        }
    }
    /// <summary>
    /// Other exception happened in process
    /// </summary>
    public class OperationFailedException : PEException
    {
        public OperationFailedException()
        {
            this.status = new ErrorStatus();
            this.status.Code = "003";
            this.status.Message = "Operation failed";
        }
        public OperationFailedException(Exception e)
            : this()
        {
            // Runs after this() and replaces its status with one that also holds the inner
            // exception.
            this.status = new ErrorStatus(e);
            this.status.Code = "003";
            this.status.Message = "Operation failed. Details: " + e.ToString();
        }
    }

    /// <summary>
    /// Error happended when reading from interface
    /// </summary>
    public class DIOperationException : PEException
    {
        public DIOperationException(string strStatementNo, Exception e)
        {
            this.status = new ErrorStatus( e);
            this.status.Code = "005";

            // {0} is filled by the statement number added next; the exception text is appended
            // after the placeholder.
            this.status.Message = "Bank statement #{0} can not be created. Details: " + e.ToString();
            this.Status.Arguments.Add(strStatementNo);
        }
    }
}
