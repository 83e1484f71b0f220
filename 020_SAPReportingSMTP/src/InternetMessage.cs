/*
 * Holds an email being composed, made of a header, a body and a list of file attachments, and
 * renders it as message text. Callers fill it through the Add and Set methods, which trim input
 * and delegate to the header and body objects. It can be read back as recipient lists and distinct
 * recipient domains, used to pick servers per domain, or as full text from ToRFC2___Format. Reset
 * clears the address fields, subject, sender, body and attachments and replaces the date, so the
 * object can be refilled.
 */
using System;
using System.Collections;

namespace SAP.Reporting.SMTP
{
	public class InternetMessage
	{
		InternetMessageHeader header;
		InternetMessageBody body;
		ArrayList attachments;

		/// <summary>
		/// Recomputed from the header's address lists on every read.
		/// </summary>
		public string[] RecipientDomains
		{
			get { return getRecipientDomains(); }
		}

		public string Sender
		{
			// Returns the sender in the folded form produced by
			// InternetMailboxAddress.ToRFC2822Format, not the raw input string.
			get { return header.Sender.ToRFC2822Format(); } 
		}

		public InternetMessage()
		{
			this.header = new InternetMessageHeader();
			this.body = new InternetMessageBody();
			this.attachments = new ArrayList();
		}

		public void AddFrom(string from)
		{
			this.header.AddFromMailboxAddress(from.Trim());
		}

		public void AddTo(string to)
		{
			this.header.AddToMailboxAddress(to.Trim());
		}

		public void AddCc(string cc)
		{
			this.header.AddCcMailboxAddress(cc.Trim());
		}

		public void AddBcc(string bcc)
		{
			this.header.AddBccMailboxAddress(bcc.Trim());
		}

		public void SetSubject(string subject)
		{
			this.header.Subject = subject.Trim();
		}

		public void SetSentDate(DateTime sentDate)
		{
			this.header.Orig_Date = new InternetMessageDateTime(sentDate);
		}

		public void SetSender(string sender)
		{
			// Accepts either "Name <address>" or a bare address. Invalid input throws
			// ArgumentException and leaves the previous sender in place.
			this.header.Sender = new InternetMailboxAddress(sender);
		}

		public void SetBody(string bodyString)
		{
			this.body.Body = bodyString.Trim();
		}

		/// <summary>
		/// The file is read and checked when it is added. An unsupported extension or a read error
		/// throws, and nothing is added to the list.
		/// </summary>
		public void AddAttachment(string attachmentFilePath)
		{
			InternetMessageAttachment attachment = null;

			attachment = new InternetMessageAttachment(attachmentFilePath);
			this.attachments.Add(attachment);
		}

		public void Reset()
		{
			header.ResetFromField();
			header.ResetToField();
			header.ResetCcField();
			header.ResetBccField();
			header.Subject = string.Empty;
			header.Orig_Date = new InternetMessageDateTime();
			header.Sender.Clear();

			body.Body = string.Empty;

			attachments.Clear();
		}
		
		/// <summary>
		/// Only the attachment count decides the format. With none, the message is plain
		/// header-and-body text. With one or more, it becomes a multipart MIME message.
		/// </summary>
		public string ToRFC2___Format()
		{
			if(this.attachments.Count > 0)
			{
				return this.toRFC2045Format();
			}
			else
			{
				return this.toRFC2822Format();
			}
		}

		///<summary>
		///return all mail-addresses in this message that belongs to the specified domain
		///</summary>
		public InternetMailboxAddress[] GetRecipientAddressesForDomain(string domain)
		{
			// Addresses are gathered in To, then Cc, then Bcc order, and domains are compared
			// case-insensitively. An address listed in two fields appears twice in the result.
			InternetMailboxAddress[] result = null;
			ArrayList tempAddresses = null;
			int i = 0;

			tempAddresses = new ArrayList();

			// Create an ArrayList of InternetMailboxAddrees
			foreach(InternetMailboxAddress toAddress in this.header.ToAddresses)
			{
				if(toAddress.IsInDomain(domain))
				{
					tempAddresses.Add(toAddress);
				}
			}

			foreach(InternetMailboxAddress ccAddress in this.header.CcAddresses)
			{
				if(ccAddress.IsInDomain(domain))
				{
					tempAddresses.Add(ccAddress);
				}
			}

			foreach(InternetMailboxAddress bccAddress in this.header.BccAddresses)
			{
				if(bccAddress.IsInDomain(domain))
				{
					tempAddresses.Add(bccAddress);
				}
			}

			// create an InternetMailboxAddress[]
			result = new InternetMailboxAddress[tempAddresses.Count];

			for(i = 0; i < tempAddresses.Count; i ++)
			{
				result[i] = (InternetMailboxAddress)tempAddresses[i];
			}

			return result;

		}

