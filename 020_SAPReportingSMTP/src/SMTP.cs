using System;

using System.Security;
using System.Threading;
using System.Net.Sockets;

namespace SAP.Reporting.SMTP
{ 
	/// <summary>
	///		A class to send E-mail using the smtp protocol. 
	///		The SMTP client component that implements this protocol
	///		uses the following commands:
	///		
	///		• HELO
	///		• EHLO
	///		• AUTH LOGIN
	///		• MAIL
	///		• RCPT
	///		• DATA
	///		• QUIT
	///</summary>
	public class SMTP : _SMTP
	{
		/// <summary>SMTP.RESPONSE_TIMEOUT
		///		Time (ms) to wait for a single response from the server.
		///		120 seconds
		///</summary>
		public const int RESPONSE_TIMEOUT=120000;

		#region Constructors

		/// <summary>SMTP.SMTP
		///		Default constructor
		///</summary>
		public SMTP()
		{
		}
		#endregion

			#region TestAuthentication
			#region Arguments
			/// <summary>SMTP.TestAuthentication Test conditions prior to sending the message
			///		Tests if a server supports authentication and if the username/password given in the
			///		arguments is valid on that server.
			///</summary>
			/// <param name="relayServer">
			///     The ServerName of the relay Server through which to send the mail
			///	</param>
			/// <param name="relayServerUserName">
			///		The UserName listed at the AuthenticationServer
			///	</param>
			/// <param name="relayServerPassword">
			///     The Password listed at the AuthenticationServer
			///	</param>
			/// <param name="relayServerPort">
			///     The port at which the relay server is accepting 
			///     the smtp commands.  (Use Port 25 for SMTP)
			///	</param>
			///	<exception cref="ArgumentNullException">
			///     If the passed relayserver is null
			///	</exception>
			///	<exception cref="ArgumentException">
			///     If the passed port number is out of bounds or the relayserver is an empty string
			///	</exception>
			///	<exception cref="Exception">
			///     If for some reason the server doesn't accept authenticationtest at the moment
			///	</exception>
			public void TestAuthentication(string relayServer, string relayServerUserName, string relayServerPassword,
				int relayServerPort)
			{
				// Null user name and password become empty strings below. An empty user name
				// selects the HELO path instead of AUTH LOGIN.
				if (relayServer==null) 
				{
					System.ArgumentNullException argNullEx = new ArgumentNullException("relayServer", 
						"You must specify a relayserver to authenticate to");
					throw argNullEx;
				}
				
				if (relayServerUserName==null)
				{
					relayServerUserName=string.Empty;

				}
				if (relayServerPassword==null)
				{
					relayServerPassword=string.Empty;
				}
				
				// The password is deliberately left out of this trace line.
				Utils.TraceVerbose("TestAuthentication called with relayServer: "+relayServer+", relayServerUserName: "+
				relayServerUserName+", relayServerPort: "+relayServerPort.ToString());

				// Check arguments
				if (relayServer=="")
				{
					ArgumentException argEx = new ArgumentException("You must specify a relayserver to authenticate to", "relayServer");
					throw argEx;
				}

				// Only negative port numbers are rejected here. Any other value is handed to
				// InternetHostConnection as given.
				if (relayServerPort<0)
				{
					ArgumentException argEx = new ArgumentException("The port must be a number between 0 and 65536 and be supported by the relayserver. The most common port for mail is 25 (used for SMTP).");
					throw argEx;
				}
				#endregion Arguments

				InternetHostConnection hostConnection = null;
				string userCommand=string.Empty;
				SMTPResponse serverResponse=null;

				//Step 1)
				try
				{
					//make a new host connection at the specified relay server.
					hostConnection = new InternetHostConnection(relayServer, relayServerPort);

					// PERMISSION_DENIED and REFUSED share one message. TEMPORARY_ERROR and UNKNOWN
					// fall through to the generic one.
					if (hostConnection.Status != ConnectionStatus.SUCCESS)
					{
						//connection failed, handle by throwing an exception
						if (hostConnection.Status == ConnectionStatus.PERMISSION_DENIED || hostConnection.Status == ConnectionStatus.REFUSED)
						{
							Exception ex = new Exception("The server provided in the relayServerAddress argument did not accept the connection. Maybe the server is set up to accept connections on a different port?");
							throw ex;
						}
						else if (hostConnection.Status == ConnectionStatus.TIMEOUT)
						{
							Exception ex = new Exception("The connection attempt to the server provided in the relayServerAddress argument timed out. Maybe you don't have permissions on your net to access this server, or maybe the server is temporarily unavailable?");
							throw ex;
						}
						else 
						{
							Exception ex = new Exception("A connection to the server provided in the relayServerAddress argument could not be established");
							throw ex;
						}
					}

					#region Initial responses from SMTP-server

					// Check message from server
					// According to the smtp-protocol, the server should follow with 220 <ip or hostname> SMTP-service
					
					serverResponse = new SMTPResponse(receiveResponse(hostConnection, true, SMTP.RESPONSE_TIMEOUT));

					// The greeting must be 220. A 601 built by receiveResponse means no greeting
					// arrived within RESPONSE_TIMEOUT.
					if (serverResponse.ID != Responses.SERVICE_READY)
					{
						if (serverResponse.ID == Responses.WAIT_FOR_RESPONSE_TIMED_OUT)
						{
							// The server responded to late, we need to handle this.
							// normal responsetimes according to RFC821 should be well below a minute
							Exception ex = new Exception("The wait for a response from the server on TCP-port 25 timed out. It might be that the server don't allow connections to TCP-port 25. In that case, try to use a relay-server to solve the problem. Probably more likely, the server is just too busy at the moment. Try again later");
							throw ex;
						}
						else
						{
							Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
							throw ex;
						}
					}

					// Authenticate to the server if the user provided the required information
					// Otherwise login to the server

					#endregion Initial responses from SMTP-server

					#region Authentication to relayserver or sending mail without authentication
					
					if (relayServerUserName!="")
					{						
						// authenticateToServer sends its own EHLO, so no HELO is sent on this
						// path.
						authenticateToServer(hostConnection, relayServerUserName, relayServerPassword);
					}
					else
					{
						// Without credentials, the test is a HELO plus a trial MAIL FROM. No RCPT
						// or DATA follows, and the QUIT in finally ends the open transaction.
						userCommand="HELO "+DNSUtils.GetLocalHostName()+"\r\n";
						serverResponse = sendSMTPCommand(hostConnection, userCommand);
						if (!serverResponse.Success)
						{
							Exception ex = new Exception("An error occured during testing of authentication. Error response was: "+serverResponse.Text);
							throw ex;

						}

						//Test a MAIL FROM transaction

						userCommand="MAIL FROM:Someone@anything.com\r\n";
						serverResponse = sendSMTPCommand(hostConnection, userCommand);
						// A syntax-category reply (x0x) or one of the two listed codes leads to
						// one retry with angle brackets. Any other failure ends the test.
						if (!serverResponse.Success) 
						{
							// Check for syntax error in the sender-name
							// might be the case that the server is facing it as a command
							// it is very unlikely that it would be a malformed e-mail address here
							if ((serverResponse.Category == ResponseCategory.SYNTAX) || 
								(serverResponse.ID == Responses.MAILBOX_NAME_SYNTAX_ERROR) ||
								(serverResponse.ID == Responses.GMAIL_SYNTAX_ERROR))
							{
								// The MAIL FROM command failed, try again with brakets around the EmailAddress-
								// According to RFC821 this is legal syntax:
								// MAIL FROM:<SP> <reverse-path> <CRLF>
								userCommand="MAIL FROM:<Someone@anything.com>\r\n";
								serverResponse = sendSMTPCommand(hostConnection, userCommand);										

								if (!serverResponse.Success) 
								{
									Exception ex = new Exception("An error occured during testing of authentication. Error response was: "+serverResponse.Text);
									throw ex;
								}
							}
							else	
							{
								Exception ex = new Exception("An error occured during testing of authentication. Error response was: "+serverResponse.Text);
								throw ex;
							}

						}

					}

					#endregion Authentication to relayserver or sending mail without authentication

					#region Catch and finally
				}
				catch (Exception ex)
				{
					// Error occured during the smtp-dialog
					// Quit the dialog and raise the error

					Utils.TraceError(ex);
					// clean up should be perfomed and the connection terminated 
					// before raising the exception.
					// The statements for these relocations are provided in the finally block below

					throw;
				}
				finally
				{
					// The finally block runs on success and on failure alike. QUIT is sent only
					// while the socket is still connected, and its reply is read but ignored. The
					// socket is closed either way once the connection had succeeded.
					if (hostConnection != null)
					{
						// We need to guarantee that the socket is properly closed,
						// because this code would not have to work on closed sockets
						if (hostConnection.Status == ConnectionStatus.SUCCESS)
						{
							// Check if the socket is connected
							if (hostConnection.Connection.Connected)
							{
								// Quit the dialog and close the socket
								userCommand="QUIT\r\n";
								sendSMTPCommand(hostConnection, userCommand);

								hostConnection.Connection.Shutdown(SocketShutdown.Both);
							}
							hostConnection.Connection.Close();
						}
					}				
				}
				#endregion Catch and finally

			}
			#endregion TestAuthentication

