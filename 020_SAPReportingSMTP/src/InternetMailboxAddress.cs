using System;
using System.Text.RegularExpressions;

namespace SAP.Reporting.SMTP
{
	/// <summary>
	/// A mailbox as an optional display name plus an address; both strings are empty only in the
	/// default or cleared state.
	/// </summary>
	public class InternetMailboxAddress
	{
		private string displayName = string.Empty;
		private string emailAddress = string.Empty;

		public string DisplayName
		{
			get { return displayName; }
		}

		public string EmailAddress
		{
			get { return emailAddress; }
		}

		public InternetMailboxAddress()
		{
			displayName = string.Empty;
			emailAddress = string.Empty;
		}

		/// <summary>
		/// An empty display name skips its check, but the address is always validated; invalid
		/// input throws ArgumentException.
		/// </summary>
		public InternetMailboxAddress(string mailboxDisplayName, string mailboxMailAddress)
		{
			if(mailboxDisplayName != "")
			{
				if(!validateDisplayName(mailboxDisplayName))
				{
					throw new System.ArgumentException("The displayname is not on a valid format","mailboxDisplayName");
				}
			}
			if(!validateMailAddress(mailboxMailAddress))
			{
				throw new System.ArgumentException("The mailaddress is not a valid email-address", "mailboxMailAddress");
			}

			this.displayName = mailboxDisplayName;
			this.emailAddress = mailboxMailAddress;
		}

		public InternetMailboxAddress(string mailboxAddress)
		{
			parseMailboxAddress(mailboxAddress);
		}

		public InternetMailboxAddress(InternetMailboxAddress copy)
		{
			this.displayName = copy.displayName;
			this.emailAddress = copy.emailAddress;
		}

		public string ToRFC2822Format()
		{
			string result = string.Empty;

			if(this.displayName == "")
			{
				result = this.emailAddress;
			}
			else
			{
				result = this.displayName + "<" + this.emailAddress + ">";
			}

			result = RFC2822Utils.FoldField(result);

			return result;
		}

		public bool IsEmpty()
		{
			if(this.displayName == "" &&
				this.emailAddress == "")
			{
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			string result = string.Empty;

			if(this.displayName == "")
			{
				result = this.emailAddress;
			}
			else
			{
				result = this.displayName + "<" + this.emailAddress + ">";
			}

			return result;
		}

		public void Clear()
		{
			displayName = string.Empty;
			emailAddress = string.Empty;
		}

		/// <summary>
		/// Returns the part after "@" or an empty string when there is no address or the pattern
		/// fails.
		/// </summary>
		public string GetDomain()
		{
			string result = string.Empty;
			string patternString = string.Empty;
			Match match = null;

			if(this.emailAddress != "")
			{
				patternString = @"[0-9a-zA-Z\x2D\x5F\7E\x2E]+\x40"
					+ @"(?<Domain>[0-9a-zA-Z\x2D\x5F\7E\x2E]+)";

				match = Regex.Match(this.emailAddress, patternString);

				if(match.Success)
				{
					result = match.Groups["Domain"].Value;
				}
			}

			return result;
		}

		/// <summary>
		/// Comparison ignores case, so "Example.COM" matches "example.com".
		/// </summary>
		public bool IsInDomain(string domain)
		{
			if(this.GetDomain().ToUpper() == domain.ToUpper())
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private bool validateDisplayName(string inDisplayName)
		{
			Match match = null;
			string patternString = null;

			//can only contain letters, numbers, space, hiphen, underscore, or squiggly
			//no leading or trailing whitespace
			if(inDisplayName.Trim() != inDisplayName)
			{
				return false;
			}

			patternString = @"\A"
				+ @"[0-9a-zA-Z\x2D\x5F\7E\s]+"
				+ @"\z";

			match = Regex.Match(inDisplayName, patternString);

			if(!match.Success)
			{
				return false;
			}

			return true;
		}

		private bool validateMailAddress(string mailAddress)
		{
			string patternString = string.Empty;
			Match match = null;

			// The addresses can only contain leters, numbers, hyphen, underscore, squiggly, and colones
			// must contain a @-sign
			// ignore any encoding or folding
			// ignore any displayname
			// no leading or trailing whitespace

			if(mailAddress.Trim() != mailAddress)
			{
				return false;
			}

			patternString = @"\A"
				+ @"([0-9a-zA-Z\x2D\x5F\7E\x2E]+\x40[0-9a-zA-Z\x2D\x5F\7E\x2E]+)"
				+ @"\z"; 

			match = Regex.Match(mailAddress, patternString);

			if(!match.Success)
			{
				return false;
			}

			return true;
		}

		private void parseMailboxAddress(string mailboxAddress)
		{
			string mailboxDisplayName = string.Empty;
			string mailboxEmailAddress = string.Empty;
			string patternString = string.Empty;
			Match match = null;
			string tempString = string.Empty;

			//currently ignore any encoding or folding
			//tokenize the input string to separate the displayname from the email-address
			//the 'tokens' should match the standardformat, & then validated

			if(mailboxAddress.IndexOf("<") == -1) // no '<' must be because the mailaddress contains no displayname
			{
				mailboxEmailAddress = mailboxAddress.Trim();
			}
			else
			// a '<' is found, wich mean that there is a displayname
			{
				tempString = mailboxAddress.Trim();

				// Parse for emailaddresses
				patternString = @"(\x3C(?<EmailAddress>[0-9a-zA-Z\x2D\x5F\7E\x2E]+\x40[0-9a-zA-Z\x2D\x5F\7E\x2E]+)\x3E)\z";

				match = Regex.Match(tempString, patternString);

				if(!match.Success)
				{
					//The address is not in a valid 'RFC'-format, so the operation failes
					throw new System.ArgumentException("The mailboxaddress does not contain a walid email-address","mailboxAddress");
				}
				else
				{
					// mail-address found, but extractthe mail-address from the input-string
					mailboxEmailAddress = match.Groups["EmailAddress"].Value;
					// The matched "<...>" part is cut out and what remains, trimmed, becomes the
					// display name.
					tempString = tempString.Remove(match.Index,match.Length);
					mailboxDisplayName = tempString.Trim();
				}
			}

			// check the mail-address if it is valid
			if(!validateMailAddress(mailboxEmailAddress))
			{
				//The address is not in a valid 'RFC'-format, so the operation failes
				throw new System.ArgumentException("The mailboxaddress does not contain a walid email-address","mailboxAddress");
			}

			// if there is a display-name, it must be validated too
			if(mailboxDisplayName != "")
			{
				if(!validateDisplayName(mailboxDisplayName))
				{
					//The address is not in a valid 'RFC'-format, so the operation failes
					throw new ArgumentException("The mailboxaddress display name is not in a valide format","mailboxAddress");
				}
			}

			this.displayName = mailboxDisplayName;
			this.emailAddress = mailboxEmailAddress;
		}
	}
}
