using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace SAP.Reporting.SMTP
{
	public class DNSUtils
	{
		private DNSUtils()
		{
		}

		/// <summary>
		/// returns the internet- dns-name of this host
		/// </summary>
		public static string GetLocalHostName()
		{
			IPHostEntry localHostEntry = null;
			localHostEntry = Dns.GetHostEntry(Dns.GetHostName());

			return localHostEntry.HostName;
		}

		/// <summary>
		/// returns the ip-address of the local DNS-server that is in known to this host
		/// </summary>
		public static IPAddress GetIPAddressForLocalDNSServer()
		{
			IPAddress localDNSServerAddress = null;
			string systemPath = string.Empty;
			System.Diagnostics.Process process = null;
			System.Diagnostics.ProcessStartInfo startInfo = null;
			string processOutput = string.Empty;
			string patternString = string.Empty;
			Match match = null;

			systemPath = System.Environment.SystemDirectory;
			if(!(systemPath.EndsWith(new String(System.IO.Path.DirectorySeparatorChar, 1))))
				systemPath = systemPath + System.IO.Path.DirectorySeparatorChar;
			
			Utils.TraceInfo("Local systemPath found as: " + systemPath);

			// The DNS server is taken from the text printed by "ipconfig /all", so this works only
			// where that tool exists in the system directory.
			startInfo = new System.Diagnostics.ProcessStartInfo(systemPath + "ipconfig.exe", "/all");
			startInfo.CreateNoWindow = true;
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;

			process = new System.Diagnostics.Process();
			process.StartInfo = startInfo;
			process.Start();

			// Standard output is read to the end before waiting for exit; waiting first could
			// block once the output pipe fills.
			processOutput = process.StandardOutput.ReadToEnd();
			process.WaitForExit();

			// Takes only the first IPv4 address after the "DNS Servers" label; the label is
			// matched in English, so other output languages give no match.
			patternString = @"DNS Servers[\x2E\s\x3A]*"
				+ @"(?<DNS>[\d]{1,3}\x2E[\d]{1,3}\x2E[\d]{1,3}\x2E[\d]{1,3})"; 
			match = Regex.Match(processOutput, patternString, RegexOptions.IgnoreCase);
			

			if(match.Success)
			{
				localDNSServerAddress = IPAddress.Parse(match.Groups["DNS"].Value);
				Utils.TraceInfo("DNS-ServerAddress found to be: " + match.Groups["DNS"].Value);
			}

			// Null when no address was found; callers must check for it.
			return localDNSServerAddress;
		}

		/// <summary>
		/// Performs a dns lookup using the specified domain and dns host and 
		/// returns an array of MX-host records sorted by MX-host preference.
		/// </summary>
		/// <param name="domain">domain to do dns lookup on.</param>
		/// <param name="dnsServer">DNS host to send request to.</param>
		/// <returns>Returns an array of MX-host records.</returns>
		public static MXRecord[] MXLookup(string domain, IPAddress dnsServer)
		{
			if (domain == null)
				throw new ArgumentNullException("domain");
			if (dnsServer == null)
				throw new ArgumentNullException("dnsServer");

			Request request = new Request();
			request.AddQuestion(new Question(domain, DnsType.MX, DnsClass.IN));
			Response response = Lookup(request, dnsServer);
			// Null is passed on so callers can tell a missing response apart from a response with
			// no MX answers.
			if (response == null)
				return null;

			System.Collections.ArrayList mxRecords = new System.Collections.ArrayList();
			foreach (Answer answer in response.Answers)
				if (answer.Record.GetType() == typeof(MXRecord))
					mxRecords.Add(answer.Record);
			
			MXRecord[] result = new MXRecord[mxRecords.Count];
			mxRecords.CopyTo(result);
			// Sorting relies on MXRecord's own comparison, which the summary describes as by
			// preference.
			Array.Sort(result);
			
			return result;
		}

		/// <summary>
		/// Sends a DNS request and returns the response from the dns host.
		/// </summary>
		/// <param name="request">Request to send.</param>
		/// <param name="dnsServer">DNS host to send request to.</param>
		/// <returns>Returns the response from the dns host.</returns>
		public static Response Lookup(Request request, IPAddress dnsServer)
		{
			if (request == null)
				throw new ArgumentNullException("request");
			if (dnsServer == null)
				throw new ArgumentNullException("dnsServer");

			IPEndPoint dnsServerIP = new IPEndPoint(dnsServer, _dnsPort);
			byte[] requestMessage = request.GetMessage();
			byte[] responseBuffer = udpTransfer(dnsServerIP, requestMessage);

			return new Response(responseBuffer);
		}

		/// <summary>
		/// Performs a dns request
		/// </summary>
		/// <param name="server">IPEndPoint pointing to the name server that should be connected to.</param>
		private static byte[] udpTransfer(IPEndPoint server, byte[] requestMessage)
		{
			int requestAttempts = 0;
			byte[] responseBuffer = null;
			Socket socket = null;

			// Retry count is zero-based, so up to three attempts are made with a receive timeout
			// of one second each.
			while (requestAttempts <= _udpRetryAttempts)
			{
				// The first two bytes of the message hold the query id; it is rewritten on every
				// attempt so late replies to earlier attempts are rejected.
				requestMessage[0] = (byte)(_uniqueId >> 8);
				requestMessage[1] = (byte)_uniqueId;

				socket = new Socket(AddressFamily.InterNetwork,
					SocketType.Dgram, ProtocolType.Udp);
				socket.SetSocketOption(SocketOptionLevel.Socket,
					SocketOptionName.ReceiveTimeout,1000);

				socket.SendTo(requestMessage, requestMessage.Length,
					SocketFlags.None, server);
			
				responseBuffer = new byte[512];

				try
				{
					socket.Receive(responseBuffer);
					// A reply whose id does not match is dropped and the loop sends again without
					// counting an attempt.
					if (responseBuffer[0] == requestMessage[0] &&
						responseBuffer[1] == requestMessage[1])
					{
						return responseBuffer;
					}
				}
				catch (SocketException)
				{
					++requestAttempts;
				}
				finally
				{
					// The id moves on after every attempt, success or not, and the socket is
					// closed on every path.
					_uniqueId++;
					socket.Close();
				}
			}

			// Reached only after every attempt timed out or failed with a socket error.
			throw (new Exception("There was no response from the dns-server"));
		}

		#region member constants
		private const int _dnsPort = 53;
		private const int _udpRetryAttempts = 2;
		#endregion

		#region member variables
		static int _uniqueId = 0;
		#endregion

	}

}
