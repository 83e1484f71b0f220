/*
 * Defines the validator's exception hierarchy. A base type derives from ApplicationException, and
 * two subclasses separate rule errors from content errors, so callers can catch either kind alone
 * or both through the base.
 */
using System;

namespace XmlRuleValidator
{
    public class ValidatorException : System.ApplicationException
    {
        public ValidatorException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passes the wrapped exception to the base as its inner exception, so the original cause
        /// stays available to whoever catches this.
        /// </summary>
        public ValidatorException(string message, Exception exception) : base(message, exception)
        {
        }
    }

    public class InvalidRuleException : ValidatorException
    {
        public InvalidRuleException(string message) : base(message)
        {
        }

        public InvalidRuleException(string message, Exception exception) : base(message, exception)
        {
        }
    }

    public class InvalidContentException : ValidatorException
    {
        public InvalidContentException(string message) : base(message)
        {
        }

        public InvalidContentException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