			#region SendSMTPTextMail
			/// <summary>
			/// Send a SMTP text mail using one or more receipients and a character delimited string of attachment filenames.
			/// This function is usefull for service users who wants to use
			/// a character delimited string of attachment filenames
			/// instead of a manualy controlFlow of files.
			/// </summary>
			/// <param name="senderEmailAddress">
			///     The email-address of the sender
			///	</param>
			/// <param name="receiverEmailAddresses">
			///     A list of email-addresses the receivers of the mail seperated via ',' or ';' or a tab
			///	</param>
			/// <param name="subject">
			///     The subject of the mail
			///	</param>
			/// <param name="body">
			///     The body of the mail
			///	</param>
			/// <param name="attachments">
			///     A list of filenames of files which to attach seperated via ',' or ';' or a tab
			///	</param>
			/// <param name="relayServer">
			///     The ServerName of the relay Server through which to send the mail
			///	</param>
			/// <param name="relayServerUserName">
			///		The UserName listed at the AuthenticationServer
			///	</param>
			/// <param name="relayServerPassword">
			///     The Password listed at the AuthenticationServer
			///	</param>
			/// <param name="relayServerPort">
			///     The port at which the relay server is accepting the mail-delivery.  (Use Port 25 for SMTP)
			///	</param>
			///	<exception cref="ArgumentNullException">
			///     If the sender's email address is null
			///	</exception>
			///	<exception cref="ArgumentException">
			///     If the sender's email address is empty or any of the recievers are malformed or 
			///     the port number of the relayserver is out of bounds
			///	</exception>
			///	<exception cref="Exception">
			///     If for some reason the server doesn't accept the mail at the moment
			///	</exception>
			public void SendSMTPTextMail(string senderEmailAddress, string receiverEmailAddresses, 
				string subject, string body, string attachments, 
				string relayServer, 
				string relayServerUserName, string relayServerPassword, 
				int relayServerPort)
			{

				#region Check arguments

				InternetMessage mailMessage = null;
				string[] receivers=null;
				string[] attachedfiles=null;
				
				// Sender and receivers are required. The other string arguments are normalized
				// from null to empty so the checks below can compare with "".
				if (senderEmailAddress==null)
				{
					System.ArgumentNullException argNullEx = new System.ArgumentNullException("senderEmailAddress", "You must provide a sender email-address");
					throw argNullEx;
				}

				if (receiverEmailAddresses==null)
				{
					System.ArgumentNullException argNullEx = new ArgumentNullException("recieverEmailAddresses", "You must provide at least one reciever email-address");
					throw argNullEx;
				}

				if (subject==null) 
				{
					subject=string.Empty;
				}

				if (attachments==null) 
				{
					attachments=string.Empty;
				}
				if (relayServer==null)
				{
					relayServer=string.Empty;
				}

				if (relayServerUserName==null)
				{
					relayServerUserName=string.Empty;
				}

				if (relayServerPassword==null)
				{
					relayServerPassword=string.Empty;
				}

				// The password is not part of this trace line.
				Utils.TraceInfo("SendSMTPTextMail is called with senderEmailAddress: "+senderEmailAddress+", receiverEmailAddresses: "+
					receiverEmailAddresses+", subject: "+ subject+", attachments: "+attachments+
					" , relay server: "+relayServer+" and relayServerUser:  "+relayServerUserName);

				if (senderEmailAddress=="")
				{
					ArgumentException argEx = new ArgumentException("You must provide a sender email-address","senderEmailAddress");
					throw argEx;
				}

				if (receiverEmailAddresses=="") 
				{
					ArgumentException argEx = new ArgumentException("You must provide at least one reciever email-address", "recieverEmailAddresses");
					throw argEx;
				}

				if (relayServerPort<0) 
				{
					ArgumentException argEx = new ArgumentException("The port must be a number between 0 and 65536 and be supported by the relayserver. The most common port for mail is 25 (used for SMTP).","relayServerPort");
					throw argEx;
				}

				#endregion Check arguments

				try
				{

					#region Construct the internetmail

					// Construct the email according to the arguments
					mailMessage = new InternetMessage();

					//Split the string of recievers
					receivers=receiverEmailAddresses.Split(',');

					if (receivers.Length<=1)
					{
						receivers=receiverEmailAddresses.Split(';');
						if (receivers.Length<=1)
						{
							receivers=receiverEmailAddresses.Split(Convert.ToChar(09));
						}
					}

					//Split the string of attached files
					attachedfiles=attachments.Split(',');

					// Attachment names follow the same comma, semicolon, then tab rule as
					// receivers.
					if (attachedfiles.Length<=1)
					{
						attachedfiles=attachments.Split(';');
						if (attachedfiles.Length<=1)
						{
							attachedfiles=attachments.Split(Convert.ToChar(09));
						}
					}

					//Add each segment of the mail
					mailMessage.AddFrom(senderEmailAddress);
					// MAIL FROM is the message's sender.
					mailMessage.SetSender(senderEmailAddress);
					
					foreach (string r in receivers) 
					{
						// Each entry is trimmed. Unlike attachments, empty entries are not skipped
						// here.
						mailMessage.AddTo(r.Trim());
					}
					mailMessage.SetSubject(subject);
					mailMessage.SetBody(body);
					
					foreach (string a in attachedfiles)
					{
						// An empty list splits into one empty name: no attachment.
						if (a.Trim().Length > 0)
							mailMessage.AddAttachment(a);
					}
					

					#endregion Construct the internetmail

					#region Send the internetmail

					// An empty relay server, including a null one normalized above, means direct
					// delivery to the mail exchangers of each recipient domain.
					if (relayServer!="")
					{
						//Send through a relay-server
						SendSMTPMailThroughRelayServer(mailMessage,relayServer, 
							relayServerUserName,relayServerPassword, 
							relayServerPort);
					}
					else
					{
						//Send without use of relacy server (direct send)
						SendSMTPMail(mailMessage);
					}


					#endregion Send the internetmail


					#region Catch // try
				}
				catch (Exception ex) 
				{
					Utils.TraceError(ex);
					// throw; keeps the original stack trace after the error is traced.
					throw;
				}
				#endregion Catch // try
			}
			#endregion SendSMTPTextMail

