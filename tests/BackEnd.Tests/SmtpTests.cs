/*
 * Tests an SMTP mail sender against a local mail server that listens on a port it picks itself
 * (port 0) and records each message it receives, and tests an MX lookup against a local DNS
 * responder. The mail tests cover a login with an attachment, a send with no attachment and no
 * login, folding of a long subject, and the authentication check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using MailServers;
using SAP.Reporting.SMTP;
using Xunit;

namespace BackEnd.Tests
{
	public class SmtpTests
	{
		[Fact]
		public void RelaySendWithAuthLoginCarriesTheAttachment()
		{
			string xls = Path.Combine(Priv.TempDir(), "report.xls");
			// A few arbitrary bytes, written to a fresh temporary folder so that the attachment
			// file name is fixed.
			File.WriteAllBytes(xls, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 1, 2, 3 });
			using (var server = new SmtpServer(0, "mailer", "secret"))
			{
				// The two recipients are given as one comma-separated string, and the server
				// records them as two separate addresses.
				new SMTP().SendSMTPTextMail("reports@example.org", "a@example.org,b@example.org", "Monthly report", "See the attachment.",
					xls, "localhost", "mailer", "secret", server.Port);

				ReceivedMail mail = server.Received.Single();
				Assert.Equal("mailer", mail.User);
				Assert.Equal("reports@example.org", mail.From);
				Assert.Equal(new[] { "a@example.org", "b@example.org" }, mail.To);
				Assert.Contains("Subject: Monthly report", mail.Data);
				Assert.Contains("See the attachment.", mail.Data);
				Assert.Contains("filename=\"report.xls\"", mail.Data);
				// The whole Base64 text of the seven bytes, twelve characters long, must appear
				// unbroken in the message.
				Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(xls)), mail.Data);
				// The closing boundary, ended with "--", is the last line of the message.
				Assert.EndsWith("--__===boundary===__--\r\n", mail.Data);
			}
		}

		[Fact]
		public void SendWithoutAttachmentOrLogin()
		{
			using (var server = new SmtpServer(0, null, null))
			{
				// An empty attachment path and empty login give a single-part message with no
				// login, which this server accepts because it was created without credentials.
				new SMTP().SendSMTPTextMail("reports@example.org", "a@example.org", "Hello", "Plain text", "", "localhost", "", "", server.Port);
				ReceivedMail mail = server.Received.Single();
				Assert.Equal("reports@example.org", mail.From);
				Assert.Contains("Plain text", mail.Data);
				Assert.DoesNotContain("boundary", mail.Data);

				// 120 words of 9 characters plus 119 spaces give a subject of 1199 characters.
				// That is longer than the 998-character line limit of RFC 5322, so the header must
				// be folded.
				string subject = string.Join(" ", Enumerable.Repeat("quarterly", 120));
				new SMTP().SendSMTPTextMail("reports@example.org", "a@example.org", subject, "Plain text", "", "localhost", "", "", server.Port);
				mail = server.Received.Last();
				Assert.All(mail.Data.Split(new[] { "\r\n" }, StringSplitOptions.None), line => Assert.True(line.Length <= 998));
				// Turning each "\r\n " fold back into a space must give the original subject.
				Assert.Contains("Subject: " + subject + "\r\n", mail.Data.Replace("\r\n ", " "));
			}
		}

		[Fact]
		public void WrongPasswordFailsTheAuthenticationTest()
		{
			using (var server = new SmtpServer(0, "mailer", "secret"))
			{
				// The right password completes without throwing, while the wrong one must throw.
				new SMTP().TestAuthentication("localhost", "mailer", "secret", server.Port);
				Assert.ThrowsAny<Exception>(() => new SMTP().TestAuthentication("localhost", "mailer", "wrong", server.Port));
			}
		}

		[Fact]
		public void MXLookupReturnsHostsInPreferenceOrder()
		{
			using (var dns = new DnsResponder(53))
			{
				// The two hosts are entered with preferences 20 and 10, out of order.
				dns.MX["example.test"] = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(20, "mx2.example.test"), new KeyValuePair<int, string>(10, "mx1.example.test") };
				MXRecord[] records = DNSUtils.MXLookup("example.test", IPAddress.Loopback);
				// The result is sorted by ascending preference, and a domain with no records gives
				// an empty array.
				Assert.Equal(new[] { "mx1.example.test", "mx2.example.test" }, records.Select(r => r.DomainName));
				Assert.Empty(DNSUtils.MXLookup("other.test", IPAddress.Loopback));
			}
		}
	}
}
