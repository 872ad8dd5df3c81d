/*
 * Exercises the proxy program's core helpers against real local servers and small fake ones. The
 * proxy-validation tests start tinyproxy, microsocks and danted processes and hand-written raw TCP
 * listeners on ports from Support.FreePort, then read each verdict from ProxyModel.valiStatus.
 * Other tests cover XML and cache-config persistence, TaskManager scheduling, Crypt,
 * CheckInput.IsInt, HttpProc and RASInfo. RASInfo is driven through a rasdial script put first on
 * PATH and a phone book under a temporary XDG_CONFIG_HOME. Tests that change static settings,
 * environment variables or config files restore them in finally blocks, so test order does not
 * matter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BeldaNex;
using Fiddler;
using ProxyModule;
using SpiderLibrary;
using SpiderLibrary.TaskMgr;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// The page holds both an ASCII marker and Chinese text, so expected-text checks can test byte
	/// decoding as well as plain matching.
	/// </summary>
	const string Page = "<html>welcome 欢迎 proxy-ok</html>";

	/// <summary>
	/// UserName and PassWord default to null, so P(type, port) gives a proxy with no credentials at
	/// all.
	/// </summary>
	static ProxyModel P(ProxyType type, int port, string user = null, string pwd = null)
	{
		return new ProxyModel { Type = type, IP = "127.0.0.1", Port = port, UserName = user, PassWord = pwd };
	}

	/// <summary>
	/// Validate reports through p.valiStatus rather than a return value, so this reads the field
	/// afterwards. The timeout defaults to 5; the silent-proxy test passes 1 and expects a verdict
	/// within 3 s.
	/// </summary>
	static ValidataStatus Check(ProxyModel p, string url, string expected, int timeout = 5)
	{
		ValidateProxyHelper.Validate(p, ProxyModel.GetProxyStr(p), url, expected, timeout);
		return p.valiStatus;
	}

	// answers every connection with a fixed reply (null: accepts and never answers)
	static TcpListener RawServer(int port, string reply)
	{
		var l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					var c = l.AcceptTcpClient();
					// With a null reply the accepted client is neither read nor closed, so the
					// caller's connection stays open until its own timeout fires.
					if (reply == null) continue;
					var s = c.GetStream();
					// Only one read of up to 4096 bytes is taken and discarded. The fixed reply is
					// then sent and the socket is closed, which is where an HTTP/1.0 body without
					// Content-Length ends.
					s.Read(new byte[4096], 0, 4096);
					byte[] b = Encoding.UTF8.GetBytes(reply);
					s.Write(b, 0, b.Length);
					c.Close();
				}
			}
			catch { }
		}) { IsBackground = true }.Start();
		return l;
	}

	static void Stop(Process p)
	{
		// Errors are swallowed, so a process that has already exited does not fail the test's
		// cleanup.
		try { p.Kill(); p.WaitForExit(); } catch { }
	}

	[Fact]
	public void ProxyModel_XmlRoundTripKeepsEveryField()
	{
		// The password holds XML special characters and the user name is non-ASCII, so the round
		// trip checks escaping and encoding as well as the field mapping.
		var m = new ProxyModel { Type = ProxyType.SOCKS5, IP = "10.1.2.3", Port = 1080, UserName = "用户", PassWord = "p&<w>", Domain = "corp", isLVProxy = ProxyFrom.dorvavik, valiStatus = ValidataStatus.Accept };
		var doc = new System.Xml.XmlDocument();
		doc.AppendChild(doc.ImportNode(m.ToXmlElement(), true));
		var back = new ProxyModel();
		// The XML is reparsed from its OuterXml string, so Load reads a freshly parsed element
		// rather than the one ToXmlElement built.
		back.Load((System.Xml.XmlElement)new System.Xml.XmlDocument { InnerXml = doc.OuterXml }.DocumentElement);
		Assert.Equal(new object[] { m.Type, m.IP, m.Port, m.UserName, m.PassWord, m.Domain, m.isLVProxy, m.valiStatus },
			new object[] { back.Type, back.IP, back.Port, back.UserName, back.PassWord, back.Domain, back.isLVProxy, back.valiStatus });
		// A model with no credentials must reload with UserName still null, not empty, and with
		// valiStatus at its default None.
		var bare = new ProxyModel { Type = ProxyType.HTTPS, IP = "h", Port = 1 };
		var back2 = new ProxyModel();
		back2.Load(bare.ToXmlElement());
		Assert.Null(back2.UserName);
		Assert.Equal(ValidataStatus.None, back2.valiStatus);
		// GetProxyStr gives only "IP:Port", with neither type nor credentials.
		Assert.Equal("10.1.2.3:1080", ProxyModel.GetProxyStr(m));
		Assert.Equal("未验证", default(ValidataStatus).ToDescription());
		Assert.Equal("不可用", ValidataStatus.Reject.ToDescription());
		Assert.Equal("dorvavik", ProxyFrom.dorvavik.ToDescription());
	}

	[Fact]
	public void PageCacheConfig_SavesAndLoadsRulesAndCreatesFolders()
	{
		// PageCache keeps its rules and switch in static state, so both are copied here and
		// restored, and saved again, in the finally block.
		var saved = new List<PageCache>(PageCache.CacheList);
		bool use = PageCache.UseCache;
		try
		{
			PageCache.CacheList.Clear();
			PageCache.CacheList.Add(new PageCache("example.com/list", "商品", 15));
			PageCache.UseCache = true;
			CONFIG.SaveCacheConfig();
			string dir = LsCommonPath.TempDir + Lv.Crypt.MD5("example.com/list", 16);
			Directory.Delete(dir, true);
			PageCache.CacheList.Clear();
			PageCache.UseCache = false;
			CONFIG.LoadCacheConfig();
			Assert.True(PageCache.UseCache);
			var c = Assert.Single(PageCache.CacheList);
			Assert.Equal(new object[] { "example.com/list", "商品", 15 }, new object[] { c.UrlMust, c.ContentMust, c.CacheTime });
			Assert.True(Directory.Exists(dir));
		}
		finally
		{
			PageCache.CacheList.Clear();
			PageCache.CacheList.AddRange(saved);
			PageCache.UseCache = use;
			CONFIG.SaveCacheConfig();
		}
	}

	[Fact]
	public void Validate_ThroughHttpProxyWithCredentials()
	{
		// Nothing ever listens on the closed port, so a proxy pointed there must fail at connect.
		int web = Support.FreePort(), port = Support.FreePort(), closed = Support.FreePort();
		var site = Support.StartWebServer(web, r => Page);
		var tp = Support.StartTinyproxy(port, "u1", "pw1");
		try
		{
			string url = "http://127.0.0.1:" + web + "/check";
			Assert.Equal(ValidataStatus.Accept, Check(P(ProxyType.HTTP, port, "u1", "pw1"), url, "proxy-ok"));
			// The HTTPS type is checked against the same tinyproxy listener as HTTP, and it
			// matches on the Chinese part of the page.
			Assert.Equal(ValidataStatus.Accept, Check(P(ProxyType.HTTPS, port, "u1", "pw1"), url, "欢迎"));
			// An empty expected text accepts any page that arrives.
			Assert.Equal(ValidataStatus.Accept, Check(P(ProxyType.HTTP, port, "u1", "pw1"), url, ""));
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.HTTP, port, "u1", "pw1"), url, "not-there"));
			// A wrong password and missing credentials must both end in Reject, because tinyproxy
			// was started requiring u1/pw1.
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.HTTP, port, "u1", "bad"), url, ""));
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.HTTP, port), url, ""));
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.HTTP, closed), url, ""));
		}
		finally { Stop(tp); site.Close(); }
	}

	[Fact]
	public void Validate_ThroughSocksProxies()
	{
		int web = Support.FreePort(), open = Support.FreePort(), auth = Support.FreePort(), d = Support.FreePort();
		var site = Support.StartWebServer(web, r => Page);
		var ms1 = Support.StartMicrosocks(open);
		var ms2 = Support.StartMicrosocks(auth, "su", "spw");
		string conf = Path.Combine(Path.GetTempPath(), "danted-" + d + ".conf");
		// The dante configuration is a temporary file: no authentication, listening on port d, and
		// passing only loopback clients. It serves the SOCKS4 check.
		File.WriteAllText(conf, "logoutput: /dev/null\ninternal: 127.0.0.1 port = " + d + "\nexternal: 127.0.0.1\nsocksmethod: none\nclientmethod: none\n"
			+ "user.privileged: root\nuser.unprivileged: nobody\nclient pass { from: 127.0.0.0/8 to: 0.0.0.0/0 }\nsocks pass { from: 127.0.0.0/8 to: 0.0.0.0/0 }\n");
		var dante = Process.Start(new ProcessStartInfo("danted", "-N 1 -f " + conf) { UseShellExecute = false });
		try
		{
			// danted is started here directly, so the test waits until its port accepts
			// connections before the first check.
			Support.WaitPort(d);
			string url = "http://127.0.0.1:" + web + "/";
			Assert.Equal(ValidataStatus.Accept, Check(P(ProxyType.SOCKS5, open), url, "proxy-ok"));
			Assert.Equal(ValidataStatus.Accept, Check(P(ProxyType.SOCKS5, auth, "su", "spw"), url, "proxy-ok"));
			Assert.Equal(ValidataStatus.Accept, Check(P(ProxyType.SOCKS4, d), url, "proxy-ok"));
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.SOCKS5, auth, "su", "wrong"), url, ""));
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.SOCKS5, auth), url, ""));
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.SOCKS5, open), url, "not-there"));
			// The SOCKS proxy itself works, but nothing listens at the target port, so the failure
			// at the far end must still give Reject.
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.SOCKS5, open), "http://127.0.0.1:" + Support.FreePort() + "/", ""));
		}
		finally
		{
			Stop(ms1); Stop(ms2); site.Close();
			Process.Start("kill", "-TERM " + dante.Id).WaitForExit();
			dante.WaitForExit(5000);
		}
	}

	[Fact]
	public void Validate_RejectsErrorStatusAndSilentProxyWithinTimeout()
	{
		int e404 = Support.FreePort(), silent = Support.FreePort();
		// The 404 body contains the expected marker, so Reject here can only come from the status
		// line. The target URL is never contacted, because the raw server answers any request.
		var a = RawServer(e404, "HTTP/1.0 404 Not Found\r\nContent-Type: text/html\r\n\r\nproxy-ok");
		var b = RawServer(silent, null);
		try
		{
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.HTTP, e404), "http://127.0.0.1:1/", "proxy-ok"));
			var sw = Stopwatch.StartNew();
			// The silent server accepts but never answers. With timeout 1, the verdict must arrive
			// within 3000 ms, so the timeout has to cover waiting for the reply and not only the
			// connect.
			Assert.Equal(ValidataStatus.Reject, Check(P(ProxyType.HTTP, silent), "http://127.0.0.1:1/", "", 1));
			Assert.InRange(sw.ElapsedMilliseconds, 0, 3000);
		}
		finally { a.Stop(); b.Stop(); }
	}

	[Fact]
	public void Connect_ThrowsWhenTheHttpProxyRefusesTheTunnel()
	{
		int web = Support.FreePort(), port = Support.FreePort();
		var tp = Support.StartTinyproxy(port, "u1", "pw1");
		try
		{
			// With a wrong password the proxy does not grant the CONNECT tunnel, and nothing
			// listens on the web port either. Connect must surface this as an IOException or a
			// subclass of it.
			Assert.ThrowsAny<IOException>(() => ValidateProxyHelper.Connect(P(ProxyType.HTTP, port, "u1", "x"), "127.0.0.1", web, true, 5000));
		}
		finally { Stop(tp); }
	}

	[Fact]
	public void TaskManager_LimitsConcurrencyAndFinishesOnce()
	{
		// Six 150 ms tasks under a limit of 2 need at least three rounds, so the peak can reach
		// the limit but must never pass it.
		var mgr = new TaskManager { MaxRunningTaskCount = 2 };
		int running = 0, peak = 0, done = 0, finished = 0;
		var ev = new ManualResetEvent(false);
		mgr.AllTaskFinished += (s, e) => { Interlocked.Increment(ref finished); ev.Set(); };
		for (int i = 0; i < 6; i++)
			mgr.AddTask(o =>
			{
				int now = Interlocked.Increment(ref running);
				// The lock keeps two threads from losing each other's update to peak between the
				// read and the write.
				lock (mgr) peak = Math.Max(peak, now);
				Thread.Sleep(150);
				Interlocked.Decrement(ref running);
				Interlocked.Increment(ref done);
			}, i, null);
		mgr.StartAll();
		Assert.True(ev.WaitOne(5000));
		// The extra wait gives a duplicate AllTaskFinished time to fire, so finished == 1 shows
		// that the event is raised once.
		Thread.Sleep(200);
		Assert.Equal(new[] { 6, 2, 1 }, new[] { done, peak, finished });
		ev.Reset();
		// StartAll with no tasks left must still raise AllTaskFinished, within 1 s.
		mgr.StartAll();
		Assert.True(ev.WaitOne(1000));
	}

	[Fact]
	public void TaskManager_RemoveAllDropsWaitingAndAbortsRunning()
	{
		// With a limit of 1, only the first of the three 10 s tasks can be running when RemoveAll
		// is called.
		var mgr = new TaskManager { MaxRunningTaskCount = 1 };
		int started = 0, aborted = 0, finished = 0;
		var first = new ManualResetEvent(false);
		mgr.AllTaskFinished += (s, e) => finished++;
		for (int i = 0; i < 3; i++)
			mgr.AddTask(o =>
			{
				Interlocked.Increment(ref started);
				// An abort interrupts Sleep and lands in this catch. The runtime rethrows
				// ThreadAbortException at the end of the catch, so the task still ends.
				try { first.Set(); Thread.Sleep(10000); } catch (ThreadAbortException) { Interlocked.Increment(ref aborted); }
			}, i, null);
		mgr.StartAll();
		Assert.True(first.WaitOne(2000));
		mgr.RemoveAll();
		Thread.Sleep(500);
		// Expected values: started 1 shows the two waiting tasks never ran, aborted 1 shows the
		// running one was stopped, and finished 0 shows RemoveAll does not raise AllTaskFinished.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { started, aborted, finished });
	}

	[Fact]
	public void Crypt_Md5AndCipherRoundTrip()
	{
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Lv.Crypt.MD5("", 32));
		Assert.Equal("21232f297a57a5a743894a0e4a801fc3", Lv.Crypt.MD5("admin", 32));
		// The 16-character form is the middle of the 32-character digest, characters 8 to 23, as
		// the values asserted for "admin" show.
		Assert.Equal("7a57a5a743894a0e", Lv.Crypt.MD5("admin", 16));
		string plain = "{\"Status\":200,\"Error\":\"登录成功 - a long enough text to span several key blocks\"}";
		// The cipher bytes are read as ASCII, the same way the proxy service reads a request body
		// before decrypting it.
		string cipher = Encoding.ASCII.GetString(Lv.Crypt.Php_Encrypt_ToBytes(plain, "YOUR_ENCRYPTION_KEY"));
		Assert.DoesNotContain("Status", cipher);
		Assert.Equal(plain, Lv.Crypt.Php_Decrypt(cipher, "YOUR_ENCRYPTION_KEY"));
		// Decrypting with another key must not give back the plain text.
		Assert.NotEqual(plain, Lv.Crypt.Php_Decrypt(cipher, "other"));
	}

	[Fact]
	public void IsInt_AgreesWithIntParse()
	{
		// The inputs cover padding, both int overflow edges, empty, blank, null, a decimal,
		// trailing letters and a full-width digit. IsInt must agree with int.Parse on every one of
		// them.
		foreach (string s in new[] { "80", "-5", " 8080 ", "2147483647", "2147483648", "-2147483649", "80 80", "", "  ", null, "1.5", "8a", "０" })
		{
			bool parses;
			try { int.Parse(s); parses = true; } catch { parses = false; }
			// The input string is the assertion message, so a failure names the value that
			// disagreed.
			Assert.True(parses == Lv.CheckInput.IsInt(s), s);
		}
		Assert.False(Lv.CheckInput.IsInt("99999999999"));
	}

	[Fact]
	public void HttpProc_GetPostAndErrors()
	{
		int web = Support.FreePort(), e404 = Support.FreePort();
		// The site echoes the method and the request body, then a Chinese marker, so the page
		// shows how HttpProc sent the request and how it decoded the reply.
		var site = Support.StartWebServer(web, r => r.HttpMethod + ":" + new StreamReader(r.InputStream).ReadToEnd() + ":欢迎");
		var a = RawServer(e404, "HTTP/1.0 404 Not Found\r\nContent-Type: text/html\r\n\r\ngone");
		try
		{
			var h = new Lv.Http.HttpProc("http://127.0.0.1:" + web + "/") { TimeOut = 5 };
			h.Proc();
			Assert.Equal(new object[] { 200, "GET::欢迎" }, new object[] { h.StatusCode, h.ResHtml });
			// Once BinaryData is set, the next Proc on the same object is sent as a POST carrying
			// those bytes.
			h.BinaryData = Encoding.UTF8.GetBytes("a=1");
			h.Proc();
			Assert.Equal("POST:a=1:欢迎", h.ResHtml);
			var e = new Lv.Http.HttpProc("http://127.0.0.1:" + e404 + "/") { TimeOut = 5 };
			e.Proc();
			// On a 404, ResHtml stays empty while RawHtml still holds the body.
			Assert.Equal(new object[] { 404, "", "gone" }, new object[] { e.StatusCode, e.ResHtml, e.RawHtml });
			e.Address = "http://127.0.0.1:" + Support.FreePort() + "/";
			// A port where nothing listens must not throw. It leaves StatusCode at 0 and ResHtml
			// empty.
			e.Proc();
			Assert.Equal(new object[] { 0, "" }, new object[] { e.StatusCode, e.ResHtml });
		}
		finally { site.Close(); a.Stop(); }
	}

	[Fact]
	public void RASInfo_DialsThroughRasdialAndReadsPhoneBook()
	{
		string root = AppDomain.CurrentDomain.BaseDirectory;
		// Walks up from the test binary's folder until it finds a folder containing stubs/rasdial.
		while (!File.Exists(Path.Combine(root, "stubs", "rasdial")))
			root = Path.GetDirectoryName(root.TrimEnd('/'));
		string oldPath = Environment.GetEnvironmentVariable("PATH"), oldXdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		string oldName = CONFIG.NetConnectName;
		string home = Path.Combine(Path.GetTempPath(), "ras-" + Guid.NewGuid().ToString("N"));
		string pbk = Path.Combine(home, "Microsoft", "Network", "Connections", "Pbk");
		Directory.CreateDirectory(pbk);
		// The phone book is placed under the temporary XDG_CONFIG_HOME at
		// Microsoft/Network/Connections/Pbk. GetConnectNames must return its section names in file
		// order.
		File.WriteAllText(Path.Combine(pbk, "rasphone.pbk"), "[宽带连接]\r\nDEVICE=PPPoE\r\n\r\n[ADSL2]\r\nDEVICE=PPPoE\r\n");
		var log = new List<string>();
		try
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			// Putting the stubs folder first on the colon-separated PATH makes rasdial resolve to
			// the script there.
			Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs") + ":" + oldPath);
			RASInfo.LogAct = s => log.Add(s);
			Assert.Equal(new List<string> { "宽带连接", "ADSL2" }, RASInfo.GetConnectNames());
			RASInfo.Dialer("宽带连接");
			// The rasdial script records the last dialed name in rasdial.state beside the phone
			// book. The test reads that file to see which connection was dialed.
			Assert.Equal("宽带连接", File.ReadAllText(Path.Combine(pbk, "rasdial.state")).Trim());
			CONFIG.NetConnectName = "ADSL2";
			// Redial takes its connection name from CONFIG.NetConnectName, which is set to ADSL2
			// just above.
			RASInfo.Redial();
			Assert.Equal("ADSL2", File.ReadAllText(Path.Combine(pbk, "rasdial.state")).Trim());
			// Dialing a name missing from the phone book must throw ConnectionException, and its
			// message must carry the code 623.
			var ex = Assert.Throws<ConnectionException>(() => RASInfo.Dialer("nope"));
			Assert.Contains("623", ex.Message);
			Assert.Contains(log, l => l.Contains("ADSL2"));
			RASInfo.DisConnect();
			// DisConnect must hang up, and the script shows that by deleting its state file.
			Assert.False(File.Exists(Path.Combine(pbk, "rasdial.state")));
		}
		finally
		{
			Environment.SetEnvironmentVariable("PATH", oldPath);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldXdg);
			CONFIG.NetConnectName = oldName;
			RASInfo.LogAct = null;
			Directory.Delete(home, true);
		}
	}
}