		#region SendSMTPMailThroughRelayServer

		/// <summary>
		/// Handles bulk e-mail messaging through a relay server
		/// </summary>
		/// <param name="mailMessage">
		///     The InternetMessage containing the envelope
		///		and the message (body)
		///	</param>
		/// <param name="relayServerAddress">
		///     The ServerName of the relay Server through which to send the mail
		///	</param>
		/// <param name="relayServerUserName">
		///		The UserName listed at the AuthenticationServer
		///	</param>
		/// <param name="relayServerPassword">
		///     The Password listed at the AuthenticationServer
		///	</param>
		/// <param name="relayServerPort">
		///     The port at which the relay server is accepting 
		///     the smtp commands.  (Use Port 25 for SMTP)
		///	</param>
		public void SendSMTPMailThroughRelayServer(InternetMessage mailMessage, 
			string relayServerAddress,
			string relayServerUserName,
			string relayServerPassword,
			int relayServerPort)
		{
			try
			{
				sendSMTPMailToRelayServer(mailMessage, relayServerAddress, 
										  relayServerUserName, relayServerPassword, 
										  relayServerPort);
			}
			catch (Exception ex)
			{
				// Only the message is traced here; the exception itself is rethrown unchanged.
				Utils.TraceError(ex.Message);
				throw;
			}
		}
		#endregion SendSMTPMailThroughRelayServer
		
		#region SendSMTPMail

