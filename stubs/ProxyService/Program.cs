// Stand-in for the paid proxy service that the program logs in to (/user/login) and fetches proxies from (/ip/accept2).
// Start: mono ProxyService.exe --port 8090 --user alice --password secret --list proxies.txt
//   The program reaches it as an HTTP proxy: http_proxy=http://127.0.0.1:8090 no_proxy=127.0.0.1,localhost
// List file: one proxy a line, "ip:port:type:level[:user:pwd]", type HTTP, SOCKS5 or HTTPS, level the secret level (0, 1, ...);
//   empty lines and lines starting with '#' are skipped. It is read again on each request.
// /ip/accept2 answers only while the last /user/login was accepted; each request is printed as "METHOD path status".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lv;

static class Program
{
    const string Key = "YOUR_ENCRYPTION_KEY";
    static string user, pwdHash, listFile;
    static volatile bool loggedIn;

    static int Main(string[] args)
    {
        int port = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--user": user = args[i + 1]; break;
                case "--password": pwdHash = Crypt.MD5(args[i + 1], 16); break;
                case "--list": listFile = Path.GetFullPath(args[i + 1]); break;
            }
        }
        if (port == 0 || user == null || pwdHash == null || listFile == null)
        {
            Console.Error.WriteLine("usage: ProxyService.exe --port P --user U --password PWD --list proxies.txt");
            return 2;
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("proxy service on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                string[] request = ReadLine(stream).Split(' ');
                int length = 0;
                bool expect = false;
                string line;
                while ((line = ReadLine(stream)) != "")
                {
                    int colon = line.IndexOf(':');
                    string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
                    if (name == "content-length") length = int.Parse(value);
                    if (name == "expect" && value.ToLowerInvariant() == "100-continue") expect = true;
                }
                if (expect) Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                byte[] body = new byte[length];
                for (int read = 0, n; read < length; read += n)
                    if ((n = stream.Read(body, read, length - read)) == 0) throw new IOException("body cut short");
                string path = request[1];
                if (path.StartsWith("http://")) path = path.Substring(path.IndexOf('/', 7));
                path = path.Split('?')[0];
                string json = Answer(path, Fields(Crypt.Php_Decrypt(Encoding.ASCII.GetString(body), Key)));
                if (json == null)
                {
                    Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                }
                else
                {
                    byte[] reply = Crypt.Php_Encrypt_ToBytes(json, Key);
                    Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(reply, 0, reply.Length);
                }
                Console.WriteLine(request[0] + " " + path + " " + (json == null ? "404" : json.Substring(10, 3)));
            }
            catch (Exception e)
            {
                Console.WriteLine("bad request: " + e.Message);
                try { Write(stream, "HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"); } catch { }
            }
        }
    }

    static string Answer(string path, Dictionary<string, string> form)
    {
        if (path == "/user/login")
        {
            loggedIn = Get(form, "userName") == user && Get(form, "userPwd") == pwdHash;
            return loggedIn ? Reply(200, "") : Reply(403, "用户名或密码错误");
        }
        if (path != "/ip/accept2") return null;
        if (!loggedIn) return Reply(401, "请先登录");
        int count;
        if (!int.TryParse(Get(form, "batchCount"), out count)) count = int.MaxValue;
        string level = Get(form, "secretLevel");
        var items = new List<string>();
        foreach (string entry in File.ReadAllLines(listFile).Select(l => l.Trim()))
        {
            if (items.Count >= count) break;
            if (entry == "" || entry.StartsWith("#")) continue;
            string[] p = entry.Split(':');
            if (level != null && p[3] != level) continue;
            string type = p[2].ToUpperInvariant() == "SOCKS5" ? "2" : p[2].ToUpperInvariant() == "HTTPS" ? "3" : "1";
            items.Add(string.Format("{{\"Proxy_IP\":\"{0}\",\"Proxy_Port\":\"{1}\",\"Proxy_Type\":\"{2}\",\"Proxy_User\":\"{3}\",\"Proxy_Pwd\":\"{4}\"}}",
                p[0], p[1], type, p.Length > 5 ? p[4] : "", p.Length > 5 ? p[5] : ""));
        }
        return Reply(200, "").TrimEnd('}') + ",\"IPlist\":[" + string.Join(",", items) + "]}";
    }

    // Non-ASCII text goes out as \uXXXX escapes, as the real service writes its JSON.
    static string Reply(int status, string error)
    {
        var text = new StringBuilder();
        foreach (char c in error) text.Append(c < 128 ? c.ToString() : "\\u" + ((int)c).ToString("x4"));
        return "{\"Status\":" + status + ",\"Error\":\"" + text + "\"}";
    }

    static Dictionary<string, string> Fields(string body)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0) form[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
        return form;
    }

    static string Get(Dictionary<string, string> form, string name)
    {
        string value;
        return form.TryGetValue(name, out value) ? value : null;
    }

    static string ReadLine(Stream stream)
    {
        var line = new List<byte>();
        int b;
        while ((b = stream.ReadByte()) != '\n')
        {
            if (b < 0) throw new IOException("connection closed");
            line.Add((byte)b);
        }
        return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
    }

    static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}
