/*
 * Builds the header and body text of an internet mail message. InternetMessageHeader keeps the
 * address lists and the sender, and writes its fields in a fixed order, each folded by
 * RFC2822Utils.FoldField and ended with CRLF. InternetMessageBody turns any line ends into CRLF
 * and can wrap the text as a plain-text MIME part. InternetMessageDateTime supplies the Date
 * field, with a numeric zone offset taken from the local time zone unless the time is UTC.
 */
using System;
using System.Collections;

namespace SAP.Reporting.SMTP
{
	/// <summary>
	/// The header fields of a message (RFC 2822 3.6). Bcc addresses are kept for the envelope but
	/// not written.
	/// </summary>
	public class InternetMessageHeader
	{
		private ArrayList _from = new ArrayList();
		private ArrayList _to = new ArrayList();
		private ArrayList _cc = new ArrayList();
		private ArrayList _bcc = new ArrayList();
		/// <summary>
		/// Starts as an empty address, and the setter turns null back into one, so ToRFC2822Format
		/// can call IsEmpty without a null check.
		/// </summary>
		private InternetMailboxAddress _sender = new InternetMailboxAddress();

		public InternetMessageHeader()
		{
			Subject = string.Empty;
			Orig_Date = new InternetMessageDateTime();
		}

		public string Subject { get; set; }
		public InternetMessageDateTime Orig_Date { get; set; }

		public InternetMailboxAddress Sender
		{
			get { return _sender; }
			set { _sender = value ?? new InternetMailboxAddress(); }
		}

		/// <summary>
		/// These hand out the live lists, so a caller that adds to or clears one changes what the
		/// header writes.
		/// </summary>
		public ArrayList ToAddresses { get { return _to; } }
		public ArrayList CcAddresses { get { return _cc; } }
		public ArrayList BccAddresses { get { return _bcc; } }

		public void AddFromMailboxAddress(string address) { _from.Add(new InternetMailboxAddress(address)); }
		public void AddToMailboxAddress(string address) { _to.Add(new InternetMailboxAddress(address)); }
		public void AddCcMailboxAddress(string address) { _cc.Add(new InternetMailboxAddress(address)); }
		public void AddBccMailboxAddress(string address) { _bcc.Add(new InternetMailboxAddress(address)); }

		public void ResetFromField() { _from.Clear(); }
		public void ResetToField() { _to.Clear(); }
		public void ResetCcField() { _cc.Clear(); }
		public void ResetBccField() { _bcc.Clear(); }

		/// <summary>
		/// Joins the addresses with ", ", e.g. two addresses give "a, b". An empty list would give
		/// "", but callers only call it when the count is above zero.
		/// </summary>
		private static string List(ArrayList addresses)
		{
			string[] parts = new string[addresses.Count];
			for (int i = 0; i < parts.Length; i++)
				parts[i] = ((InternetMailboxAddress)addresses[i]).ToRFC2822Format();
			return string.Join(", ", parts);
		}

		private static string Field(string name, string value)
		{
			return RFC2822Utils.FoldField(name + ": " + value) + "\r\n";
		}

		public string ToRFC2822Format()
		{
			// Fields come in the order Date, From, Sender, To, Cc, Subject. Date and Subject are
			// always written, even when Subject is empty, and the Bcc list never is.
			string result = Field("Date", Orig_Date.ToRFC2822Format());
			if (_from.Count > 0) result += Field("From", List(_from));
			if (!_sender.IsEmpty()) result += Field("Sender", _sender.ToRFC2822Format());
			if (_to.Count > 0) result += Field("To", List(_to));
			if (_cc.Count > 0) result += Field("Cc", List(_cc));
			result += Field("Subject", Subject);
			return result;
		}
	}

	/// <summary>
	/// The text of a message.
	/// </summary>
	public class InternetMessageBody
	{
		public InternetMessageBody()
		{
			Body = string.Empty;
		}

		public string Body { get; set; }

		/// <summary>
		/// The text with CRLF line ends, as a message carries it.
		/// </summary>
		public string ToRFC2822Format()
		{
			// CRLF is first reduced to LF so that existing CRLF pairs do not become CR CR LF. For
			// example, "a\r\nb\nc" becomes "a\r\nb\r\nc".
			return Body.Replace("\r\n", "\n").Replace("\n", "\r\n");
		}

		/// <summary>
		/// The text as the first part of a MIME message.
		/// </summary>
		public string ToRFC2045Format()
		{
			// The part headers, a blank line, the CRLF text, then a closing CRLF.
			return "Content-Type: text/plain; charset=\"us-ascii\"\r\nContent-Transfer-Encoding: 7bit\r\n\r\n" + ToRFC2822Format() + "\r\n";
		}
	}

	/// <summary>
	/// A date and time as a message header writes it, e.g. "Sun, 13 Dec 2026 15:56:17 +0100".
	/// </summary>
	public class InternetMessageDateTime
	{
		private readonly DateTime _dateTime;

		public InternetMessageDateTime() : this(DateTime.Now)
		{
		}

		public InternetMessageDateTime(DateTime dateTime)
		{
			_dateTime = dateTime;
		}

		public OffsetSign Sign
		{
			get { return Offset < TimeSpan.Zero ? OffsetSign.NEGATIVE : OffsetSign.POSITIVE; }
		}

		private TimeSpan Offset
		{
			// A UTC time has no offset. A Local or Unspecified time takes the local time zone's
			// offset at that moment.
			get { return _dateTime.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZone.CurrentTimeZone.GetUtcOffset(_dateTime); }
		}

		public string ToRFC2822Format()
		{
			// Duration drops the sign so hours and minutes print as two positive digits each, and
			// the sign is added separately. For example, -5:30 gives " -0530", and a zero offset
			// gives " +0000".
			TimeSpan offset = Offset.Duration();
			return _dateTime.ToString("ddd, d MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
				+ (Sign == OffsetSign.NEGATIVE ? " -" : " +") + offset.Hours.ToString("00") + offset.Minutes.ToString("00");
		}

		public override string ToString()
		{
			return ToRFC2822Format();
		}
	}
}