		/// <summary>
		/// Handles bulk e-mail messaging
		///		A message may be sent from one sender to one or more recipients using the
		///		MAIL command followed by one or more RCPT commands;
		///		following this, the message is transmitted via the DATA command.
		///		The mail is sent separately to the mail exchangers of each recipient domain.
		/// </summary>
		/// <param name="mailMessage">
		///     The InternetMessage containing the envelope
		///		and the message (body)
		///	</param>
		public void SendSMTPMail(InternetMessage mailMessage)
		{
			string[] domainNames=null;
			try
			{
				// Split the e-mail into subdocuments for each domain
				domainNames = mailMessage.RecipientDomains;	
				// Each domain gets its own connection and transaction. An exception on one domain
				// stops the loop, so earlier domains have already received the mail and later ones
				// are not attempted.
				foreach (string domainName in domainNames)
				{
					sendSMTPMailToDomain(mailMessage, domainName);
				}

			}
			catch (Exception ex)
			{
				Utils.TraceError(ex.Message);
				throw;
			}
		}

		#endregion SendSMTPMail

		#region sendSMTPMailToRelayServer

		/// <summary>
		/// Routes mail through a relay server
		/// </summary>
		/// <param name="mailMessage">
		///     The InternetMessage containing the envelope
		///		and the message (body)
		///	</param>
		/// <param name="relayServerAddress">
		///     The ServerName of the relay Server through which to send the mail
		///	</param>
		/// <param name="relayServerUserName">
		///		The UserName listed at the AuthenticationServer
		///	</param>
		/// <param name="relayServerPassword">
		///     The Password listed at the AuthenticationServer
		///	</param>
		/// <param name="relayServerPort">
		///     The port at which the relay server is accepting 
		///     the smtp commands.  (Use Port 25 for SMTP)
		///	</param>
		private void sendSMTPMailToRelayServer(InternetMessage mailMessage, 
			string relayServerAddress,
			string relayServerUserName,
			string relayServerPassword,
			int relayServerPort)
			
		{
			InternetHostConnection hostConnection = null;
			string userCommand=string.Empty;
			SMTPResponse serverResponse=null;

			// The password is not part of this trace line.
			Utils.TraceVerbose("SendSMTPMailToRelayServer called with relayServerAddress: "+relayServerAddress+", relayServerUserName: "+
				relayServerUserName+", relayServerPort: "+relayServerPort.ToString());

			try
			{
				//Step 1)
				//make a host connection to the user specified port at the
				//user specified relay server
				hostConnection = new InternetHostConnection(relayServerAddress, relayServerPort);

				if (hostConnection.Status != ConnectionStatus.SUCCESS)
				{
					//connection failed, handle by throwing an exception
					if (hostConnection.Status == ConnectionStatus.PERMISSION_DENIED || hostConnection.Status == ConnectionStatus.REFUSED)
					{
						Exception ex = new Exception("The server provided in the relayServerAddress argument did not accept the connection. Maybe the server is set up to accept connections on a different port?");
						throw ex;
					}
					else if (hostConnection.Status == ConnectionStatus.TIMEOUT)
					{
						Exception ex = new Exception("The connection attempt to the server provided in the relayServerAddress argument timed out. Maybe you don't have permissions on your net to access this server, or maybe the server is temporarily unavailable?");
						throw ex;
					}
					else 
					{
						Exception ex = new Exception("A connection to the server provided in the relayServerAddress argument could not be established. Sending e-mail failed");
						throw ex;
					}
				}

				#region Initial responses from SMTP-server

				// Check message from server
				//According to the smtp-protocol, the server should follow with 220 <ip or hostname> SMTP-service
				
				serverResponse = new SMTPResponse(receiveResponse(hostConnection, true, SMTP.RESPONSE_TIMEOUT));

				if (serverResponse.ID != Responses.SERVICE_READY)
				{
					if (serverResponse.ID == Responses.WAIT_FOR_RESPONSE_TIMED_OUT)
					{
						// The server responded to late, we need to handle this.
						// normal responsetimes according to RFC821 should be well below a minute
						Exception ex = new Exception("The wait for a response from the server on TCP-port 25 timed out. It might be that the server don't allow connections to TCP-port 25. In that case, try to use a relay-server to solve the problem. Probably more likely, the server is just too busy at the moment. Try again later");
						throw ex;
					}
					else
					{
						Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
						throw ex;
					}
				}

				// Authenticate to the server if the user provided the required information
				// Otherwise login to the server
				#endregion Initial responses from SMTP-server

				#region Authenticate
					
				if (relayServerUserName!="")
				{
					try
					{
						// No exceptions, authentication success						
						authenticateToServer(hostConnection, relayServerUserName, relayServerPassword);
					}
					catch (Exception ex)
					{
						Exception genericEx = new Exception("An error occured during authentication to the server. Sending mail failed", ex);
						throw genericEx;
					}

				}
				else
				{
					// HELO is used only when no user name is given. The AUTH path opens the
					// session with EHLO instead.
					userCommand="HELO "+DNSUtils.GetLocalHostName()+"\r\n";
					serverResponse = sendSMTPCommand(hostConnection, userCommand);
					if (!serverResponse.Success)
					{
						Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
						throw ex;
					}
				}
				#endregion Authenticate
				
				// We don't send to multiple domains, only to one specific relay server
				// Therefor we use string.Empty indicating that we want to send to all recipients
				// the receiving server (i.e. smtp relay) will then divide and get responsible of
				// the forwarding of the email the the correct recipients.
				this.communicateInternetMessageWithEnvelope(hostConnection, mailMessage, string.Empty);

				//The message should now be sent
			}
			#region Catch, Finally (Block)
			finally
				{
					if (hostConnection != null)
					{
						// We need to guarantee that the socket is properly closed,
						// because this code would not have to work on closed sockets
						if (hostConnection.Status == ConnectionStatus.SUCCESS)
						{
							// Check if the socket is connected
							if (hostConnection.Connection.Connected)
							{
								// Quit the dialog and close the socket
								userCommand="QUIT\r\n";
								sendSMTPCommand(hostConnection, userCommand);

								hostConnection.Connection.Shutdown(SocketShutdown.Both);
							}
							hostConnection.Connection.Close();
						}
					}				
				}
			#endregion Catch, Finally (Block)

		}
		#endregion sendSMTPMailToRelayServer
		
