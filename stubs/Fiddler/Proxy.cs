// Stand-in for the Fiddler proxy engine (written from its callers in this project): the listener that forwards through the pool.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ProxyModule;

namespace Fiddler
{
    public class Proxy
    {
        const int ConnectTimeout = 15000;
        const int ReadTimeout = 60000;
        static readonly string[] HopHeaders = { "Connection", "Keep-Alive", "Proxy-Connection", "Proxy-Authorization", "Expect" };
        TcpListener listener;

        public Proxy(bool bIsPrimary)
        {
        }

        public bool Start(int iPort)
        {
            if (listener != null && ((IPEndPoint)listener.LocalEndpoint).Port == iPort) return true;
            TcpListener l = new TcpListener(IPAddress.Loopback, iPort);
            try
            {
                l.Start();
            }
            catch (SocketException eX)
            {
                FiddlerApplication.DoNotifyUser("无法监听端口 " + iPort + "：" + eX.Message, "代理启动失败");
                return false;
            }
            Stop();
            listener = l;
            new Thread(() => AcceptLoop(l)) { IsBackground = true }.Start();
            return true;
        }

        public void Stop()
        {
            TcpListener l = listener;
            listener = null;
            if (l != null) l.Stop();
        }

        static void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try { c = l.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Handle(c)) { IsBackground = true }.Start();
            }
        }

        static void Handle(TcpClient client)
        {
            TcpClient up = null;
            NetworkStream cs = null;
            try
            {
                client.ReceiveTimeout = ReadTimeout;
                cs = client.GetStream();
                Stream cin = new BufferedStream(cs);
                string head = Wire.ReadHead(cin);
                if (head == null) return;
                Session s = new Session { state = SessionStates.ReadingRequest };
                List<string> req = s.oRequest.headers.Lines = Wire.Lines(head);
                string[] rl = req[0].Split(' ');
                if (rl.Length != 3)
                {
                    Error(cs, "400 Bad Request", "请求行无效");
                    return;
                }
                s.oRequest.headers.HTTPMethod = rl[0];
                s.clientIP = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                s.isTunnel = rl[0].Equals("CONNECT", StringComparison.OrdinalIgnoreCase);
                string authority = rl[1], path = null;
                if (!s.isTunnel)
                {
                    if (!rl[1].StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    {
                        Error(cs, "400 Bad Request", "只支持 http:// 地址和 CONNECT");
                        return;
                    }
                    int slash = rl[1].IndexOf('/', 7);
                    authority = slash < 0 ? rl[1].Substring(7) : rl[1].Substring(7, slash - 7);
                    path = slash < 0 ? "/" : rl[1].Substring(slash);
                }
                s.fullUrl = rl[1];
                string host = authority;
                int port = s.isTunnel ? 443 : 80, colon = authority.LastIndexOf(':');
                if (colon > authority.LastIndexOf(']'))
                {
                    host = authority.Substring(0, colon);
                    port = int.Parse(authority.Substring(colon + 1));
                }
                host = host.Trim('[', ']');

                if ((Wire.Get(req, "Expect") ?? "").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    Write(cs, Wire.Join(new List<string> { "HTTP/1.1 100 Continue" }, null));
                string len = Wire.Get(req, "Content-Length");
                byte[] body = len == null ? null : Wire.ReadExact(cin, long.Parse(len));

                // Fiddler connects through whatever gateway a BeforeRequest handler leaves in the
                // x-overrideGateway flag. This stub instead picks the upstream from CONFIG before
                // raising the event and always connects through that pick; the flag is only set so
                // handlers can read it.
                ProxyModel gw = CONFIG.GetLevel2ProxyNew();
                if (gw != null) s.oFlags["x-overrideGateway"] = ProxyModel.GetProxyStr(gw);
                FiddlerApplication.RaiseBeforeRequest(s);
                if (s.state == SessionStates.ReadingResponse && s.bResponseLoaded)
                {
                    Write(cs, Wire.Join(s.oResponse.headers.Lines, s.oResponse.body));
                    return;
                }

                try
                {
                    up = ValidateProxyHelper.Connect(gw, host, port, s.isTunnel, ConnectTimeout);
                }
                catch (Exception eX)
                {
                    Failed(gw);
                    Error(cs, "502 Bad Gateway", "连接失败 " + (gw == null ? authority : ProxyModel.GetProxyStr(gw)) + "：" + eX.Message);
                    return;
                }
                if (s.isTunnel)
                {
                    Write(cs, Wire.Join(new List<string> { "HTTP/1.1 200 Connection established" }, null));
                    Relay(client, cin, up);
                    return;
                }

                bool viaHttp = gw != null && (gw.Type == ProxyType.HTTP || gw.Type == ProxyType.HTTPS);
                List<string> lines = new List<string> { rl[0] + " " + (viaHttp ? s.fullUrl : path) + " " + rl[2] };
                for (int i = 1; i < req.Count; i++)
                    if (!Hop(Wire.Name(req[i]))) lines.Add(req[i]);
                string auth = viaHttp ? ValidateProxyHelper.ProxyAuthorization(gw) : null;
                if (auth != null) lines.Add("Proxy-Authorization: " + auth);
                // Requests forwarded upstream and every reply sent back carry Connection: close,
                // so this stub opens a new upstream connection for each request. Fiddler by
                // default reuses server connections.
                lines.Add("Connection: close");
                up.ReceiveTimeout = ReadTimeout;
                NetworkStream us = up.GetStream();
                Write(us, Wire.Join(lines, body));

                s.state = SessionStates.ReadingResponse;
                Stream uin = new BufferedStream(us);
                List<string> resp;
                int code;
                do
                {
                    resp = Wire.Lines(Wire.ReadHead(uin) ?? throw new IOException("没有响应"));
                    code = int.Parse(resp[0].Split(' ')[1]);
                } while (code >= 100 && code < 200);
                if (viaHttp && code == 407)
                {
                    Failed(gw);
                    Error(cs, "502 Bad Gateway", "代理拒绝：" + resp[0]);
                    return;
                }
                bool noBody = Is(rl[0], "HEAD") || code == 204 || code == 304;
                byte[] rbody = noBody ? new byte[0] : Wire.ReadBody(uin, resp);
                List<string> outLines = new List<string> { resp[0] };
                for (int i = 1; i < resp.Count; i++)
                {
                    string name = Wire.Name(resp[i]);
                    if (!Hop(name) && (noBody || !(Is(name, "Transfer-Encoding") || Is(name, "Content-Length"))))
                        outLines.Add(resp[i]);
                }
                if (!noBody) outLines.Add("Content-Length: " + rbody.Length);
                outLines.Add("Connection: close");
                outLines.Add("Proxy-Connection: close");
                s.oResponse = new ServerChatter(s) { headers = new HTTPResponseHeaders { Lines = outLines }, body = rbody };
                FiddlerApplication.RaiseBeforeResponse(s);
                s.state = SessionStates.SendingResponse;
                Write(cs, Wire.Join(s.oResponse.headers.Lines, s.oResponse.body));
                s.state = SessionStates.Done;
            }
            catch (Exception eX)
            {
                try { Error(cs, "502 Bad Gateway", eX.Message); }
                catch (Exception) { }
            }
            finally
            {
                if (up != null) up.Close();
                client.Close();
            }
        }

        static bool Is(string a, string b)
        {
            return a.Equals(b, StringComparison.OrdinalIgnoreCase);
        }

        static bool Hop(string name)
        {
            return Array.Exists(HopHeaders, h => Is(h, name));
        }

        static void Failed(ProxyModel gw)
        {
            if (gw == null) return;
            lock (CONFIG.Proxys)
            {
                CONFIG.ReportProxyFailed(gw.Type + "," + gw.IP + "," + gw.Port);
            }
        }

        static void Write(Stream s, byte[] data)
        {
            s.Write(data, 0, data.Length);
        }

        static void Error(Stream s, string status, string message)
        {
            byte[] body = System.Text.Encoding.UTF8.GetBytes(message);
            Write(s, Wire.Join(new List<string> { "HTTP/1.1 " + status, "Content-Type: text/plain; charset=utf-8",
                "Content-Length: " + body.Length, "Connection: close", "Proxy-Connection: close" }, body));
        }

        static void Relay(TcpClient client, Stream cin, TcpClient up)
        {
            client.ReceiveTimeout = 0;
            up.ReceiveTimeout = 0;
            NetworkStream us = up.GetStream();
            Thread t = new Thread(() => Pump(cin, us, up.Client)) { IsBackground = true };
            t.Start();
            Pump(us, client.GetStream(), client.Client);
            t.Join();
        }

        static void Pump(Stream from, Stream to, Socket toSocket)
        {
            byte[] buf = new byte[16384];
            int n;
            try
            {
                while ((n = from.Read(buf, 0, buf.Length)) > 0) to.Write(buf, 0, n);
            }
            catch (Exception) { }
            try { toSocket.Shutdown(SocketShutdown.Send); }
            catch (Exception) { }
        }
    }
}
