using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SAP.Reporting.SMTP
{
    /// <summary>
    /// Enables to send SMTP plain text mail and test authentication for the remote server.
    /// </summary>
    [Guid("717FBEE0-992F-4ca5-9861-DEFAE2F9E471")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _SMTP
    {
        /// <summary>
        /// Send a SMTP message in a plain text format. 
        /// </summary>
        /// <param name="senderEmailAddress">The mail address name that will be associated with the outgoing mail.</param>
        /// <param name="receiverEmailAddresses">The recipient of the outgoing mail.</param>
        /// <param name="subject">The subject for the outgoing mail.</param>
        /// <param name="body">The body of the mail.</param>
        /// <param name="attachments">List of existing files that need to be added to the message separated by comma.</param>
        /// <param name="relayServer">The SMTP relay server.</param>
        /// <param name="relayServerUserName">The SMTP relay server user name.</param>
        /// <param name="relayServerPassword">The SMTP relay server password.</param>
        /// <param name="relayServerPort">The SMTP relay server port</param>
        void SendSMTPTextMail(
            string senderEmailAddress,
            string receiverEmailAddresses,
            string subject,
            string body,
            string attachments,
            string relayServer,
            string relayServerUserName,
            string relayServerPassword,
            int relayServerPort);

        /// <summary>
        /// Check whether authorithation is needed. Will throw exception if authorization is not allowed.  
        /// </summary>
        /// <param name="relayServer">The SMTP relay server.</param>
        /// <param name="relayServerUserName">The SMTP relay server user name.</param>
        /// <param name="relayServerPassword">The SMTP relay server password.</param>
        /// <param name="relayServerPort">The SMTP relay server port</param>
        void TestAuthentication(            
            string relayServer,
            string relayServerUserName,
            string relayServerPassword,
            int relayServerPort);

    }
}