		#region sendSMTPMailToDomain

		/// <summary>SMTP.sendSMTPMailToDomain Routes mail through a specific domain
		///		Handles one domain id
		///</summary>
		/// <param name="mailMessage">
		///     The InternetMessage containing the envelope
		///		and the message (body)
		///	</param>
		/// <param name="domainName">
		///     The name of the domain to which to route the mail.
		///	</param>

		private void sendSMTPMailToDomain(InternetMessage mailMessage, string domainName)
		{
			InternetHostConnection hostConnection = null;
			InternetHostConnections hostConnections = null;
			SMTPResponse serverResponse=null;

			string userCommand=string.Empty;
			bool connectionSuccess=false;

			Utils.TraceVerbose("SendSMTPMailToDomain called with domainName: "+ domainName);

			try
			{
				// Step 1)
				// Find the mail exchange servers for the specifed domain

				hostConnections = new InternetHostConnections(domainName, InternetServerTypes.MAIL_EXCHANGER);

				// Step 2) 
				// Try to connect to one of the mail exchanger servers
				hostConnection = hostConnections.FirstValidConnection();

				// Exchangers are tried in the order InternetHostConnections returns them, but only
				// until one greets with 220. After a good greeting, a HELO or delivery failure
				// throws rather than moving on to the next exchanger.
				while (hostConnection!=null && !connectionSuccess)
				{
					#region Initial responses from SMTP-server

					// Check message from server
					//According to the smtp-protocol, the server should follow with 220 <ip or hostname> SMTP-service
					
					serverResponse = new SMTPResponse(receiveResponse(hostConnection, true, SMTP.RESPONSE_TIMEOUT));
					if (serverResponse.ID != Responses.SERVICE_READY)
					{
						if (serverResponse.ID==Responses.WAIT_FOR_RESPONSE_TIMED_OUT)
						{
							Utils.TraceInfo("The wait for a response from the server on TCP-port 25 timed out. It might be that the server don't allow connections to TCP-port 25. In that case, try to use a relay-server to solve the problem. Probably more likely, the server is just too busy at the moment. Trying next server in the list");
							// A missing greeting is only traced, and the next exchanger is tried.
							hostConnection = hostConnections.NextValidConnection();
						}
						else
						{
							Utils.TraceInfo("An error occured during smtp-session. Error response was: "+serverResponse.Text);
							hostConnection = hostConnections.NextValidConnection();
						}
					}
					else
					{

						userCommand="HELO "+DNSUtils.GetLocalHostName()+"\r\n";
						serverResponse = sendSMTPCommand(hostConnection, userCommand);
						if (!serverResponse.Success)
						{
							Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
							throw ex;
						}

						#endregion Initial responses from SMTP-server

						#region Communication with Relay/mailexchangers
						//Authentication is not expected at the mailexchangers

						communicateInternetMessageWithEnvelope(hostConnection, mailMessage, domainName);

						connectionSuccess = true;
						
						#endregion Communication with Relay
					}
				}

				// This is reached when no exchanger was found, or none gave a 220 greeting.
				if (!connectionSuccess)
				{
					Exception ex = new Exception("An error prevented the mail from being sent");
					throw ex;
				}
				#region catch finally
	
			}
			finally
			{
				// hostConnection is the last one tried. It is null when the list ran out, so then
				// nothing is closed here.
				if (hostConnection != null)
				{
					// We need to guarantee that the socket is properly closed,
					// because this code might not reach the exception at the end
					// of the try block above if the users arguments are wrong
					if (hostConnection.Status == ConnectionStatus.SUCCESS)
					{
						// Check if the socket is itself properly closed
						if (hostConnection.Connection.Connected)
						{
							// Quit the dialog and close the socket properly
							userCommand="QUIT\r\n";

							// We don't bother, we just want to close the socket
							sendSMTPCommand(hostConnection, userCommand);

							hostConnection.Connection.Shutdown(SocketShutdown.Both);
						}
						hostConnection.Connection.Close();
					}
				}
			}

			#endregion catch finally
		}

		#endregion sendSMTPMailToDomain

			#region Private METHODS
		#region receiveResponse

			/// <summary>
			/// SMTP.receiveResponse Recieves a response from the server and return as a string
			/// </summary>
			/// <param name="hostConnection">
			///     The connection to receive a response from
			///	</param>
			/// <param name="waitForResponse">
			///     A boolean indicating if we should wait for a response or not
			///	</param>
			/// <param name="millisecondsToWaitForResponse">
			///     The number of milliseconds to wait for a response
			///	</param>
			/// <returns>
			///     A string representing the response received from the server
			///	</returns>
		
