using System;

using System.Security;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SAP.Reporting.SMTP
{
	/// <summary>SMTPResponse
	///		Handles responses recieved from an SMTP server during use of SMTP protocol for transmition of mail.
	///</summary>
	public class SMTPResponse
	{
		#region Members

		// locally stored idnumber
		private Responses id;
		
		private string serverResponse=string.Empty;

		#endregion Members

		#region Accessor Methods

		/// <summary>SMTPResponse.Text
		///		Returns the full text of the SMTP response
		///</summary>
		public string Text
		{
			get
			{
				return this.serverResponse;
			}
		}

		/// <summary>
		///		Returns the id of the SMTP response
		/// </summary>
		public Responses ID
		{
			get
			{
				// Only codes listed here are reported; any other three-digit code gives UNKNOWN.
				// Status, Category and Success use the raw number instead. Example: "299" has ID
				// UNKNOWN but Success true.
				switch (id)
				{
					case Responses.SYSTEM_STATUS_REPLY:
						return Responses.SYSTEM_STATUS_REPLY;
					case Responses.HELP_MESSAGE_REPLY:
						return Responses.HELP_MESSAGE_REPLY;
					case Responses.SERVICE_READY:
						return Responses.SERVICE_READY;
					case Responses.SERVICE_CLOSING_TRANSMITION_CHANNEL:
						return Responses.SERVICE_CLOSING_TRANSMITION_CHANNEL;
					case Responses.MAIL_ACTION_OK:
						return Responses.MAIL_ACTION_OK;
					case Responses.USER_NOT_LOCAL_WILL_FORWARD:
						return Responses.USER_NOT_LOCAL_WILL_FORWARD;
					case Responses.CANNOT_VERIFY_USER_BUT_OK:
						return Responses.CANNOT_VERIFY_USER_BUT_OK;
					case Responses.START_MAIL_INPUT:
						return Responses.START_MAIL_INPUT;
					
					case Responses.SERVICE_NOT_AVAILABLE:
						return Responses.SERVICE_NOT_AVAILABLE;
					case Responses.MAILBOX_UNAVAILABLE_BUSY:
						return Responses.MAILBOX_UNAVAILABLE_BUSY;
					case Responses.ACTION_ABORTED_ERROR_IN_PROCESSING:
						return Responses.ACTION_ABORTED_ERROR_IN_PROCESSING;
					case Responses.INSUFFICIENT_SYSTE_STORAGE:
						return Responses.INSUFFICIENT_SYSTE_STORAGE;

					case Responses.SYNTAX_ERROR_UNRECOGNIZED_COMMAND:
						return Responses.SYNTAX_ERROR_UNRECOGNIZED_COMMAND;
					case Responses.SYNTAX_ERROR_IN_ARGUMENTS:
						return Responses.SYNTAX_ERROR_IN_ARGUMENTS;
					case Responses.COMMAND_NOT_IMPLEMENTED:
						return Responses.COMMAND_NOT_IMPLEMENTED;
					case Responses.BAD_COMMAND_SEQUENCE:
						return Responses.BAD_COMMAND_SEQUENCE;
					case Responses.PARAMETER_NOT_IMPLEMENTED:
						return Responses.PARAMETER_NOT_IMPLEMENTED;
					case Responses.MAILBOX_UNAVAILABLE_POLICY:
						return Responses.MAILBOX_UNAVAILABLE_POLICY;
					case Responses.USER_NOT_LOCAL:
						return Responses.USER_NOT_LOCAL;
					case Responses.EXCEEDED_STORAGE_ALLOCATION:
						return Responses.EXCEEDED_STORAGE_ALLOCATION;
					case Responses.MAILBOX_NAME_SYNTAX_ERROR:
						return Responses.MAILBOX_NAME_SYNTAX_ERROR;
					case Responses.TRANSACTION_FAILED:
						return Responses.TRANSACTION_FAILED;
					case Responses.GMAIL_SYNTAX_ERROR:
						return Responses.GMAIL_SYNTAX_ERROR;

					case Responses.WAIT_FOR_RESPONSE_TIMED_OUT:
						return Responses.WAIT_FOR_RESPONSE_TIMED_OUT;
					case Responses.NO_EMIDIATE_RESPONSE_AVAILABLE:
						return Responses.NO_EMIDIATE_RESPONSE_AVAILABLE;
					
				}
				return Responses.UNKNOWN;
			}
		}

		/// <summary>SMTPResponse.Status Returns the status class of the response
		///		For a description of the response classes and how they are built, plese se RFC821 Section 4.2.2
		///</summary>
		public ResponseStatus Status
		{
			get
			{
				// The class comes from the hundreds digit. 600 to 699 is used only for replies
				// that receiveResponse makes up when no reply came.
				if ((int)id>=100 && (int)id<=199)
				{
					return ResponseStatus.POSITIVE_PRELIMINARY;
				}
				else if ((int)id>=200 && (int)id<=299)
				{
					return ResponseStatus.POSITIVE_COMPLETION;
				}
				else if ((int)id>=300 && (int)id<=399)
				{
					return ResponseStatus.POSITIVE_INTERMEDIATE;
				}
				else if ((int)id>=400 && (int)id<=499)
				{
					return ResponseStatus.NEGATIVE_TRANSIENT;
				}
				else if ((int)id>=500 && (int)id<=599)
				{
					return ResponseStatus.NEGATIVE_PERMANENT;
				}
				else if ((int)id>=600 && (int)id<=699)
				{
					return ResponseStatus.NO_RESPONSE;
				}
				else
				{
					return ResponseStatus.UNKNOWN;
				}
			}
		}

		/// <summary>SMTPResponse.Category Returns the category of the response
		///		For a description of the different response categories, please read RFC821 Section 4.2.2
		///</summary>
		public ResponseCategory Category
		{
			get
			{
				int cat=0;
				if (this.Status==ResponseStatus.POSITIVE_PRELIMINARY) 
				{
					// The category comes from the tens digit. Examples: 501 gives 1, which is
					// SYNTAX; 421 gives 21, which is CONNECTION; 554 gives 54, which is SYSTEM.
					// Tens digits 3 and 4 have no category.
					cat=(int)id-100;
				}
				else if (this.Status==ResponseStatus.POSITIVE_COMPLETION) 
				{
					cat=(int)id-200;
				}
				else if (this.Status==ResponseStatus.POSITIVE_INTERMEDIATE) 
				{
					cat=(int)id-300;
				}
				else if (this.Status==ResponseStatus.NEGATIVE_TRANSIENT) 
				{
					cat=(int)id-400;
				}
				else if (this.Status==ResponseStatus.NEGATIVE_PERMANENT) 
				{
					cat=(int)id-500;
				}
				else 
				{
					return ResponseCategory.UNKNOWN;
				}

				if (cat>=0 && cat <=9) 
				{
					return ResponseCategory.SYNTAX;
				}
				if (cat>=10 && cat <=19) 
				{
					return ResponseCategory.INFORMATION;
				}
				if (cat>=20 && cat <=29) 
				{
					return ResponseCategory.CONNECTION;
				}
				if (cat>=50 && cat <=59) 
				{
					return ResponseCategory.SYSTEM;
				}
				//no match
				return ResponseCategory.UNKNOWN;
					
			}
		}

		/// <summary>SMTPResponse.Success Returns true or false depending on the response message from the server
		///</summary>
		public Boolean Success
		{
			get
			{
				// 3xx counts as success, so intermediate prompts like 334 and 354 pass. 6xx does
				// not.
				if ((int)id>=100 && (int)id<=399)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		#endregion Accessor Methods
		#region Constructors
		/// <summary>SMTPResponse is a class to parse and represent server responses
		///		in the SMTP communications session
		///</summary>
		public SMTPResponse(string response)
		{
			string pattern=string.Empty;
			Match m=null;
			string cleanedResponse=string.Empty;

			// An empty or whitespace-only reply is not an error; it maps to
			// NO_EMIDIATE_RESPONSE_AVAILABLE. A null reply throws on Trim.
			if (response.Trim()=="")
			{
				serverResponse=string.Empty;
				id=Responses.NO_EMIDIATE_RESPONSE_AVAILABLE;
				return;
			}

			cleanedResponse=response.Trim();

			// \A anchors the match to the start, so only the first three digits of the first line
			// set the code. Text does still keep the whole multi-line reply.
			pattern="\\A[\\d]{3}";
			m = Regex.Match(cleanedResponse, pattern);

			if (!m.Success)
			{
				Exception ex = new Exception("This string was no valid server response on a smtp command: "+response);
				throw ex;
			}

			serverResponse = cleanedResponse;

			// Any three-digit number is cast, whether or not the enum defines it. ID then maps
			// undefined values to UNKNOWN.
			this.id = (Responses)Int32.Parse(m.Value);

		}
		#endregion Constructors
	}
}
