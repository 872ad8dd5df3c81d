/*
 * Checks proxies by sending a real HTTP GET through them, and opens TCP connections through HTTP,
 * SOCKS4/4a and SOCKS5 proxies. Validate wraps Fetch and turns any exception into Reject. Fetch
 * calls Connect, adds TLS for https targets, writes a hand-built HTTP/1.0 request and reads until
 * the server closes, all within one deadline, then checks the status line and optionally the body.
 * Connect does the proxy handshake on the open socket and either returns the client ready for the
 * target or closes it and rethrows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
namespace ProxyModule
{
	/// <summary>
	/// 代理验证，以及经代理建立连接（转发引擎也用它）
	/// </summary>
	public static class ValidateProxyHelper
	{
		/// <summary>
		/// 经代理 GET 验证网址：2xx 且内容包含 expectedText（为空时任何 2xx）为可用，否则不可用
		/// </summary>
		public static void Validate(ProxyModel proxy, string proxyStr, string url, string expectedText, int timeoutSeconds)
		{
			try
			{
				// Seconds become milliseconds; a malformed URL throws from new Uri and is caught
				// below as Reject.
				proxy.valiStatus = Fetch(proxy, new Uri(url), expectedText, timeoutSeconds * 1000) ? ValidataStatus.Accept : ValidataStatus.Reject;
			}
			catch (Exception)
			{
				proxy.valiStatus = ValidataStatus.Reject;
			}
		}

		static bool Fetch(ProxyModel proxy, Uri uri, string expectedText, int timeoutMs)
		{
			Stopwatch sw = Stopwatch.StartNew();
			bool https = uri.Scheme == Uri.UriSchemeHttps;
			// The HTTPS proxy type is handled like HTTP: a plain TCP connection to the proxy, with
			// no TLS to the proxy itself.
			bool httpProxy = proxy.Type == ProxyType.HTTP || proxy.Type == ProxyType.HTTPS;
			// An https target asks Connect for a CONNECT tunnel; an http target through an HTTP
			// proxy gets the raw connection to the proxy itself.
			using (TcpClient client = Connect(proxy, uri.Host, uri.Port, https, timeoutMs))
			{
				Stream stream = client.GetStream();
				if (https)
				{
					SslStream ssl = new SslStream(stream);
					// Checks the certificate against the target host; a handshake failure throws
					// and the proxy is rejected.
					ssl.AuthenticateAsClient(uri.Host);
					stream = ssl;
				}
				StringBuilder req = new StringBuilder();
				// A plain-http request through an HTTP proxy needs the absolute URI in the request
				// line; tunnels and SOCKS take only the path and query, such as /a?b.
				req.Append("GET " + (httpProxy && !https ? uri.AbsoluteUri : uri.PathAndQuery) + " HTTP/1.0\r\n");
				// HTTP/1.0 and Connection: close make the server end the stream after the body;
				// that close is what stops the read loop.
				req.Append("Host: " + uri.Authority + "\r\nAccept: */*\r\nUser-Agent: Mozilla/5.0\r\nConnection: close\r\n");
				// Only plain requests to an HTTP proxy carry the header here; tunnels send it on
				// CONNECT, and SOCKS sends credentials in its handshake.
				if (httpProxy && !https && ProxyAuthorization(proxy) != null)
					req.Append("Proxy-Authorization: " + ProxyAuthorization(proxy) + "\r\n");
				byte[] data = Encoding.ASCII.GetBytes(req.Append("\r\n").ToString());
				stream.Write(data, 0, data.Length);
				MemoryStream ms = new MemoryStream();
				byte[] buf = new byte[8192];
				int n;
				do
				{
					// One budget counts from the start, connect and TLS included: with 10000 ms
					// and 7000 used, the next read may wait 3000. It is checked before every read,
					// so a response ending past the deadline fails.
					int left = timeoutMs - (int)sw.ElapsedMilliseconds;
					if (left <= 0)
						return false;
					stream.ReadTimeout = left;
					n = stream.Read(buf, 0, buf.Length);
					ms.Write(buf, 0, n);
				} while (n > 0);
				byte[] resp = ms.ToArray();
				// ASCII decoding turns each byte into exactly one character, so the index of the
				// blank line is also a byte offset into resp.
				string head = Encoding.ASCII.GetString(resp);
				int end = head.IndexOf("\r\n\r\n");
				if (end < 0)
					return false;
				head = head.Substring(0, end);
				// Only a 2xx status line passes; a 302 redirect counts as unusable.
				if (!Regex.IsMatch(head, @"^HTTP/\d\.\d 2\d\d"))
					return false;
				if (string.IsNullOrEmpty(expectedText))
					return true;
				Encoding enc = Encoding.UTF8;
				Match m = Regex.Match(head, @"charset=([\w-]+)", RegexOptions.IgnoreCase);
				if (m.Success)
					try { enc = Encoding.GetEncoding(m.Groups[1].Value); } catch (ArgumentException) { }
				// The body is decoded from the raw bytes after the blank line and searched
				// case-sensitively.
				return enc.GetString(resp, end + 4, resp.Length - end - 4).Contains(expectedText);
			}
		}

		/// <summary>
		/// 经代理连接 host:port。proxy 为 null 时直连；SOCKS4(4a)/SOCKS5 握手；
		/// HTTP/HTTPS 代理 tunnel 时发 CONNECT，否则直接返回到代理本身的连接。失败抛出异常
		/// </summary>
		public static TcpClient Connect(ProxyModel proxy, string host, int port, bool tunnel, int timeoutMs)
		{
			TcpClient client = new TcpClient();
			try
			{
				// The socket goes to the proxy when there is one, otherwise straight to the
				// target. BeginConnect with WaitOne adds the connect timeout that a plain Connect
				// lacks.
				IAsyncResult ar = client.BeginConnect(proxy == null ? host : proxy.IP, proxy == null ? port : proxy.Port, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(timeoutMs))
					throw new IOException("连接超时");
				client.EndConnect(ar);
				// The same limit then applies to each send and receive of the handshake.
				client.ReceiveTimeout = client.SendTimeout = timeoutMs;
				if (proxy == null)
					return client;
				NetworkStream s = client.GetStream();
				IPAddress ip;
				bool isIp = IPAddress.TryParse(host, out ip);
				// The port is split big-endian: 8080 becomes 0x1F, 0x90.
				byte[] p = { (byte)(port >> 8), (byte)port };
				switch (proxy.Type)
				{
					case ProxyType.SOCKS4:
						{
							MemoryStream req = new MemoryStream();
							req.Write(new byte[] { 4, 1, p[0], p[1] }, 0, 4);
							bool v4 = isIp && ip.AddressFamily == AddressFamily.InterNetwork;
							req.Write(v4 ? ip.GetAddressBytes() : new byte[] { 0, 0, 0, 1 }, 0, 4);
							Write(req, Encoding.ASCII.GetBytes(proxy.UserName ?? ""));
							req.WriteByte(0);
							if (!v4)
							{
								Write(req, Encoding.ASCII.GetBytes(host));
								req.WriteByte(0);
							}
							Write(s, req.ToArray());
							// The 8-byte reply grants the request only when its second byte is
							// 0x5A.
							if (Read(s, 8)[1] != 0x5A)
								throw new IOException("SOCKS4 代理拒绝连接");
							break;
						}
					case ProxyType.SOCKS5:
						{
							bool auth = !string.IsNullOrEmpty(proxy.UserName);
							// Offers no-auth (0), plus username/password (2) when a UserName is
							// set.
							Write(s, auth ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
							byte method = Read(s, 2)[1];
							if (method == 2)
							{
								byte[] u = Encoding.UTF8.GetBytes(proxy.UserName ?? ""), w = Encoding.UTF8.GetBytes(proxy.PassWord ?? "");
								MemoryStream a = new MemoryStream();
								// Username/password subnegotiation: version 1, then the name and
								// password, each preceded by a one-byte length.
								a.WriteByte(1); a.WriteByte((byte)u.Length); Write(a, u); a.WriteByte((byte)w.Length); Write(a, w);
								Write(s, a.ToArray());
								if (Read(s, 2)[1] != 0)
									throw new IOException("SOCKS5 代理认证失败");
							}
							else if (method != 0)
								throw new IOException("SOCKS5 代理不支持的认证方式");
							MemoryStream req = new MemoryStream();
							req.Write(new byte[] { 5, 1, 0 }, 0, 3);
							if (isIp)
							{
								// Address type 1 is IPv4 and 4 is IPv6; a hostname uses type 3
								// with a length byte.
								req.WriteByte((byte)(ip.AddressFamily == AddressFamily.InterNetwork ? 1 : 4));
								Write(req, ip.GetAddressBytes());
							}
							else
							{
								byte[] h = Encoding.ASCII.GetBytes(host);
								req.WriteByte(3); req.WriteByte((byte)h.Length); Write(req, h);
							}
							Write(req, p);
							Write(s, req.ToArray());
							byte[] r = Read(s, 4);
							if (r[1] != 0)
								throw new IOException("SOCKS5 代理连接失败: " + r[1]);
							// Skips the bound address and port in the reply (IPv4: 4+2 bytes;
							// IPv6: 16+2; a name: its length byte plus name and port), leaving the
							// stream at the target's data.
							Read(s, (r[3] == 1 ? 4 : r[3] == 4 ? 16 : Read(s, 1)[0]) + 2);
							break;
						}
					default:
						// Reached for HTTP and HTTPS proxies; without a tunnel the caller talks
						// HTTP to the proxy directly.
						if (!tunnel)
							return client;
						string target = host + ":" + port;
						string auth2 = ProxyAuthorization(proxy);
						Write(s, Encoding.ASCII.GetBytes("CONNECT " + target + " HTTP/1.1\r\nHost: " + target + "\r\n"
							+ (auth2 == null ? "" : "Proxy-Authorization: " + auth2 + "\r\n") + "\r\n"));
						StringBuilder head = new StringBuilder();
						// Reads one byte at a time so nothing past the blank line is consumed;
						// those bytes already belong to the tunnel, such as TLS.
						while (!head.ToString().EndsWith("\r\n\r\n"))
							head.Append((char)Read(s, 1)[0]);
						// The exception carries the proxy's first status line.
						if (!Regex.IsMatch(head.ToString(), @"^HTTP/\d\.\d 2\d\d"))
							throw new IOException("代理 CONNECT 失败: " + head.ToString().Split('\r')[0]);
						break;
				}
				return client;
			}
			catch
			{
				// Closing on any failure keeps the socket from outliving the exception; throw
				// keeps the stack.
				client.Close();
				throw;
			}
		}

		/// <summary>
		/// 代理认证头的值，未设用户名时为 null
		/// </summary>
		public static string ProxyAuthorization(ProxyModel proxy)
		{
			if (proxy == null || string.IsNullOrEmpty(proxy.UserName))
				return null;
			// UserName u with PassWord p gives Basic dTpw; a null password encodes as u:.
			return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(proxy.UserName + ":" + proxy.PassWord));
		}

		static void Write(Stream s, byte[] data)
		{
			s.Write(data, 0, data.Length);
		}

		static byte[] Read(Stream s, int count)
		{
			byte[] buf = new byte[count];
			// Stream.Read may return fewer bytes than asked, so it loops; 0 means the peer closed.
			for (int got = 0, n; got < count; got += n)
				if ((n = s.Read(buf, got, count - got)) <= 0)
					throw new IOException("代理连接被关闭");
			return buf;
		}
	}
}