		private string receiveResponse(InternetHostConnection hostConnection, bool waitForResponse, int millisecondsToWaitForResponse) 
		{
			byte[] data = null;
			char[] buffer = null;
			string responseStr=string.Empty;
			int index=0;
			int numBytes=0;
			int numBytesReceived=0;
			int millisecondsWaited=0;

			if (hostConnection == null) 
			{
				ArgumentNullException argNullEx = new ArgumentNullException("hostConnection");
				throw argNullEx;

			}
			if (hostConnection.Status!=ConnectionStatus.SUCCESS) 
			{
				ArgumentException argEx = new ArgumentException("The connection provided was no valid connection","hostConnection");
				throw argEx;

			}

			// Give the remote server time to respond
			if (waitForResponse)
			{
				millisecondsWaited=0;
				// This polls every 10 ms. With RESPONSE_TIMEOUT, that is up to 12000 polls, and
				// the loop gives up once more than 120000 ms have been counted. The calling thread
				// is blocked for that time.
				while (hostConnection.Connection.Available<=0)
				{
					System.Threading.Thread.Sleep(10);
					millisecondsWaited=millisecondsWaited+10;
					if (millisecondsWaited>millisecondsToWaitForResponse)
					{
						break;
					}
				}
			}

			// Read as high numbers of bytes as possible
			numBytes = hostConnection.Connection.Available;
			
			// Check if there was no response available
			if (numBytes <= 0)
			{
				if (waitForResponse)
				{
					Utils.TraceError("The wait for response was greater than "+millisecondsToWaitForResponse.ToString()+" milliseconds. The wait for response timed out");
					// A made-up 601 reply lets callers handle a timeout like any server reply.
					// SMTPResponse puts 6xx codes in NO_RESPONSE, and Success is false for them.
					return "601 The wait for a response from the server timed out";
				}
				else
				{
					Utils.TraceInfo("No response was available from the server");
					// An empty string becomes NO_EMIDIATE_RESPONSE_AVAILABLE in SMTPResponse
					// instead of an exception.
					return string.Empty;
				}
			}

			// Recieve the response from the smtp-server until the last line of the reply has arrived
			while (true)
			{
				data = new byte[numBytes];
				// At most the number of bytes reported as available is read in one call.
				numBytesReceived = hostConnection.Connection.Receive(data, numBytes, SocketFlags.None);

				// Convert from byte to char-array
				buffer = new char[numBytesReceived];
				for (index=0; index<numBytesReceived; index++) 
				{
					// Each byte becomes the char with the same code (0 to 255). No multi-byte
					// decoding is done.
					buffer[index] = Convert.ToChar(data[index]);
				}
				// Convert char[] to string
				responseStr = responseStr + new string(buffer);

				// Multi-line replies such as EHLO arrive as "250-" lines ending in one "250 "
				// line. Reading continues until that final line or until a receive returns
				// nothing.
				if (numBytesReceived <= 0 || isCompleteReply(responseStr))
				{
					break;
				}

				// Wait for the rest of the reply
				millisecondsWaited=0;
				// If nothing more arrives within the limit, the text collected so far is returned
				// as the reply.
				while (hostConnection.Connection.Available<=0 && millisecondsWaited<=millisecondsToWaitForResponse)
				{
					System.Threading.Thread.Sleep(10);
					millisecondsWaited=millisecondsWaited+10;
				}
				numBytes = hostConnection.Connection.Available;
				if (numBytes <= 0)
				{
					break;
				}
			}
			Utils.TraceInfo("The response from the server was: "+responseStr);
			return responseStr;

		}

		/// <summary>
		/// SMTP.isCompleteReply Checks if the last line of a reply has been received
		/// </summary>
		private static bool isCompleteReply(string response)
		{
			// A reply is complete when it ends in a newline and its last line is not a "ddd-"
			// continuation line. Example: "250-a\r\n250 b\r\n" is complete, while "250-a\r\n" is
			// not. A last line shorter than 4 characters also counts as complete.
			if (!response.EndsWith("\n"))
			{
				return false;
			}
			string trimmed = response.TrimEnd('\r', '\n');
			string lastLine = trimmed.Substring(trimmed.LastIndexOf('\n') + 1);
			return lastLine.Length < 4 || lastLine[3] != '-';
		}
		#endregion receiveResponse
		
		#region getByteCommand

		/// <summary>
		/// SMTP.getByteCommand Converts a command from a string to byte-array
		/// </summary>
		/// <param name="command">
		///     The command to convert
		///	</param>
		/// <returns>
		///     The resulting byte-array
		///	</returns>
		private Byte[] getByteCommand(string command) 
		{

			byte[] data=null;
			int index=0;

			//Convert. Assume the command is a 8btt ASCII-set command
			data= new byte[command.Length];
			for (index=0; index<command.Length; index++)
			{
				// The cast keeps only the low 8 bits, so characters above 255 lose their high
				// byte. Output length always equals command length.
				data[index] = (byte)command[index];
			}
			return data;
		}

		/// <summary>
		/// SMTP.checkCommandLine Makes sure a command consists of exactly one line ending with CRLF
		/// </summary>
		/// <param name="command">
		///     The command to check
		///	</param>
		private static void checkCommandLine(string command)
		{
			// Every command built here ends in "\r\n", so the first CR or LF must be that final
			// pair. A CR or LF inside an address moves the first break earlier, and the command is
			// rejected instead of being sent as two lines.
			int lineBreak = command.IndexOfAny(new char[] { '\r', '\n' });
			if (lineBreak != command.Length - 2)
			{
				ArgumentException argEx = new ArgumentException("The address contains line break characters and can not be used in an smtp command", "mailMessage");
				throw argEx;
			}
		}
		#endregion getByteCommand
			
		#region communicateInternetMessageWithEnvelope

