// Stand-ins for the mail servers the SMTP component talks to, which can't be had here: a small SMTP
// server (HELO/EHLO, AUTH LOGIN, MAIL, RCPT, DATA, QUIT) that keeps what it receives, and a DNS
// responder that answers MX queries from its own table. Both listen on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MailServers
{
    public class ReceivedMail
    {
        public string From;
        public List<string> To = new List<string>();
        public string Data;
        public string User;
    }

    public class SmtpServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _user, _password;
        public readonly List<ReceivedMail> Received = new List<ReceivedMail>();

        /// <summary>Port 0 takes a free port. With a user, AUTH LOGIN must give it and its password.</summary>
        public SmtpServer(int port, string user, string password)
        {
            _user = user;
            _password = password;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 localhost SMTP ready");
                ReceivedMail mail = new ReceivedMail();
                string user = null;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    // A reply of several lines goes out in one write, as the client reads what has arrived.
                    if (verb == "EHLO") writer.Write("250-localhost\r\n250-AUTH LOGIN\r\n250 HELP\r\n");
                    else if (verb == "HELO") writer.WriteLine("250 localhost");
                    else if (line.ToUpperInvariant().StartsWith("AUTH LOGIN"))
                    {
                        writer.WriteLine("334 VXNlcm5hbWU6");
                        string u = Decode(reader.ReadLine());
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                        string p = Decode(reader.ReadLine());
                        if (u == _user && p == _password) { user = u; writer.WriteLine("235 Authentication successful"); }
                        else writer.WriteLine("535 Authentication failed");
                    }
                    else if (verb == "MAIL")
                    {
                        if (_user != null && user == null) { writer.WriteLine("530 Authentication required"); continue; }
                        mail = new ReceivedMail { From = Address(line), User = user };
                        writer.WriteLine("250 OK");
                    }
                    else if (verb == "RCPT") { mail.To.Add(Address(line)); writer.WriteLine("250 OK"); }
                    else if (verb == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        string dataLine;
                        while ((dataLine = reader.ReadLine()) != null && dataLine != ".")
                            data.Append(dataLine.StartsWith("..") ? dataLine.Substring(1) : dataLine).Append("\r\n");
                        mail.Data = data.ToString();
                        // The mail transaction does not end here, so a further DATA without a new
                        // MAIL stores the same ReceivedMail again, where RFC 5321 servers require
                        // a MAIL first.
                        lock (Received) Received.Add(mail);
                        writer.WriteLine("250 OK queued");
                    }
                    else if (verb == "RSET") { mail = new ReceivedMail(); writer.WriteLine("250 OK"); }
                    else if (verb == "NOOP") writer.WriteLine("250 OK");
                    else if (verb == "QUIT") { writer.WriteLine("221 Bye"); break; }
                    else writer.WriteLine("500 Command not recognized");
                }
            }
        }

        private static string Decode(string base64)
        {
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? "")); }
            catch (FormatException) { return null; }
        }

        private static string Address(string line)
        {
            // Everything after the colon is kept, so a parameter such as SIZE=100 after the
            // address stays in the value, unlike a real server, which parses it apart.
            string value = line.Substring(line.IndexOf(':') + 1).Trim();
            return value.Trim('<', '>');
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }

    public class DnsResponder : IDisposable
    {
        private readonly UdpClient _udp;
        /// <summary>Domain to its mail exchangers, each (preference, host).</summary>
        public readonly Dictionary<string, List<KeyValuePair<int, string>>> MX = new Dictionary<string, List<KeyValuePair<int, string>>>(StringComparer.OrdinalIgnoreCase);

        public DnsResponder(int port)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] query = _udp.Receive(ref from);
                    byte[] answer = Answer(query);
                    _udp.Send(answer, answer.Length, from);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private byte[] Answer(byte[] query)
        {
            int pos = 12;
            StringBuilder name = new StringBuilder();
            while (query[pos] != 0)
            {
                if (name.Length > 0) name.Append('.');
                name.Append(Encoding.ASCII.GetString(query, pos + 1, query[pos]));
                pos += query[pos] + 1;
            }
            pos += 1;
            int type = query[pos] << 8 | query[pos + 1];
            int questionEnd = pos + 4;
            List<KeyValuePair<int, string>> hosts;
            // A known name asked with another type gets the same reply as an unknown one, rcode 3
            // (no such name), where a real DNS server answers no error with no records.
            if (type != 15 || !MX.TryGetValue(name.ToString(), out hosts)) hosts = new List<KeyValuePair<int, string>>();

            List<byte> response = new List<byte>();
            response.AddRange(new byte[] { query[0], query[1], 0x81, (byte)(hosts.Count == 0 ? 0x83 : 0x80), 0, 1, 0, (byte)hosts.Count, 0, 0, 0, 0 });
            for (int i = 12; i < questionEnd; i++) response.Add(query[i]);
            foreach (KeyValuePair<int, string> mx in hosts)
            {
                List<byte> data = new List<byte> { (byte)(mx.Key >> 8), (byte)mx.Key };
                foreach (string label in mx.Value.Split('.'))
                {
                    data.Add((byte)label.Length);
                    data.AddRange(Encoding.ASCII.GetBytes(label));
                }
                data.Add(0);
                response.AddRange(new byte[] { 0xC0, 12, 0, 15, 0, 1, 0, 0, 0x0E, 0x10, (byte)(data.Count >> 8), (byte)data.Count });
                response.AddRange(data);
            }
            return response.ToArray();
        }

        public void Dispose()
        {
            _udp.Close();
        }
    }
}
