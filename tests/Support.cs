/*
 * Shared helpers: pick free loopback ports, wait until a port accepts connections, start external
 * proxy programs with drained output, detach MainForm's engine handlers, and run a small HTTP
 * server. Test parallelization is disabled for the assembly because tests share static config, the
 * engine and ports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Support
{
	public static int FreePort()
	{
		// Port 0 lets the OS choose; once stopped, the port is free but not reserved.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	public static void WaitPort(int port)
	{
		// Up to 100 attempts 100 ms apart, about 10 s, before giving up.
		for (int i = 0; i < 100; i++)
		{
			try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return; } }
			catch (SocketException) { Thread.Sleep(100); }
		}
		throw new TimeoutException("port " + port + " not listening");
	}

	static Process Run(string file, string args, int port)
	{
		var p = new Process { StartInfo = new ProcessStartInfo(file, args) {
			UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
		// Empty handlers plus async reads keep the redirected pipes drained so the child never
		// blocks on a full buffer.
		p.OutputDataReceived += (s, e) => { };
		p.ErrorDataReceived += (s, e) => { };
		p.Start();
		p.BeginOutputReadLine();
		p.BeginErrorReadLine();
		WaitPort(port);
		return p;
	}

	public static Process StartTinyproxy(int port, string user = null, string pwd = null)
	{
		// One config file per port; the BasicAuth line is added only when a user is given.
		string conf = Path.Combine(Path.GetTempPath(), "tinyproxy-" + port + ".conf");
		var sb = new StringBuilder();
		sb.Append("Port " + port + "\nListen 127.0.0.1\nTimeout 30\nAllow 127.0.0.1\nMaxClients 50\nLogLevel Error\n");
		if (!string.IsNullOrEmpty(user))
			sb.Append("BasicAuth " + user + " " + pwd + "\n");
		File.WriteAllText(conf, sb.ToString());
		return Run("tinyproxy", "-d -c " + conf, port);
	}

	public static Process StartMicrosocks(int port, string user = null, string pwd = null)
	{
		string args = "-i 127.0.0.1 -p " + port;
		if (!string.IsNullOrEmpty(user))
			args += " -u " + user + " -P " + pwd;
		return Run("microsocks", args, port);
	}

	/// <summary>Takes the engine handlers that a shown MainForm added off again.</summary>
	public static void Unhook(BeldaNex.MainForm form)
	{
		// A delegate with the same target and method equals the one the form added, so removal
		// works; the target is null because the events are static.
		foreach (string name in new[] { "BeforeRequest", "BeforeResponse" })
			typeof(Fiddler.FiddlerApplication).GetEvent(name).RemoveEventHandler(null, Delegate.CreateDelegate(typeof(Fiddler.SessionStateHandler), form, "FiddlerApplication_" + name));
	}

	public static HttpListener StartWebServer(int port, Func<HttpListenerRequest, string> body)
	{
		var l = new HttpListener();
		l.Prefixes.Add("http://127.0.0.1:" + port + "/");
		l.Start();
		new Thread(() =>
		{
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				// GetContext throws once the listener stops, which ends the loop thread.
				try { ctx = l.GetContext(); } catch { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try
					{
						// Each request is answered on a pool thread; a null body becomes an empty
						// response and write failures are ignored.
						byte[] data = Encoding.UTF8.GetBytes(body(ctx.Request) ?? "");
						ctx.Response.ContentType = "text/html; charset=utf-8";
						ctx.Response.ContentLength64 = data.Length;
						ctx.Response.OutputStream.Write(data, 0, data.Length);
						ctx.Response.Close();
					}
					catch { }
				});
			}
		}) { IsBackground = true }.Start();
		return l;
	}
}