			/// <summary>
			/// SMTP.communicateInternetMessageWithEnvelope Handles the smtp dialog for a specific host connection to communicate with another internet-host
			/// </summary>
			/// <param name="hostConnection">
			///     The connection to use
			///	</param>
			/// <param name="mailMessage">
			///     The InternetMessage containing the envelope
			///		and the message (body)
			///	</param>
			/// <param name="domainNameToSendTo">
			///     The domain to send the mail to. This method will then
			///     parse the list to incluse only receivers at the provided domain and
			///     all the other receivers will be disposed of
			///	</param>
		private void communicateInternetMessageWithEnvelope(InternetHostConnection hostConnection, InternetMessage mailMessage, string domainNameToSendTo)
		{
			string command=string.Empty;
			InternetMailboxAddress[] mailboxAddresses=null;
			bool sender_Has_Brackets=false;
			SMTPResponse serverResponse=null;

			//Make sure the user has provided the necessary arguments
			if (hostConnection==null)
			{
				ArgumentNullException argNullEx = new ArgumentNullException("hostConnection");
				throw argNullEx;
			}
			if (hostConnection.Status!=ConnectionStatus.SUCCESS) 
			{
				ArgumentException argEx = new ArgumentException("The connection provided was not a valid one","hostConnection");
				throw argEx;
			}
			if (mailMessage==null)
			{
				ArgumentNullException argNullEx = new ArgumentNullException("mailMessage");
				throw argNullEx;
			}				
			// Even though we recommend the provider to handle all the socket stuff,
			// we make sure that the socket is connected before trying to use it
			if (!hostConnection.Connection.Connected)
			{
				Exception ex = new Exception("The socket provided in argument hostConnection was not an open connection");
				throw ex;
			}
			// Whether the sender needed brackets decides the RCPT format too, so sender and
			// recipients stay in the same form.
			sender_Has_Brackets=false;

			#region MAIL FROM <sender>
			//Specify the sender
			command="MAIL FROM:"+mailMessage.Sender+"\r\n";
			checkCommandLine(command);
			serverResponse = sendSMTPCommand(hostConnection, command);
			if (!serverResponse.Success)
			{
				// Check for syntax error in the sender-name
				// might be the case that the server is facing it as a command
				// it is very unlikely that it would be a malformed e-mail address here
				if ((serverResponse.Category == ResponseCategory.SYNTAX) || 
					(serverResponse.ID == Responses.MAILBOX_NAME_SYNTAX_ERROR) ||
					(serverResponse.ID == Responses.GMAIL_SYNTAX_ERROR))
				{
					// The MAIL FROM command failed, try again with brakets around the EmailAddress-
					// According to RFC821 this is legal syntax:
					// MAIL FROM:<SP> <reverse-path> <CRLF>
					sender_Has_Brackets=true;
					command="MAIL FROM:<"+mailMessage.Sender+">\r\n";
					checkCommandLine(command);
					serverResponse = sendSMTPCommand(hostConnection, command);										
					if (!serverResponse.Success)
					{
						Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
						throw ex;
					}
				}
				else	
				{
					Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
					throw ex;
				}
			}
			#endregion MAIL FROM <sender>

			//Specify each recipient of the domain by adding RCPT lines

			#region RCPT TO <forward-path> +
			if (domainNameToSendTo!=string.Empty)
			{
				// A non-empty domain sends only that domain's recipients. Empty means all
				// recipients, which is how the relay path calls this.
				mailboxAddresses = mailMessage.GetRecipientAddressesForDomain(domainNameToSendTo);
			}
			else
			{
				mailboxAddresses = mailMessage.GetRecipientAddresses();
			}
			//Standard behaviour:

			foreach (InternetMailboxAddress mailboxAddress in mailboxAddresses) 
			{
				if (sender_Has_Brackets)
				{
					command="RCPT TO:<"+mailboxAddress.ToRFC2822Format()+">\r\n";
				}
				else
				{
					command="RCPT TO:"+mailboxAddress.ToRFC2822Format()+"\r\n";
				}
				checkCommandLine(command);
				serverResponse = sendSMTPCommand(hostConnection, command);
				if (!serverResponse.Success) 
				{
					Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
					throw ex;					
				}
			}
			#endregion RCPT TO <forward-path> +
					
			//Send header in one block here to minimize the time we keep the host connection 
			//open. I.e. minimizing the error risc
			//We won't care about timeouts in this implementation

			#region DATA
			command="DATA\r\n";
			// The expected reply is 354. Success accepts it because it is a 3xx code.
			serverResponse = sendSMTPCommand(hostConnection, command);
			if (!serverResponse.Success) 
			{
				Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
				throw ex;
			}
			#endregion DATA

			#region <CRLF>.<CRLF>
			// Send message and pass away
			command = mailMessage.ToRFC2___Format()+".\r\n";
			// The end-of-data marker is a line holding only '.'. This forms CRLF.CRLF only when
			// the formatted message ends with CRLF.
			serverResponse = sendSMTPCommand(hostConnection, command);
			if (!serverResponse.Success) 
			{
				Exception ex = new Exception("An error occured during smtp-session. Error response was: "+serverResponse.Text);
				throw ex;
			}
			#endregion <CRLF>.<CRLF>
		}
		#endregion communicateInternetMessageWithEnvelope

		#region authenticateToServer

			/// <summary>
			/// SMTP.authenticateToServer Handles autentication dialog over an open socket
			/// </summary>
			/// <param name="hostConnection">
			///     The connection to use (must be an open socket)
			///	</param>
			/// <param name="userName">
			///     The username to use
			///	</param>
			/// <param name="password">
			///     The passoword to use
			///	</param>
		private void authenticateToServer(InternetHostConnection hostConnection, string userName, string password) 
		{
			string userCommand=string.Empty;
			SMTPResponse serverResponse=null;

			// Greet the server and get possible authentication options
			userCommand="EHLO "+DNSUtils.GetLocalHostName()+"\r\n";
			// The EHLO reply may span many lines. receiveResponse gathers them all, so the AUTH
			// check sees every advertised extension.
			serverResponse = sendSMTPCommand(hostConnection, userCommand);

			// Check to see if the server supports the AUTH LOGIN message
			if (!RFC2822Utils.CheckSupportForAuthLogin(serverResponse.Text))
			{
				Exception ex = new Exception("Authenticating to the server failed because the initial communication with the server failed");
				throw ex;
			}

			// Respone was positive, continue with authentication
			//In this module we will only use plain text authentication
			userCommand="AUTH LOGIN\r\n";
			// Order: AUTH LOGIN, then the user name, then the password, each Base64-encoded. The
			// 334 prompts in between count as success because Success accepts 3xx.
			serverResponse = sendSMTPCommand(hostConnection, userCommand);
			if (!serverResponse.Success)
			{
				Exception ex = new Exception("Authenticating to the server failed because the used authentication method was not accepted by the server");
				throw ex;
			}

			// The server responds with 334 followed by a Base64 encoded prompt
			// 334 VXNlcm5hbWU6 = the server waiting username
			// 334 UGFzc3dvcmQ6 = the server waiting password prompt
			
			//Send Username
			userCommand=Utils.EncodeBase64(userName)+"\r\n";
			serverResponse = sendSMTPCommand(hostConnection, userCommand);
			if (!serverResponse.Success)
			{
				Exception ex = new Exception("Authenticating to the server failed because the user-name was not accepted by the server");
				throw ex;
			}

			// Send Password
			userCommand=Utils.EncodeBase64(password)+"\r\n";
			// hideCommand keeps the encoded password out of the trace. The user name line above
			// goes through the plain overload and is traced in Base64 form.
			serverResponse = sendSMTPCommand(hostConnection, userCommand, true, SMTP.RESPONSE_TIMEOUT, true);
			if (!serverResponse.Success)
			{
				Exception ex = new Exception("Authenticating to the server failed because the password was not accepted by the server");
				throw ex;
			}

			// Response should be 235 2.0.0 Authentication successful		
			// This response indicates the Autentication procedure was successful.
			// No need for any additional checks.

		}
		#endregion authenticateToServer
						
