/*
 * Exercises the package client, the web server connection and the embedded browser's callback
 * against a local Server started on a free loopback port with one company, fixed credentials and
 * two packages. The package test walks the login return codes and the package calls, then checks
 * the results after Close and when no server listens. The connection test opens the same object
 * with two connection types and checks the language and model calls that the server records. The
 * last test drives the page script link and reads back what the host callback received.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using B1WebBridge;
using IntegrationServer;
using Xunit;

namespace BackEnd.Tests
{
	public class WebBridgeTests
	{
		static int FreePort()
		{
			// Port 0 lets the system pick an unused port; the listener is stopped at once and only
			// the number is handed on.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static Server NewServer()
		{
			// These company, user and password values are the credentials the tests log in with;
			// p1 starts inactive so the status update has something to change.
			var server = new Server(FreePort(), "SBODEMO", "manager", "1234");
			server.Packages["p1"] = "inactive";
			server.Packages["p2"] = "active";
			server.Companies.Add("SBODEMO");
			return server;
		}

		[Fact]
		public void PackageServiceLoginsAndCalls()
		{
			using (Server server = NewServer())
			{
				var pac = new B1iPacIntegration();
				// Open returns -402 for a wrong password, -401 for an unknown user and 0 on
				// success; further down, -500 comes back when nothing listens at the URL.
				Assert.Equal(-402, pac.Open(server.Url, "SBODEMO", "manager", "wrong", 3, false));
				Assert.Equal(-401, pac.Open(server.Url, "SBODEMO", "nobody", "1234", 3, false));
				Assert.Equal(0, pac.Open(server.Url, "SBODEMO", "manager", "1234", 3, false));

				Assert.Contains("<pac id=\"p1\" status=\"inactive\"/>", pac.GetPacList(server.Url + "?b1action=getPacList"));
				Assert.Contains("<pac id=\"p1\" status=\"active\"/>", pac.UpdatePacStatus(server.Url + "?b1action=updatePac&id=p1&status=active"));
				// The properties body reaches the server unchanged, non-ASCII character included,
				// is echoed inside a result element carrying the package id, and is kept for p2.
				Assert.Equal("<result id=\"p2\"><prop name=\"x\">ä</prop></result>", pac.PackageProperties(server.Url + "?b1action=setProperties&id=p2", "<prop name=\"x\">ä</prop>"));
				Assert.Equal("<prop name=\"x\">ä</prop>", server.Properties["p2"]);
				pac.Close();
				// After Close the package list comes back as an empty string instead of an error.
				Assert.Equal("", pac.GetPacList(server.Url + "?b1action=getPacList"));
			}
			Assert.Equal(-500, new B1iPacIntegration().Open("http://127.0.0.1:" + FreePort() + "/x", "SBODEMO", "manager", "1234", 3, false));
		}

		[Fact]
		public void WebServerConnectionLogsOnAndListsCompanies()
		{
			using (Server server = NewServer())
			{
				var conn = new WebServerConnection();
				// Connection type 1 is opened against OtherUrl and type 0 against the plain Url;
				// the same object is reopened with the other type after Close.
				conn.SetConnectionType(1);
				Assert.Equal(0, conn.Open(server.OtherUrl, "SBODEMO", "manager", "1234", 3, false));
				string user = null, password = null;
				conn.GetServerLoginAccountInfo(ref user, ref password);
				Assert.Equal("manager/1234", user + "/" + password);
				Assert.Equal("<companies><company schema=\"SBODEMO\"/></companies>", conn.GetEnabledCompanyList());
				Assert.True(conn.CheckB1AMigrated("SBODEMO"));
				// Language code 9 reaches the server as de-DE, and the model update with 5 is
				// recorded as the call text redeploy 5.
				conn.ChangeLanguage(9);
				Assert.Equal("de-DE", server.Language);
				conn.UpdateHanaModel(5);
				Assert.Equal("redeploy 5", server.ModelCalls[server.ModelCalls.Count - 1]);
				Assert.Equal(-1, new WebServerConnection().Open(server.OtherUrl, "SBODEMO", "manager", "bad", 3, false));
				conn.Close();

				conn.SetConnectionType(0);
				// This open passes 9 where the others pass 3, and the server language must still
				// read de-DE afterwards.
				Assert.Equal(0, conn.Open(server.Url, "SBODEMO", "manager", "1234", 9, false));
				Assert.Equal("de-DE", server.Language);
				// A page's binary fetch from another host does not carry the session cookie.
				var other = new HttpListener();
				other.Prefixes.Add("http://localhost:" + FreePort() + "/");
				other.Start();
				string guid = null;
				// RetriveBinary runs on a worker task so the test thread can accept its request on
				// the second listener; if none arrives within 20 seconds, the failure message
				// shows the fetch result once the fetch has finished.
				var fetch = System.Threading.Tasks.Task.Run(() => new ServerInvoke().RetriveBinary("<r><Url>" + other.Prefixes.Single() + "f</Url><Guid>g1</Guid></r>", ref guid));
				var call = other.GetContextAsync();
				Assert.True(call.Wait(20000), fetch.IsCompleted ? fetch.Result : "no request");
				// The request reaching the other host must carry no JSESSIONID cookie, and the
				// empty response makes the fetch return an empty string.
				Assert.Null(call.Result.Request.Cookies["JSESSIONID"]);
				call.Result.Response.Close();
				Assert.Equal("", fetch.Result);
				other.Stop();
				conn.Close();
			}
		}

		/// <summary>
		/// Set by the callback so the test can check the user data pointer it was given.
		/// </summary>
		static IntPtr s_seen;
		static void Called(IntPtr userData) { s_seen = userData; }

		[Fact]
		public void PageScriptLinkReachesTheHostCallback()
		{
			var browser = new WebBrowser();
			// The host hands in a function pointer of the bridge's callback shape.
			Type shape = typeof(WebBrowser).GetNestedType("FOO", System.Reflection.BindingFlags.NonPublic);
			// The nested delegate type is private, so it is found by name through reflection and
			// bound to Called to produce a native function pointer.
			Delegate callback = Delegate.CreateDelegate(shape, typeof(WebBridgeTests).GetMethod("Called", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic));
			browser.SetCallbackProc(Marshal.GetFunctionPointerForDelegate(callback), new IntPtr(42));

			// Calling b1link on the browser's private script object stands in for a page link; the
			// callback must then receive the pointer 42, and the browser must hold type 1 and the
			// two strings.
			Priv.Get<WebBrowserScriptObject>(browser, "scriptObject").b1link("OCRD", "C20000");

			Assert.Equal(new IntPtr(42), s_seen);
			CallbackInfo info = browser.GetCallBackInfo();
			Assert.Equal(1, info.type);
			Assert.Equal("OCRD", info.string1);
			Assert.Equal("C20000", info.string2);
			// Keeping the delegate alive up to here stops the collector from reclaiming it while
			// the native pointer made from it may still be called.
			GC.KeepAlive(callback);
		}
	}
}
