/*
 * UI tests that drive the real main window. The constructor clears shared CONFIG and PageCache
 * state, picks a free listen port and shows the form. Each test then invokes private event
 * handlers and fills private controls through reflection, and checks CONFIG, the grids, the log
 * box and the saved proxy file. Modal dialogs block the click that opens them, so When arms a
 * WinForms timer beforehand whose ticks drive the dialog from inside its modal loop. Pump keeps
 * messages flowing while background validation, fetching or importing finishes. Dispose tears down
 * in reverse, restores the snapshotted settings, sample sites and port, and saves the config and
 * cache files again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BeldaNex;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using Fiddler;
using ProxyModule;
using SpiderLibrary;
using Xunit;

public class MainFormTests : IDisposable
{
	/// <summary>
	/// Binding flags wide enough to reach private fields and handlers of the form and its dialogs.
	/// </summary>
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// Names of static CONFIG fields that are snapshotted per test and written back in Dispose. The
	/// settings test resets the first ten and reloads them from XML.
	/// </summary>
	static readonly string[] Settings = { "UnCheck", "ValidateProxyUrl", "ValidateProxy2RetrunString", "ValidateTimeOut", "IsOrderOrRandomGetProxys",
		"AutoRejectCount", "IsADSLReconnect", "IsADSLReconnect_IntervalOrContainString", "ReconnectIntervalMinute", "ReconnectIfContainString", "NetConnectName",
		"AutoRefresh", "RefreshInterval" };
	/// <summary>
	/// Field initializers run before the constructor body, so these copies hold the values from
	/// before the test changed anything.
	/// </summary>
	readonly Dictionary<string, object> saved = Settings.ToDictionary(n => n, n => typeof(CONFIG).GetField(n).GetValue(null));
	readonly List<string> sites = new List<string>(CONFIG.SampleProxySite);
	readonly int port = CONFIG.ListenPort;
	readonly List<Action> cleanup = new List<Action>();
	readonly MainForm form;

	public MainFormTests()
	{
		CONFIG.Proxys.Clear();
		CONFIG.SampleProxySite.Clear();
		CONFIG.UnCheck = true;
		CONFIG.IsADSLReconnect = CONFIG.AutoRefresh = false;
		PageCache.CacheList.Clear();
		PageCache.UseCache = false;
		// Writes the emptied cache rules to disk before the form is created.
		CONFIG.SaveCacheConfig();
		// Each test gets its own listen port, so the form's listener does not collide with another
		// listener on the machine.
		CONFIG.ListenPort = Support.FreePort();
		form = new MainForm();
		form.Show();
		// One pump lets the freshly shown form process its startup messages.
		Pump(() => true);
	}

	public void Dispose()
	{
		for (int i = cleanup.Count - 1; i >= 0; i--)
			cleanup[i]();
		Support.Unhook(form);
		// The engine is reached through static FiddlerApplication rather than the form, so it is
		// stopped explicitly.
		FiddlerApplication.oProxy.Stop();
		form.Dispose();
		// RASInfo.LogAct is static and is reset for the next test.
		RASInfo.LogAct = null;
		foreach (var s in saved)
			typeof(CONFIG).GetField(s.Key).SetValue(null, s.Value);
		CONFIG.SampleProxySite.Clear();
		CONFIG.SampleProxySite.AddRange(sites);
		CONFIG.ListenPort = port;
		CONFIG.Proxys.Clear();
		// Persists the restored settings and the empty proxy list so the files on disk match
		// again.
		CONFIG.Save();
		PageCache.CacheList.Clear();
		PageCache.UseCache = false;
		CONFIG.SaveCacheConfig();
	}

	/// <summary>
	/// Runs the message loop in 10 ms steps, checking the condition after each step (so at least
	/// one step always runs). The test fails once ms milliseconds pass (15 s by default). The final
	/// DoEvents flushes messages posted just as the condition became true.
	/// </summary>
	static void Pump(Func<bool> until, int ms = 15000)
	{
		var sw = Stopwatch.StartNew();
		do
		{
			Application.DoEvents();
			Thread.Sleep(10);
			Assert.True(sw.ElapsedMilliseconds < ms, "timed out");
		} while (!until());
		Application.DoEvents();
	}

	/// <summary>
	/// Reads a field, private ones included, declared on the object's runtime type, and casts it to
	/// T.
	/// </summary>
	static T F<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);
	static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, Any).Invoke(o, args);
	/// <summary>
	/// Calls a form event handler directly with a null sender and empty EventArgs.
	/// </summary>
	void Click(string handler) => Call(form, handler, null, EventArgs.Empty);
	string Log => F<RichTextBox>(form, "richTextBoxLog").Text;
	DataGridView Grid(string name) => F<DataGridView>(form, name);

	/// <summary>Acts on the first visible form that matches, from inside whatever modal loop is running.</summary>
	void When(Func<Form, bool> match, Action<Form> act)
	{
		// The timer polls every 50 ms and keeps ticking inside a dialog's modal loop. It stops
		// itself on the first match, so each call acts once, and it is disposed on teardown in
		// case nothing matched.
		var t = new System.Windows.Forms.Timer { Interval = 50 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
			if (f == null) return;
			t.Stop();
			act(f);
		};
		t.Start();
		cleanup.Add(t.Dispose);
	}

	/// <summary>
	/// Arms a one-shot action for the next form of type T, then clicks the handler that opens it.
	/// Fill and submit run inside the modal loop. If the form is still open afterwards, for example
	/// after an input error, it is closed so Click can return.
	/// </summary>
	void Edit<T>(string handler, Action<T> fill, string submit) where T : Form
	{
		When(f => f is T, f =>
		{
			fill((T)f);
			Call(f, submit, null, EventArgs.Empty);
			if (f.Visible) f.Close();
		});
		Click(handler);
	}

	/// <summary>
	/// Adds or edits an HTTP proxy (type index 0, as the "HTTP,..." keys confirm) and returns the
	/// editor's ErrorMessage, read after the dialog has closed.
	/// </summary>
	string ProxyDialog(string handler, string ip, int p)
	{
		ProxyEditor editor = null;
		Edit<ProxyEditor>(handler, e =>
		{
			editor = e;
			F<ComboBoxEx>(e, "cbProxyType").SelectedIndex = 0;
			F<TextBoxX>(e, "ipAddress").Text = ip;
			F<IntegerInput>(e, "iiPort").Value = p;
		}, "BtnAddOrSave_Click");
		return editor.ErrorMessage;
	}

	void CacheDialog(string handler, string url, string content, int minutes)
	{
		Edit<PageCacheEditor>(handler, e =>
		{
			F<TextBoxX>(e, "tbSiteInclude").Text = url;
			F<TextBoxX>(e, "tbContentInclude").Text = content;
			F<IntegerInput>(e, "numCacheTime").Value = minutes;
		}, "btnCacheAddSave_Click");
	}

	int Site(Func<HttpListenerRequest, string> body)
	{
		int p = Support.FreePort();
		HttpListener l = Support.StartWebServer(p, body);
		cleanup.Add(l.Close);
		return p;
	}

	/// <summary>
	/// Sends one raw GET with an absolute URL, as a proxy client would, to the form's listener on a
	/// worker task. The test thread meanwhile pumps messages for up to 30 s so UI-thread work is
	/// not blocked. Returns the full raw response, headers included.
	/// </summary>
	static string Fetch(string url)
	{
		var task = Task.Run(() =>
		{
			using (var c = new TcpClient("127.0.0.1", CONFIG.ListenPort))
			{
				byte[] req = Encoding.ASCII.GetBytes("GET " + url + " HTTP/1.1\r\nHost: " + new Uri(url).Authority + "\r\nConnection: close\r\n\r\n");
				c.GetStream().Write(req, 0, req.Length);
				return new StreamReader(c.GetStream()).ReadToEnd();
			}
		});
		Pump(() => task.IsCompleted, 30000);
		return task.Result;
	}

	/// <summary>
	/// True when a TCP connection to the port succeeds.
	/// </summary>
	static bool Listening(int p)
	{
		try { using (new TcpClient("127.0.0.1", p)) return true; }
		catch (SocketException) { return false; }
	}

	/// <summary>
	/// Reads the proxy file whose path CONFIG keeps in a private static field, to check what was
	/// persisted.
	/// </summary>
	static string ProxyXml => File.ReadAllText((string)typeof(CONFIG).GetField("proxyFile", Any).GetValue(null));

	[Fact]
	public void StartShowsFiveTabsInOrderAndListens()
	{
		var tabs = F<SuperTabControl>(form, "superTabControl1");
		Assert.Equal(new[] { "代理列表", "页面缓存", "设置", "日志", "代理服务器" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
		tabs.SelectedTabIndex = 2;
		Assert.Equal("设置", tabs.SelectedTab.Text);
		// The listener runs on the port chosen in the constructor, and the same port is shown in
		// the settings box.
		Assert.True(Listening(CONFIG.ListenPort));
		Assert.Equal(CONFIG.ListenPort, F<IntegerInput>(form, "numLocalPort").Value);
	}

	[Fact]
	public void EditorAddsAcceptedUnderUnCheckValidatesOtherwiseAndRefusesBadIp()
	{
		// With UnCheck on, a new proxy is stored as Accept without being tested.
		ProxyDialog("buttonItem34_Click", "10.1.1.1", 8080);
		Assert.Equal(ValidataStatus.Accept, CONFIG.Proxys["HTTP,10.1.1.1,8080"].valiStatus);

		CONFIG.UnCheck = false;
		// Validation is now on, against a local site. The proxy port has nothing listening, so the
		// background check must mark it Reject and the grid's status column, index 7, must update.
		CONFIG.ValidateProxyUrl = "http://127.0.0.1:" + Site(r => "ok") + "/";
		int dead = Support.FreePort();
		ProxyDialog("buttonItem34_Click", "127.0.0.1", dead);
		ProxyModel p = CONFIG.Proxys["HTTP,127.0.0.1," + dead];
		Pump(() => p.valiStatus == ValidataStatus.Reject);
		Pump(() => Grid("dgvProxyInfo").Rows.Cast<DataGridViewRow>().Any(r => r.Tag == p && (string)r.Cells[7].Value == "不可用"));

		int shown = 0;
		// The message box for the malformed address is counted and closed, and the editor's
		// ErrorMessage is returned.
		When(f => f.Text == "提示", f => { shown++; f.Close(); });
		Assert.Equal("IP格式错误！", ProxyDialog("buttonItem34_Click", "1.2.3", 80));
		Assert.Equal(1, shown);
		// In a standalone editor, a valid address followed by a malformed one leaves IsValid
		// false.
		using (var editor = new ProxyEditor(new ProxyModel(), ProxyAddEditType.ADD))
		{
			editor.EventEnterClick += () => { };
			F<ComboBoxEx>(editor, "cbProxyType").SelectedIndex = 0;
			F<IntegerInput>(editor, "iiPort").Value = 80;
			foreach (string ip in new[] { "10.1.1.3", "1.2.3" })
			{
				F<TextBoxX>(editor, "ipAddress").Text = ip;
				Call(editor, "BtnAddOrSave_Click", null, EventArgs.Empty);
			}
			Assert.False(editor.IsValid);
		}
		// Only the two dialog-added proxies exist; the standalone editor added none.
		Assert.Equal(2, CONFIG.Proxys.Count);
		Assert.Equal(2, Grid("dgvProxyInfo").Rows.Count);
	}

	[Fact]
	public void EditMovesEntryToItsNewKeyAndDeleteRemovesCheckedRows()
	{
		ProxyDialog("buttonItem34_Click", "10.1.1.1", 8080);
		ProxyDialog("buttonItem34_Click", "10.1.1.2", 8080);
		DataGridView grid = Grid("dgvProxyInfo");
		// Makes row 0 current so the edit handler opens on it; the result shows that row is
		// 10.1.1.1.
		grid.CurrentCell = grid.Rows[0].Cells[1];
		ProxyDialog("buttonItem18_Click", "10.1.1.1", 8081);
		// The old key is gone and the entry lives under its new key, which is also written to the
		// file.
		Assert.Equal(new[] { "HTTP,10.1.1.1,8081", "HTTP,10.1.1.2,8080" }, CONFIG.Proxys.Keys.OrderBy(k => k));
		Assert.Contains("8081", ProxyXml);

		grid.Rows.Cast<DataGridViewRow>().First(r => ((ProxyModel)r.Tag).IP == "10.1.1.2").Cells[0].Value = true;
		Click("buttonItem4_Click");
		Assert.Equal(new[] { "HTTP,10.1.1.1,8081" }, CONFIG.Proxys.Keys);
		Assert.Single(grid.Rows.Cast<DataGridViewRow>());
		Assert.DoesNotContain("10.1.1.2", ProxyXml);
	}

	[Fact]
	public void ValidationOfNewProxiesAndEmptyUrlMessage()
	{
		int live = Support.FreePort(), dead = Support.FreePort();
		Process tiny = Support.StartTinyproxy(live);
		cleanup.Add(() => { tiny.Kill(); tiny.WaitForExit(); });
		CONFIG.ValidateProxyUrl = "http://127.0.0.1:" + Site(r => "ok-text") + "/";
		CONFIG.ValidateProxy2RetrunString = "ok-text";
		// Both proxies are added with no status set.
		CONFIG.Proxys.Add("HTTP,127.0.0.1," + live, new ProxyModel { IP = "127.0.0.1", Port = live });
		CONFIG.Proxys.Add("HTTP,127.0.0.1," + dead, new ProxyModel { IP = "127.0.0.1", Port = dead });
		Click("buttonItem95_Click");
		Click("buttonItem94_Click");
		// The add button is disabled while validation runs and enabled again when it ends, which
		// is what the pump waits for.
		Assert.False(F<ButtonItem>(form, "buttonItem34").Enabled);
		Pump(() => F<ButtonItem>(form, "buttonItem34").Enabled);
		Assert.Equal(ValidataStatus.Accept, CONFIG.Proxys["HTTP,127.0.0.1," + live].valiStatus);
		// The live proxy reaches the site and gets the expected text; the dead port fails.
		Assert.Equal(ValidataStatus.Reject, CONFIG.Proxys["HTTP,127.0.0.1," + dead].valiStatus);

		// With an empty check URL, validation shows one message box and switches to the settings
		// tab (index 2) instead of running.
		CONFIG.ValidateProxyUrl = "";
		int shown = 0;
		When(f => f.Text == "提示", f => { shown++; f.Close(); });
		Click("btnValidate_Click");
		Assert.Equal(1, shown);
		Assert.Equal(2, F<SuperTabControl>(form, "superTabControl1").SelectedTabIndex);
	}

	[Fact]
	public void SettingsSaveRoundTripsAndMovesTheListener()
	{
		int old = CONFIG.ListenPort, moved = Support.FreePort();
		F<IntegerInput>(form, "numLocalPort").Value = moved;
		F<TextBoxX>(form, "textBoxX2").Text = "http://127.0.0.1/check";
		F<TextBoxX>(form, "textBoxX3").Text = "期望";
		F<IntegerInput>(form, "numValidateTimeOut").Value = 7;
		F<IntegerInput>(form, "numAutoReject").Value = 3;
		F<SwitchButton>(form, "switchButton3").Value = true;
		F<SwitchButton>(form, "switchButton1").Value = true;
		F<RadioButton>(form, "checkBox10").Checked = true;
		F<IntegerInput>(form, "numByTimerReconnect").Value = 2;
		F<TextBoxX>(form, "textBoxX4").Text = "重拨";
		// Saving applies at once: the listener moves to the new port and the reconnect timer
		// starts.
		Click("buttonX7_Click");

		Assert.True(Listening(moved));
		Assert.False(Listening(old));
		var timer = F<System.Windows.Forms.Timer>(form, "timerReconnect");
		Assert.True(timer.Enabled);
		// 2 minutes × 60000 ms = 120000 ms.
		Assert.Equal(120000, timer.Interval);
		// Stopped so a redial does not fire for the rest of the test.
		timer.Enabled = false;

		// The first ten settings are set to their type defaults (null for strings), so the values
		// asserted below must come from the reload and not from memory.
		foreach (string n in Settings.Take(10))
			typeof(CONFIG).GetField(n).SetValue(null, typeof(CONFIG).GetField(n).FieldType.IsValueType ? Activator.CreateInstance(typeof(CONFIG).GetField(n).FieldType) : null);
		CONFIG.ListenPort = old;
		typeof(CONFIG).GetMethod("LoadXml", Any).Invoke(null, null);
		Assert.Equal(moved, CONFIG.ListenPort);
		// Expected values in order: check URL, expected text, timeout 7, order/random flag,
		// auto-reject 3, redial flag, redial mode flag, interval 2 minutes, redial text.
		Assert.Equal(new object[] { "http://127.0.0.1/check", "期望", 7, true, 3, true, true, 2, "重拨" },
			new object[] { CONFIG.ValidateProxyUrl, CONFIG.ValidateProxy2RetrunString, CONFIG.ValidateTimeOut, CONFIG.IsOrderOrRandomGetProxys, CONFIG.AutoRejectCount,
				CONFIG.IsADSLReconnect, CONFIG.IsADSLReconnect_IntervalOrContainString, CONFIG.ReconnectIntervalMinute, CONFIG.ReconnectIfContainString });

		// a validation worker saving while the window saves
		Task worker = Task.Run(() => { for (int n = 0; n < 20; n++) CONFIG.Save(); });
		for (int n = 0; n < 20; n++) CONFIG.Save();
		// Wait rethrows any exception from the worker, so both save loops must complete without
		// error.
		worker.Wait();
	}

	[Fact]
	public void PageCacheRulesAreEditedAndTheSecondFetchIsServedFromCache()
	{
		int hits = 0;
		// Each hit returns a new number, so a cached answer still ends in 1.
		int site = Site(r => "缓存内容 " + Interlocked.Increment(ref hits));
		string url = "http://127.0.0.1:" + site + "/page";
		// Teardown deletes the folder for this URL under LsCommonPath.TempDir.
		cleanup.Add(() => Directory.Delete(LsCommonPath.TempDir + Lv.Crypt.MD5(url, 16), true));
		int shown = 0;
		When(f => f.Text == "提示", f => { shown++; f.Close(); });
		// An empty rule is refused with one message box, and nothing is added.
		CacheDialog("buttonX1_Click", "", "", 0);
		Assert.Equal(1, shown);
		Assert.Empty(PageCache.CacheList);

		CacheDialog("buttonX1_Click", url, "缓存内容", 5);
		CacheDialog("buttonX1_Click", "other", "x", 1);
		DataGridView grid = Grid("dataGridViewX1");
		// Row 1 becomes current so the edit handler turns "other" into "other2".
		grid.CurrentCell = grid.Rows[1].Cells[1];
		CacheDialog("buttonX2_Click", "other2", "y", 2);
		Assert.Equal(new[] { url, "other2" }, PageCache.CacheList.Select(c => c.UrlMust));
		// Checking row 1 and deleting removes only that rule.
		grid.Rows[1].Cells[0].Value = true;
		Click("buttonX3_Click");
		Assert.Equal(new[] { url }, PageCache.CacheList.Select(c => c.UrlMust));
		Assert.Single(grid.Rows.Cast<DataGridViewRow>());
		// Flipping the switch updates PageCache.UseCache immediately.
		F<SwitchButton>(form, "switchButtonUseCache").Value = true;
		Assert.True(PageCache.UseCache);
		// Reloading from disk shows the rule was saved with its 5-minute time.
		CONFIG.LoadCacheConfig();
		Assert.Equal(5, PageCache.CacheList.Single().CacheTime);

		// The first fetch reaches the site and its body is saved to the cache. The second is
		// served from the cache, so it still ends in 1 and the site saw one hit.
		Assert.EndsWith("缓存内容 1", Fetch(url));
		Pump(() => Log.Contains("保存页面缓存成功"));
		Assert.EndsWith("缓存内容 1", Fetch(url));
		Assert.Equal(1, hits);
		Pump(() => Log.Contains("加载页面缓存成功"));
	}

	[Fact]
	public void ImportMergesAfterTheDialogAndTheTimedTickFetchesSourcesAgain()
	{
		string page = "10.0.0.1:80\n10.0.0.2:81\n";
		int asked = 0;
		// The 300 ms delay leaves time to close the import dialog while the page is still being
		// fetched.
		int site = Site(r => { Thread.Sleep(300); Interlocked.Increment(ref asked); return page; });
		// A sample site entry: a name, the URL and a regex with ip and port groups, separated by
		// "#||#".
		CONFIG.SampleProxySite.Add("本地#||#http://127.0.0.1:" + site + "/#||#(?<ip>[\\d.]+):(?<port>\\d+)");
		// closed while the page is fetched: the fetch ends quietly and nothing is merged
		When(f => f is ImportProxy, f =>
		{
			F<DataGridView>(f, "dgvProxyUrls").Rows[0].Selected = true;
			Call(f, "btnImport_Click", null, EventArgs.Empty);
			f.Close();
		});
		Click("buttonItem93_Click");
		Pump(() => asked == 1);
		var after = Stopwatch.StartNew();
		Pump(() => after.ElapsedMilliseconds > 1000);
		Assert.Empty(CONFIG.Proxys);
		// A known entry with Reject status must survive the import as the same object.
		var kept = new ProxyModel { IP = "10.0.0.1", Port = 80, valiStatus = ValidataStatus.Reject };
		CONFIG.Proxys.Add("HTTP,10.0.0.1,80", kept);
		When(f => f is ImportProxy, f =>
		{
			F<DataGridView>(f, "dgvProxyUrls").Rows[0].Selected = true;
			F<CheckBox>(f, "cbAutoRefresh").Checked = true;
			F<IntegerInput>(f, "numInterval").Value = 3;
			Call(f, "btnImport_Click", null, EventArgs.Empty);
		});
		Click("buttonItem93_Click");
		// Click returns only after the dialog has finished, and the merge is already visible, so
		// no pumping is needed.
		Assert.Same(kept, CONFIG.Proxys["HTTP,10.0.0.1,80"]);
		// With UnCheck on from the constructor, the new entry is Accept.
		Assert.Equal(ValidataStatus.Accept, CONFIG.Proxys["HTTP,10.0.0.2,81"].valiStatus);
		Assert.Equal(2, Grid("dgvProxyInfo").Rows.Count);
		Assert.True(CONFIG.AutoRefresh);
		var timer = F<System.Windows.Forms.Timer>(form, "importTimer");
		Assert.True(timer.Enabled);
		// 3 minutes × 60000 ms = 180000 ms.
		Assert.Equal(180000, timer.Interval);

		// The page gains one address. Calling the tick handler directly triggers a refetch without
		// waiting three minutes.
		page += "10.0.0.3:82\n";
		Call(form, "importTimer_Tick", timer, EventArgs.Empty);
		Pump(() => CONFIG.Proxys.ContainsKey("HTTP,10.0.0.3,82"));
		// Only the new address is added; the known ones are not duplicated, and the file is saved.
		Assert.Equal(3, CONFIG.Proxys.Count);
		Assert.Contains("10.0.0.3", ProxyXml);
	}

	[Fact]
	public void GetProxysReadsGroupsSkipsDuplicatesAndBadPorts()
	{
		string text = "socks5 1.1.1.1 1080 u p d\nsocks5 1.1.1.1 1080 u p d\nhttp 2.2.2.2 99999999999 u p d\nother 3.3.3.3 80 a b c";
		// Each match supplies the type, ip, port, user, pwd and domain groups.
		var list = ImportProxy.GetProxys(text, @"(?<type>\w+) (?<ip>[\d.]+) (?<port>\d+) (?<user>\w+) (?<pwd>\w+) (?<domain>\w+)");
		// The duplicate line is dropped, the port too large for an int is skipped, the type is
		// upper-cased, "other" becomes HTTP, and isLVProxy prints as "api".
		Assert.Equal(new[] { "SOCKS5 1.1.1.1 1080 u p d api", "HTTP 3.3.3.3 80 a b c api" },
			list.Select(p => string.Join(" ", p.Type, p.IP, p.Port, p.UserName, p.PassWord, p.Domain, p.isLVProxy)));
	}

	[Fact]
	public void ResponseContainingTheTextRedialsOnlyInContainsStringMode()
	{
		// A temp home holds a phonebook with the connection name, and the stubs folder goes first
		// on PATH. The last assertion reads rasdial.state in that phonebook folder and expects the
		// connection name.
		string home = Path.Combine(Path.GetTempPath(), "pbk-" + Guid.NewGuid().ToString("N"));
		string pbk = Path.Combine(home, "Microsoft", "Network", "Connections", "Pbk");
		Directory.CreateDirectory(pbk);
		File.WriteAllText(Path.Combine(pbk, "rasphone.pbk"), "[宽带]\nDevice=PPPoE\n");
		string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs"));
		string xdg = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), path = Environment.GetEnvironmentVariable("PATH");
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
		Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
		// Environment variables are process-wide, so both are restored and the temp home deleted
		// on teardown.
		cleanup.Add(() =>
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", xdg);
			Environment.SetEnvironmentVariable("PATH", path);
			Directory.Delete(home, true);
		});
		int site = Site(r => "页面 请重新拨号");
		CONFIG.IsADSLReconnect = true;
		CONFIG.NetConnectName = "宽带";
		CONFIG.ReconnectIfContainString = "请重新拨号";

		// With the flag true, the page containing the text is returned as is and nothing is
		// dialed.
		CONFIG.IsADSLReconnect_IntervalOrContainString = true;
		Assert.EndsWith("请重新拨号", Fetch("http://127.0.0.1:" + site + "/a"));
		Assert.DoesNotContain("正在拨号", Log);

		// With the flag false, the same text in a response triggers a redial, which is logged and
		// then reported as successful for the named connection.
		CONFIG.IsADSLReconnect_IntervalOrContainString = false;
		Fetch("http://127.0.0.1:" + site + "/b");
		Pump(() => Log.Contains("返回的html包含：请重新拨号重新拨号中"));
		Assert.Contains("拨号成功: 宽带", Log);
		Assert.Equal("宽带", File.ReadAllText(Path.Combine(pbk, "rasdial.state")).Trim());
	}
}