		#region sendSMTPCommand

		/// <summary>
		/// sendSMTPCommand Sends a smtp command to an open host connection
		/// </summary>
		/// <param name="hostConnection">
		///     The connection to use (must be an open socket)
		///	</param>
		/// <param name="command">
		///     The command to execute against the host-connection (read: socket)
		///     Syntax as defined in RFC821
		///	</param>
		/// <returns>
		///     An SMTPResponse object containing the response from the server
		///     for the user provided command
		///	</returns>
		private SMTPResponse sendSMTPCommand(InternetHostConnection hostConnection, string command)
		{
			// Default: wait for a reply for RESPONSE_TIMEOUT milliseconds, and trace the command.
			return sendSMTPCommand(hostConnection, command, true);
		}

		/// <summary>
		/// sendSMTPCommand Sends a smtp command to an open host connection that waits for response
		/// </summary>
		/// <param name="hostConnection">
		///     The connection to use (must be an open socket)
		///	</param>
		/// <param name="command">
		///     The command to execute against the host-connection (read: socket)
		///     Syntax as defined in RFC821
		///	</param>
		/// <param name="waitForResponse">
		///     This sets if the method should wait for a response from the server or just fire and forget
		///	</param>
		/// <returns>
		///     An SMTPResponse object containing the response from the server
		///     for the user provided command
		///	</returns>
		private SMTPResponse sendSMTPCommand(InternetHostConnection hostConnection, string command, bool waitForResponse)
		{
			return sendSMTPCommand(hostConnection, command, waitForResponse, SMTP.RESPONSE_TIMEOUT);
		}

		/// <summary>
		/// sendSMTPCommand Sends a smtp command to an open host connection that waits for response
		/// </summary>
		/// <param name="hostConnection">
		///     The connection to use (must be an open socket)
		///	</param>
		/// <param name="command">
		///     The command to execute against the host-connection (read: socket)
		///     Syntax as defined in RFC821
		///	</param>
		/// <param name="waitForResponse">
		///     This sets if the method should wait for a response from the server or just fire and forget
		///	</param>
		/// <param name="millisecondsToWaitForResponse">
		///     This sets the number of milliseconds to wait for a resoince from the server
		///	</param>
		/// <returns>
		///     An SMTPResponse object containing the response from the server
		///     for the user provided command
		///	</returns>
		private SMTPResponse sendSMTPCommand(InternetHostConnection hostConnection, string command, bool waitForResponse, int millisecondsToWaitForResponse)
		{
			return sendSMTPCommand(hostConnection, command, waitForResponse, millisecondsToWaitForResponse, false);
		}

		/// <summary>
		/// sendSMTPCommand Sends a smtp command to an open host connection that waits for response
		/// </summary>
		/// <param name="hostConnection">
		///     The connection to use (must be an open socket)
		///	</param>
		/// <param name="command">
		///     The command to execute against the host-connection (read: socket)
		///     Syntax as defined in RFC821
		///	</param>
		/// <param name="waitForResponse">
		///     This sets if the method should wait for a response from the server or just fire and forget
		///	</param>
		/// <param name="millisecondsToWaitForResponse">
		///     This sets the number of milliseconds to wait for a resoince from the server
		///	</param>
		/// <param name="hideCommand">
		///     True if the command holds a secret and must not be written to the trace log
		///	</param>
		/// <returns>
		///     An SMTPResponse object containing the response from the server
		///     for the user provided command
		///	</returns>
		private SMTPResponse sendSMTPCommand(InternetHostConnection hostConnection, string command, bool waitForResponse, int millisecondsToWaitForResponse, bool hideCommand)
		{
			SMTPResponse serverResponse=null;
			string infoCommand=string.Empty;

			if (hideCommand)
			{
				infoCommand="(hidden)";
			}
			else if (command.Length>255)
			{
				// Long commands are traced as the first 255 characters, "..." and the last 3
				// characters. Example: a message sent after DATA is logged as its start plus
				// ".\r\n".
				infoCommand=command.Substring(0, 255)+"..."+command.Substring(command.Length-3,3);
			}
			else
			{
				infoCommand=command;
			}

			Utils.TraceInfo("Sending SMTP-command: "+infoCommand);

			hostConnection.Connection.Send(getByteCommand(command));

			// Even with waitForResponse false, whatever is already buffered is read. When nothing
			// is buffered, the result is NO_EMIDIATE_RESPONSE_AVAILABLE.
			serverResponse = new SMTPResponse(receiveResponse(hostConnection, waitForResponse, millisecondsToWaitForResponse));
				
			return serverResponse;

		}
		#endregion sendSMTPCommand
		
			#endregion Private METHODS
	}
}
