using System;
using System.Collections.Generic;
using MailServers;
using SAP.Reporting.SMTP;

namespace Host
{
    // The reporting add-in's part for 020: Host smtp <xls file> [direct].
    // Sends a mail with the attachment and one without through a local relay (the SMTP stand-in, with
    // AUTH LOGIN); with "direct", sends one straight to example.test, whose MX the DNS stand-in on
    // 127.0.0.1:53 names as localhost, where the SMTP stand-in listens on port 25. The direct path
    // needs the ipconfig stand-in at /ipconfig.exe (see the README).
    static class SmtpHost
    {
        public static int Run(string[] args)
        {
            using (var relay = new SmtpServer(0, "mailer", "secret"))
            {
                new SMTP().SendSMTPTextMail("reports@example.org", "a@example.org,b@example.org", "Report", "Attached.", args[1], "localhost", "mailer", "secret", relay.Port);
                new SMTP().SendSMTPTextMail("reports@example.org", "a@example.org", "Note", "No attachment.", "", "localhost", "mailer", "secret", relay.Port);
                Print("relay", relay.Received);
            }
            if (args.Length > 2 && args[2] == "direct")
            {
                using (var dns = new DnsResponder(53))
                using (var mx = new SmtpServer(25, null, null))
                {
                    dns.MX["example.test"] = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(10, "localhost") };
                    new SMTP().SendSMTPTextMail("reports@example.org", "c@example.test", "Direct", "Straight to the MX.", "", "", "", "", 25);
                    Print("direct", mx.Received);
                }
            }
            return 0;
        }

        static void Print(string path, List<ReceivedMail> mails)
        {
            foreach (ReceivedMail mail in mails)
            {
                Console.WriteLine("{0}: from {1} to {2} (login {3}), {4} bytes", path, mail.From, string.Join(",", mail.To), mail.User ?? "-", mail.Data.Length);
                foreach (string line in mail.Data.Split('\n'))
                    if (line.StartsWith("Subject:") || line.StartsWith("Content-Disposition:") || line.StartsWith("From:") || line.StartsWith("To:"))
                        Console.WriteLine("  " + line.TrimEnd());
            }
        }
    }
}
