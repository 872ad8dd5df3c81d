/*
 * Integration tests for the proxy engine. Each test starts local HTTP sites, an engine listener
 * and sometimes a gateway process, then sends traffic through the engine with a WebRequest or a
 * raw CONNECT socket. The tests check which upstream gateway was chosen, how failures are counted
 * in CONFIG, and how saved responses are replayed. CONFIG is static shared state, so the
 * constructor clears it and registers the same reset as the first cleanup action. Every resource a
 * test starts pushes its own teardown, and Dispose runs them in reverse order, so resources go
 * down opposite to startup and the config reset runs last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Fiddler;
using ProxyModule;
using Xunit;

public class EngineTests : IDisposable
{
	// WebProxy skips loopback targets on its own: this one sends every request to the engine.
	class EngineProxy : WebProxy, IWebProxy
	{
		public EngineProxy(int port) : base("127.0.0.1", port) { }
		/// <summary>
		/// Re-implementing the interface members means calls made through IWebProxy, the declared
		/// type of HttpWebRequest.Proxy, get these answers instead of WebProxy's own.
		/// </summary>
		Uri IWebProxy.GetProxy(Uri destination) => Address;
		bool IWebProxy.IsBypassed(Uri host) => false;
	}

	/// <summary>
	/// Teardown actions in registration order; Dispose walks the list backwards.
	/// </summary>
	readonly List<Action> cleanup = new List<Action>();
	/// <summary>
	/// Counts every request a test site answered, incremented atomically in the site callback;
	/// tests compare it to prove a reply came from the engine rather than the site.
	/// </summary>
	int hits;

	public EngineTests()
	{
		// Static CONFIG may still hold proxies or flags from an earlier test, so it is cleared
		// before anything starts.
		ResetConfig();
		cleanup.Add(ResetConfig);
	}

	public void Dispose()
	{
		for (int i = cleanup.Count - 1; i >= 0; i--)
			cleanup[i]();
	}

	/// <summary>
	/// Puts the engine-related static settings into a known baseline: no proxies, no failure
	/// counts, redial mode and random selection off, auto-reject count zero.
	/// </summary>
	static void ResetConfig()
	{
		CONFIG.Proxys.Clear();
		CONFIG.FailedProxyDic.Clear();
		CONFIG.IsADSLReconnect = false;
		CONFIG.IsOrderOrRandomGetProxys = false;
		CONFIG.AutoRejectCount = 0;
	}

	static ProxyModel Add(ProxyType type, int port, ValidataStatus status, string user = null, string pwd = null)
	{
		var p = new ProxyModel { Type = type, IP = "127.0.0.1", Port = port, UserName = user, PassWord = pwd, valiStatus = status };
		CONFIG.Proxys.Add(type + ",127.0.0.1," + port, p);
		return p;
	}

	/// <summary>
	/// Starts a loopback site answering "page " plus the request path, so the query string is
	/// dropped ("/a?x=1" answers "page /a"), and counts each hit.
	/// </summary>
	int StartSite()
	{
		int port = Support.FreePort();
		HttpListener site = Support.StartWebServer(port, r => { Interlocked.Increment(ref hits); return "page " + r.Url.AbsolutePath; });
		cleanup.Add(site.Close);
		return port;
	}

	/// <summary>
	/// Starts an engine listener on a free port, failing the test if Start returns false, and stops
	/// it on teardown.
	/// </summary>
	int StartEngine()
	{
		int port = Support.FreePort();
		var proxy = new Proxy(true);
		Assert.True(proxy.Start(port));
		cleanup.Add(proxy.Stop);
		return port;
	}

	/// <summary>
	/// Hands a started gateway process to teardown, which kills it and waits for it to exit.
	/// </summary>
	void Use(Process p)
	{
		cleanup.Add(() => { p.Kill(); p.WaitForExit(); });
	}

	/// <summary>
	/// FiddlerApplication events are static, so handlers are removed on teardown to keep them from
	/// firing in later tests.
	/// </summary>
	void On(SessionStateHandler before, SessionStateHandler after = null)
	{
		FiddlerApplication.BeforeRequest += before;
		if (after != null) FiddlerApplication.BeforeResponse += after;
		cleanup.Add(() => { FiddlerApplication.BeforeRequest -= before; FiddlerApplication.BeforeResponse -= after; });
	}

	/// <summary>
	/// Sends one GET through the engine and returns status and body. A WebException that carries a
	/// response, such as a 502, is turned into that response, so error pages can be asserted.
	/// </summary>
	static (int code, string body) Get(int enginePort, string url)
	{
		var req = (HttpWebRequest)WebRequest.Create(url);
		req.Proxy = new EngineProxy(enginePort);
		req.Timeout = 20000;
		HttpWebResponse resp;
		try { resp = (HttpWebResponse)req.GetResponse(); }
		catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
		using (resp)
		using (var r = new StreamReader(resp.GetResponseStream()))
			return ((int)resp.StatusCode, r.ReadToEnd());
	}

	/// <summary>
	/// Opens a CONNECT tunnel by hand and, on a 200, sends a plain HTTP GET for /tls through it, so
	/// the tunnel path is tested without TLS. Any other status is returned with a null body.
	/// </summary>
	static (string status, string body) Tunnel(int enginePort, int sitePort)
	{
		using (var c = new TcpClient("127.0.0.1", enginePort))
		{
			c.ReceiveTimeout = 20000;
			NetworkStream s = c.GetStream();
			byte[] connect = Encoding.ASCII.GetBytes("CONNECT 127.0.0.1:" + sitePort + " HTTP/1.1\r\nHost: 127.0.0.1:" + sitePort + "\r\n\r\n");
			s.Write(connect, 0, connect.Length);
			var head = new StringBuilder();
			// The reply head is read one byte at a time, so nothing past the blank line is taken
			// from the stream before the GET is written.
			while (!head.ToString().EndsWith("\r\n\r\n"))
				head.Append((char)s.ReadByte());
			// The first line, such as "HTTP/1.1 502 Bad Gateway", is the status.
			string status = head.ToString().Split('\r')[0];
			if (!status.StartsWith("HTTP/1.1 200"))
				return (status, null);
			// Connection: close lets ReadToEnd finish when the site closes the connection.
			byte[] get = Encoding.ASCII.GetBytes("GET /tls HTTP/1.1\r\nHost: 127.0.0.1:" + sitePort + "\r\nConnection: close\r\n\r\n");
			s.Write(get, 0, get.Length);
			return (status, new StreamReader(s).ReadToEnd());
		}
	}

	/// <summary>
	/// Runs three times: an HTTP gateway without credentials, an HTTP gateway with credentials, and
	/// a SOCKS5 gateway with credentials.
	/// </summary>
	[Theory]
	[InlineData(ProxyType.HTTP, null, null)]
	[InlineData(ProxyType.HTTP, "u1", "p1")]
	[InlineData(ProxyType.SOCKS5, "u2", "p2")]
	public void ForwardsHttpAndTunnelThroughGateway(ProxyType type, string user, string pwd)
	{
		int site = StartSite(), gwPort = Support.FreePort();
		Use(type == ProxyType.HTTP ? Support.StartTinyproxy(gwPort, user, pwd) : Support.StartMicrosocks(gwPort, user, pwd));
		Add(type, gwPort, ValidataStatus.Accept, user, pwd);
		var gateways = new List<string>();
		// Records the URL and the gateway the engine put in x-overrideGateway for every request.
		// For a CONNECT, fullUrl is the bare host:port, as the second expected entry shows.
		On(s => { lock (gateways) gateways.Add(s.fullUrl + " => " + s.oFlags["x-overrideGateway"]); });
		int engine = StartEngine();

		var answer = Get(engine, "http://127.0.0.1:" + site + "/a?x=1");
		Assert.Equal((200, "page /a"), answer);
		Assert.Contains("page /tls", Tunnel(engine, site).body);
		Assert.Equal(new[] { "http://127.0.0.1:" + site + "/a?x=1 => 127.0.0.1:" + gwPort, "127.0.0.1:" + site + " => 127.0.0.1:" + gwPort }, gateways);
		// A working gateway must leave no failure counts behind.
		Assert.Empty(CONFIG.FailedProxyDic);
	}

	[Fact]
	public void DeadGatewayIsReportedUntilRejectedThenRequestsGoDirect()
	{
		int site = StartSite(), engine = StartEngine();
		// Nothing listens on this free port, so every connection to the gateway fails.
		ProxyModel dead = Add(ProxyType.SOCKS5, Support.FreePort(), ValidataStatus.Accept);
		// With a limit of 2, the first failure is counted and the second rejects the gateway and
		// drops its counter.
		CONFIG.AutoRejectCount = 2;

		Assert.Equal(502, Get(engine, "http://127.0.0.1:" + site + "/").code);
		Assert.Equal(1, CONFIG.FailedProxyDic["SOCKS5,127.0.0.1," + dead.Port]);
		// The second failure comes through the tunnel path: the CONNECT is answered 502 and the
		// rejection limit is reached.
		Assert.Equal(("HTTP/1.1 502 Bad Gateway", (string)null), Tunnel(engine, site));
		Assert.Equal(ValidataStatus.Reject, dead.valiStatus);
		Assert.Empty(CONFIG.FailedProxyDic);
		// With no accepted gateway left, the engine fetches directly; hits == 1 proves only this
		// request reached the site.
		Assert.Equal((200, "page /direct"), Get(engine, "http://127.0.0.1:" + site + "/direct"));
		Assert.Equal(1, hits);
	}

	[Fact]
	public void StartReportsPortInUseWithoutThrowing()
	{
		int port = StartEngine();
		var second = new Proxy(true);
		// A second engine on a taken port must return false rather than throw.
		Assert.False(second.Start(port));
	}

	[Fact]
	public void ReportProxyFailedCountsThenRejectsAndResets()
	{
		ProxyModel p = Add(ProxyType.HTTP, 1, ValidataStatus.Accept);
		CONFIG.AutoRejectCount = 3;
		// A key that is not in CONFIG.Proxys is ignored and never counted.
		CONFIG.ReportProxyFailed("HTTP,127.0.0.9,1");
		CONFIG.ReportProxyFailed("HTTP,127.0.0.1,1");
		CONFIG.ReportProxyFailed("HTTP,127.0.0.1,1");
		Assert.Equal(new Dictionary<string, int> { { "HTTP,127.0.0.1,1", 2 } }, CONFIG.FailedProxyDic);
		Assert.Equal(ValidataStatus.Accept, p.valiStatus);
		// The third failure reaches the limit of 3: status becomes Reject and the counter entry is
		// removed.
		CONFIG.ReportProxyFailed("HTTP,127.0.0.1,1");
		Assert.Equal(ValidataStatus.Reject, p.valiStatus);
		Assert.Empty(CONFIG.FailedProxyDic);
	}

	[Fact]
	public void GetLevel2ProxyNewOrderRandomAndSkipRules()
	{
		Assert.Null(CONFIG.GetLevel2ProxyNew());
		ProxyModel a = Add(ProxyType.HTTP, 1, ValidataStatus.Accept), b = Add(ProxyType.HTTP, 2, ValidataStatus.Reject);
		// Only a and c are eligible: b is Reject, and d, with default(ValidataStatus), is never
		// returned according to the assertions below.
		ProxyModel c = Add(ProxyType.SOCKS5, 3, ValidataStatus.Accept), d = Add(ProxyType.SOCKS4, 4, default(ValidataStatus));

		var order = Enumerable.Range(0, 6).Select(_ => CONFIG.GetLevel2ProxyNew()).ToList();
		Assert.All(order, p => Assert.True(p == a || p == c));
		// In order mode no pick repeats the one before it, so with two eligible gateways they
		// alternate.
		for (int i = 1; i < order.Count; i++)
			Assert.NotSame(order[i - 1], order[i]);

		Add(ProxyType.HTTP, 5, ValidataStatus.Accept);
		CONFIG.IsOrderOrRandomGetProxys = true;
		// In random mode, 300 picks spread over three eligible ports, about 100 each. Every port
		// must appear, and each between 20 and 200 times.
		var counts = Enumerable.Range(0, 300).Select(_ => CONFIG.GetLevel2ProxyNew()).GroupBy(p => p.Port).ToDictionary(g => g.Key, g => g.Count());
		Assert.Equal(new[] { 1, 3, 5 }, counts.Keys.OrderBy(k => k));
		Assert.All(counts.Values, n => Assert.InRange(n, 20, 200));

		// Redial mode suspends gateway use entirely, even with accepted proxies present.
		CONFIG.IsADSLReconnect = true;
		Assert.Null(CONFIG.GetLevel2ProxyNew());
		CONFIG.IsADSLReconnect = false;
		foreach (ProxyModel p in CONFIG.Proxys.Values)
			p.valiStatus = ValidataStatus.Reject;
		Assert.Null(CONFIG.GetLevel2ProxyNew());
	}

	[Fact]
	public void AnswersFromLoadedResponseWithoutContactingSite()
	{
		int site = StartSite(), engine = StartEngine();
		// The file sits two folders below a per-site temp folder, so teardown can delete the whole
		// tree.
		string file = Path.Combine(Path.GetTempPath(), "engine-" + site, "sub", "page.cache");
		cleanup.Add(() => { if (Directory.Exists(Path.GetDirectoryName(Path.GetDirectoryName(file)))) Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(file)), true); });
		string seen = null;
		On(s =>
		{
			// Before each request a blank response is attached and the file is tried. On success
			// the session jumps to ReadingResponse and the site is not contacted.
			s.oResponse = new ServerChatter(s);
			s.oResponse.headers = new HTTPResponseHeaders();
			if (s.LoadResponseFromFile(file))
				s.state = SessionStates.ReadingResponse;
		}, s =>
		{
			// After each response the body is captured and written to the file, so the first fetch
			// creates it and later fetches replay it.
			seen = s.GetResponseBodyAsString();
			Assert.True(s.SaveResponse(file, false));
		});

		Assert.Equal((200, "page /first"), Get(engine, "http://127.0.0.1:" + site + "/first"));
		Assert.Equal("page /first", seen);
		// A different path still gets "page /first" from the file, and hits stays at 1.
		Assert.Equal((200, "page /first"), Get(engine, "http://127.0.0.1:" + site + "/second"));
		Assert.Equal(1, hits);

		// A file that is not a saved response and a missing file both make LoadResponseFromFile
		// return false. The engine then fetches /third from the site as usual.
		File.WriteAllText(file, "not a response");
		Assert.False(new Session().LoadResponseFromFile(file));
		Assert.False(new Session().LoadResponseFromFile(file + ".missing"));
		Assert.Equal((200, "page /third"), Get(engine, "http://127.0.0.1:" + site + "/third"));
	}
}