		///<summary>
		///return all mail-addresses in this message
		///</summary>
		public InternetMailboxAddress[] GetRecipientAddresses()
		{
			InternetMailboxAddress[] result = null;
			ArrayList tempAddresses = null;
			int i = 0;

			tempAddresses = new ArrayList();

			// Create an ArrayList of InternetMailboxAddrees
			foreach(InternetMailboxAddress toAddress in this.header.ToAddresses)
			{
				tempAddresses.Add(toAddress);
			}

			foreach(InternetMailboxAddress ccAddress in this.header.CcAddresses)
			{
				tempAddresses.Add(ccAddress);
			}

			foreach(InternetMailboxAddress bccAddress in this.header.BccAddresses)
			{
				tempAddresses.Add(bccAddress);
			}

			// create an InternetMailboxAddress[]
			result = new InternetMailboxAddress[tempAddresses.Count];

			for(i = 0; i < tempAddresses.Count; i ++)
			{
				result[i] = (InternetMailboxAddress)tempAddresses[i];
			}

			return result;

		}

		private string[] getRecipientDomains()
		{
			string[] result = null;
			ArrayList tempDomains = null;
			bool match = false;
			string tempDomain = string.Empty;
			int i = 0;

			tempDomains = new ArrayList();

			foreach(InternetMailboxAddress toAddress in this.header.ToAddresses)
			{
				match = false;
				tempDomain = toAddress.GetDomain();
				if(tempDomain != "")
				{
					foreach(string addedDomain in tempDomains)
					{
						if(addedDomain.ToUpper() == tempDomain.ToUpper())
						{
							match = true;
							break;
						}
					}
					if(!match)
					{
						tempDomains.Add(tempDomain);
					}
				}
			}

			foreach(InternetMailboxAddress ccAddress in this.header.CcAddresses)
			{
				match = false;
				tempDomain = ccAddress.GetDomain();
				if(tempDomain != "")
				{
					foreach(string addedDomain in tempDomains)
					{
						if(addedDomain.ToUpper() == tempDomain.ToUpper())
						{
							match = true;
							break;
						}
					}
					if(!match)
					{
						tempDomains.Add(tempDomain);
					}
				}
			}

			foreach(InternetMailboxAddress bccAddress in this.header.BccAddresses)
			{
				match = false;
				tempDomain = bccAddress.GetDomain();
				if(tempDomain != "")
				{
					foreach(string addedDomain in tempDomains)
					{
						if(addedDomain.ToUpper() == tempDomain.ToUpper())
						{
							match = true;
							break;
						}
					}
					if(!match)
					{
						tempDomains.Add(tempDomain);
					}
				}
			}

			// collect the domains in a stringarray

			result = new string[tempDomains.Count];

			for(i = 0; i < tempDomains.Count; i ++)
			{
				result[i] = (string)tempDomains[i];
			}

			return result;
		}

		/// <summary>
		/// Joins the header and the body, appending CRLF after each.
		/// </summary>
		private string toRFC2822Format()
		{
			string result = string.Empty;

			result = this.header.ToRFC2822Format();
			result += "\r\n";
			result += this.body.ToRFC2822Format();
			result += "\r\n";

			return result;
		}

		/// <summary>
		/// The two MIME header lines come before the ordinary header fields. They are followed by a
		/// preamble, the body part, one part per attachment in the order added, and the closing
		/// boundary.
		/// </summary>
		private string toRFC2045Format()
		{
			string result = string.Empty;

			result = "MIME-Version: 1.0\r\n";
			// Every delimiter line written below must repeat this boundary string exactly, so
			// changing it here means changing all of them.
			result += "Content-Type: multipart/mixed; boundary=\"__===boundary===__\"\r\n";
			result += this.header.ToRFC2822Format();
			result += "\r\n";
			result += "This is a multi-part MIME message!!\r\n";
			result += "\r\n";
			// Each part is introduced by the boundary line, and the closing boundary ending in "--"
			// follows the last part.
			result += "--__===boundary===__\r\n";
			result += this.body.ToRFC2045Format();
			result += "\r\n";
			foreach(InternetMessageAttachment attachment in this.attachments)
			{
				result += "--__===boundary===__\r\n";
				result += attachment.ToRFC2045Format();
				result += "\r\n";
			}
			result += "--__===boundary===__--\r\n";

			return result;
		}


	}
}
