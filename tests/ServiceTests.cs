/*
 * Runs MainForm against a separately started ProxyService process. The constructor first saves the
 * config and proxy files. It then writes a proxy list whose loopback ports have no listener, and
 * starts the service under mono with a port, an account and that list. It collects the service's
 * stdout lines, routes the default web proxy through it and moves the engine's listen port before
 * building the form. Tests reach private form members through reflection helpers. Dispose undoes
 * each change: it detaches handlers, stops the engine, kills the service and restores files and
 * ProxyConfig fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BeldaNex;
using Fiddler;
using ProxyModule;
using Xunit;

public class ServiceTests : IDisposable
{
	/// <summary>
	/// Includes non-public and static members so reflection reaches the form's private fields and
	/// ProxyConfig's statics.
	/// </summary>
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	readonly string listFile = Path.GetTempFileName();
	/// <summary>
	/// FreePort releases each port right after picking it, so the list entries point at endpoints
	/// with no listener.
	/// </summary>
	readonly int[] dead = { Support.FreePort(), Support.FreePort(), Support.FreePort() };
	readonly int savedPort = CONFIG.ListenPort;
	readonly List<string> served = new List<string>();
	readonly Process service;
	readonly IWebProxy savedProxy = WebRequest.DefaultWebProxy;
	/// <summary>
	/// Snapshot written back in Dispose so Login, Init and Save changes do not leak into later
	/// tests.
	/// </summary>
	readonly Dictionary<FieldInfo, object> savedConfig = typeof(ProxyConfig).GetFields(Any).ToDictionary(f => f, f => f.GetValue(null));
	readonly Dictionary<string, string> savedFiles = new Dictionary<string, string>();
	readonly MainForm form;

	public ServiceTests()
	{
		// A null entry records that the file did not exist, so Dispose deletes it instead of
		// rewriting it.
		foreach (string file in new[] { (string)typeof(ProxyConfig).GetField("configFile", Any).GetValue(null), (string)typeof(CONFIG).GetField("proxyFile", Any).GetValue(null) })
			savedFiles[file] = File.Exists(file) ? File.ReadAllText(file) : null;
		// As the tests assert, batchCount=2 returns the first two entries (HTTP, SOCKS5), skipping
		// the comment and blank lines. batchCount=5&secretLevel=0 returns only the entries whose
		// fourth field is 0 (HTTP, HTTPS).
		File.WriteAllLines(listFile, new[] { "# nothing listens on these ports", $"127.0.0.1:{dead[0]}:HTTP:0",
			$"127.0.0.1:{dead[1]}:SOCKS5:1:u1:p1", "", $"127.0.0.1:{dead[2]}:HTTPS:0" });
		int port = Support.FreePort();
		// Climbs four levels from the test output folder and reuses its parent's name as the build
		// configuration folder of the service.
		string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/ProxyService/bin",
			new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48/ProxyService.exe"));
		service = new Process { StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" --port {port} --user alice --password secret --list \"{listFile}\"")
			{ UseShellExecute = false, RedirectStandardOutput = true } };
		// Runs on a pool thread while Accepts reads on the test thread, hence the lock; a null
		// Data marks end of output.
		service.OutputDataReceived += (s, e) => { lock (served) if (e.Data != null) served.Add(e.Data); };
		service.Start();
		service.BeginOutputReadLine();
		Support.WaitPort(port);
		// The form's web requests now reach the service, whose logged request lines Accepts
		// counts.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
		// Must happen before the form is constructed.
		CONFIG.ListenPort = Support.FreePort();
		form = new MainForm();
	}

	public void Dispose()
	{
		// RefreshByCount turns cross-thread checks on; they are reset before the form is torn
		// down.
		Control.CheckForIllegalCrossThreadCalls = false;
		// Detached before disposal so engine events no longer call into a disposed form.
		Support.Unhook(form);
		form.Dispose();
		FiddlerApplication.oProxy.Stop();
		CONFIG.ListenPort = savedPort;
		CONFIG.RemoveProxys(ProxyFrom.dorvavik);
		WebRequest.DefaultWebProxy = savedProxy;
		// The service is waited for before the list file it reads is deleted.
		service.Kill();
		service.WaitForExit();
		File.Delete(listFile);
		foreach (var f in savedFiles)
			if (f.Value == null) File.Delete(f.Key); else File.WriteAllText(f.Key, f.Value);
		foreach (var f in savedConfig)
			f.Key.SetValue(null, f.Value);
	}

	T Get<T>(string name) => (T)typeof(MainForm).GetField(name, Any).GetValue(form);
	object Call(string name, params object[] args) => typeof(MainForm).GetMethod(name, Any).Invoke(form, args);
	/// <summary>
	/// Each proxy-list fetch logs this exact line, so the count equals the number of fetches.
	/// </summary>
	int Accepts() { lock (served) return served.Count(l => l == "POST /ip/accept2 200"); }

	static void WaitFor(Func<bool> done, string what)
	{
		// Polls every 20 ms for up to 20 s, pumping messages so the form's queued UI updates run
		// on this thread.
		for (var end = DateTime.Now.AddSeconds(20); !done(); Thread.Sleep(20))
		{
			Assert.True(DateTime.Now < end, "timed out waiting for " + what);
			Application.DoEvents();
		}
	}

	/// <summary>
	/// Pumps messages for a fixed time when there is no condition to wait on.
	/// </summary>
	static void Pump(int ms)
	{
		for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10))
			Application.DoEvents();
	}

	void Login(string pwd, string expected)
	{
		Get<TextBox>("textBoxX6").Text = "alice";
		Get<TextBox>("textBoxX5").Text = pwd;
		// Calls the handler directly with a null sender.
		Call("Login", null, EventArgs.Empty);
		WaitFor(() => Get<Label>("labelX27").Text == expected, expected);
	}

	List<ProxyModel> Fetch(string post, out string error)
	{
		typeof(MainForm).GetField("postData", Any).SetValue(form, post);
		// GetProxyList reports its error through an out parameter, which reflection writes back
		// into args[0].
		var args = new object[1];
		var list = (List<ProxyModel>)Call("GetProxyList", args);
		error = (string)args[0];
		return list;
	}

	[Fact]
	public void Login_RefusesOtherPasswordsAndSavesTheAcceptedAccount()
	{
		Login("wrong", "用户名或密码错误");
		Assert.Equal(System.Drawing.Color.Red, Get<Label>("labelX27").ForeColor);
		Assert.False(Get<bool>("isLogin"));

		// The second Login must persist the account: blanking the fields and calling Init re-reads
		// them from the config file.
		Get<CheckBox>("checkBoxX2").Checked = true;
		Login("secret", "登录成功");
		Assert.True(Get<bool>("isLogin"));
		Assert.False(Get<TextBox>("textBoxX6").Enabled);
		ProxyConfig.UserName = "";
		ProxyConfig.RemeberPwd = false;
		ProxyConfig.Init();
		Assert.Equal("alice", ProxyConfig.UserName);
		Assert.True(ProxyConfig.RemeberPwd);
		ProxyConfig.Save();
		// Save must store the password as a 16-length MD5, never in plain text.
		Assert.Contains("<UserPwd>" + Lv.Crypt.MD5("secret", 16) + "</UserPwd>", File.ReadAllText((string)typeof(ProxyConfig).GetField("configFile", Any).GetValue(null)));
	}

	[Fact]
	public void GetProxyList_HonoursBatchCountAndLevel_AndReportsErrors()
	{
		string error;
		Assert.Null(Fetch("batchCount=5", out error));
		Assert.Equal("数据获取错误：请先登录", error);

		Login("secret", "登录成功");
		var list = Fetch("batchCount=2", out error);
		Assert.Equal("", error);
		Assert.Equal("HTTP,SOCKS5", string.Join(",", list.Select(p => p.Type)));
		Assert.Equal(new[] { dead[0], dead[1] }, list.Select(p => p.Port).ToArray());
		Assert.All(list, p => { Assert.Equal("127.0.0.1", p.IP); Assert.Equal(ProxyFrom.dorvavik, p.isLVProxy); });
		Assert.Equal("u1", list[1].UserName);
		Assert.Equal("p1", list[1].PassWord);
		list = Fetch("batchCount=5&secretLevel=0", out error);
		Assert.Equal("HTTP,HTTPS", string.Join(",", list.Select(p => p.Type)));

		// The port field "8x" cannot be parsed; the refresh finishes in the background, so the
		// test waits for the button and label.
		File.WriteAllText(listFile, "127.0.0.1:8x:HTTP:0\n");
		Call("RefreshProxyList", null, EventArgs.Empty);
		WaitFor(() => Get<Button>("buttonX9").Enabled && Get<Label>("labelX27").Text.StartsWith("数据获取错误："), "the malformed port reported");

		// No listener on this port, so the request fails and the error code is 0.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Support.FreePort());
		Assert.Null(Fetch("batchCount=5", out error));
		Assert.Equal("数据获取错误，错误码：0", error);
	}

	[Fact]
	public void RefreshByCount_FetchesTheListAgainAfterCountTimesPoolSizeRequests()
	{
		form.Show();
		// With the form shown, any control access from an engine thread now throws.
		Control.CheckForIllegalCrossThreadCalls = true;
		Login("secret", "登录成功");
		Get<RadioButton>("radioButton1").Checked = true;
		form.numChgProxyCount.Value = 2;
		Get<DevComponents.Editors.IntegerInput>("integerInput2").Value = 5;
		Get<CheckBox>("switchButton5").Checked = true;
		WaitFor(() => Accepts() == 1 && Get<Button>("buttonX9").Enabled, "the first fetch");
		Assert.True(Get<bool>("isRefreshPort"));
		// All three list entries are loaded.
		Assert.Equal(3, CONFIG.Proxys.Values.Count(p => p.isLVProxy == ProxyFrom.dorvavik));

		var session = new Session { clientIP = "127.0.0.1", fullUrl = "http://127.0.0.1/" };
		session.oRequest.headers.HTTPMethod = "GET";
		// With 3 proxies and numChgProxyCount 2, six requests bring refreshPortCount to 6 without
		// a fetch. The seventh triggers the second fetch and resets the count to 0.
		for (int i = CONFIG.Proxys.Count * 2; i > 0; i--)
			Call("FiddlerApplication_BeforeRequest", session);
		Pump(200);
		Assert.Equal(1, Accepts());
		Assert.Equal(CONFIG.Proxys.Count * 2, Get<int>("refreshPortCount"));

		Call("FiddlerApplication_BeforeRequest", session);
		WaitFor(() => Accepts() == 2 && Get<Button>("buttonX9").Enabled, "the second fetch");
		Assert.Equal(0, Get<int>("refreshPortCount"));
		Get<CheckBox>("switchButton5").Checked = false;
		Assert.False(Get<bool>("isRefreshPort"));
		// Teardown waits until validation has rejected every service proxy, then drains remaining
		// UI work.
		WaitFor(() => !Get<bool>("isRunValidate") && CONFIG.Proxys.Values.All(p => p.valiStatus == ValidataStatus.Reject || p.isLVProxy != ProxyFrom.dorvavik), "the validation");
		Pump(500);
	}
}
