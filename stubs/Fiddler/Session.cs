// Stand-in for the Fiddler proxy engine (written from its callers in this project): a session, its request and response.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Fiddler
{
    /// <summary>
    /// Fiddler's own enum also has tampering states, such as AutoTamperRequestBefore. The proxy in
    /// this stub sets only ReadingRequest, ReadingResponse, SendingResponse and Done.
    /// </summary>
    public enum SessionStates
    {
        Created,
        ReadingRequest,
        SendingRequest,
        ReadingResponse,
        SendingResponse,
        Done,
        Aborted
    }

    public class HTTPRequestHeaders
    {
        public string HTTPMethod;
        internal List<string> Lines = new List<string>();
    }

    public class ClientChatter
    {
        public HTTPRequestHeaders headers = new HTTPRequestHeaders();
    }

    public class HTTPResponseHeaders
    {
        internal List<string> Lines = new List<string>();
    }

    public class ServerChatter
    {
        public HTTPResponseHeaders headers;
        internal byte[] body = new byte[0];

        public ServerChatter(Session oSession)
        {
            headers = new HTTPResponseHeaders();
        }
    }

    public class Session
    {
        public ClientChatter oRequest = new ClientChatter();
        public ServerChatter oResponse;
        public bool isTunnel;
        public string clientIP;
        public string fullUrl;
        public StringDictionary oFlags = new StringDictionary();
        public SessionStates state;
        internal bool bResponseLoaded;

        public bool LoadResponseFromFile(string sFilename)
        {
            try
            {
                byte[] data = File.ReadAllBytes(sFilename);
                int end = Wire.HeadEnd(data);
                if (end < 0) return false;
                List<string> lines = Wire.Lines(Wire.Latin1.GetString(data, 0, end));
                if (!lines[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase)) return false;
                if (oResponse == null) oResponse = new ServerChatter(this);
                oResponse.headers = new HTTPResponseHeaders { Lines = lines };
                oResponse.body = new byte[data.Length - end - 4];
                Array.Copy(data, end + 4, oResponse.body, 0, oResponse.body.Length);
                bResponseLoaded = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveResponse(string sFilename, bool bHeadersOnly)
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(sFilename));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(sFilename, Wire.Join(oResponse.headers.Lines, bHeadersOnly ? null : oResponse.body));
                return true;
            }
            catch (Exception eX)
            {
                FiddlerApplication.DoNotifyUser(eX.Message, "保存响应失败");
                return false;
            }
        }

        public string GetResponseBodyAsString()
        {
            if (oResponse == null || oResponse.body == null) return string.Empty;
            List<string> lines = oResponse.headers.Lines;
            byte[] body = oResponse.body;
            if ((Wire.Get(lines, "Content-Encoding") ?? "").IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                try
                {
                    using (GZipStream gz = new GZipStream(new MemoryStream(body), CompressionMode.Decompress))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        gz.CopyTo(ms);
                        body = ms.ToArray();
                    }
                }
                catch (InvalidDataException) { }
            }
            Encoding enc = Encoding.UTF8;
            string type = Wire.Get(lines, "Content-Type") ?? "";
            int i = type.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (i >= 0)
            {
                try { enc = Encoding.GetEncoding(Utilities.TrimAfter(type.Substring(i + 8), ';').Trim(' ', '"', '\'')); }
                catch (ArgumentException) { }
            }
            return enc.GetString(body);
        }
    }

    internal static class Wire
    {
        internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        internal static int HeadEnd(byte[] data)
        {
            for (int i = 0; i + 3 < data.Length; i++)
                if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n') return i;
            return -1;
        }

        internal static List<string> Lines(string head)
        {
            List<string> lines = new List<string>();
            foreach (string l in head.Split('\n')) lines.Add(l.TrimEnd('\r'));
            return lines;
        }

        internal static string Get(List<string> lines, string name)
        {
            for (int i = 1; i < lines.Count; i++)
                if (Name(lines[i]).Equals(name, StringComparison.OrdinalIgnoreCase))
                    return lines[i].Substring(lines[i].IndexOf(':') + 1).Trim();
            return null;
        }

        internal static string Name(string line)
        {
            return Utilities.TrimAfter(line, ':').Trim();
        }

        internal static byte[] Join(List<string> lines, byte[] body)
        {
            byte[] head = Latin1.GetBytes(string.Join("\r\n", lines) + "\r\n\r\n");
            if (body == null || body.Length == 0) return head;
            byte[] all = new byte[head.Length + body.Length];
            head.CopyTo(all, 0);
            body.CopyTo(all, head.Length);
            return all;
        }

        // Returns the header block without its blank line, null when the stream ends before any byte.
        internal static string ReadHead(Stream s)
        {
            MemoryStream ms = new MemoryStream();
            int b, n = 0;
            while ((b = s.ReadByte()) >= 0)
            {
                ms.WriteByte((byte)b);
                if (++n > 65536) throw new IOException("header too long");
                byte[] d = ms.GetBuffer();
                if (b == '\n' && n >= 4 && d[n - 2] == '\r' && d[n - 3] == '\n' && d[n - 4] == '\r')
                    return Latin1.GetString(d, 0, n - 4);
            }
            if (n == 0) return null;
            throw new IOException("connection closed inside the headers");
        }

        internal static string ReadLine(Stream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != '\n')
            {
                if (b < 0) throw new EndOfStreamException();
                if (b != '\r') sb.Append((char)b);
            }
            return sb.ToString();
        }

        internal static byte[] ReadExact(Stream s, long count)
        {
            byte[] buf = new byte[count];
            int got = 0, n;
            while (got < count)
            {
                if ((n = s.Read(buf, got, (int)count - got)) <= 0) throw new EndOfStreamException();
                got += n;
            }
            return buf;
        }

        internal static byte[] ReadBody(Stream s, List<string> lines)
        {
            MemoryStream ms = new MemoryStream();
            if ((Get(lines, "Transfer-Encoding") ?? "").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int size;
                while ((size = Convert.ToInt32(Utilities.TrimAfter(ReadLine(s), ';').Trim(), 16)) > 0)
                {
                    ms.Write(ReadExact(s, size), 0, size);
                    ReadLine(s);
                }
                while (ReadLine(s).Length > 0) { }
                return ms.ToArray();
            }
            string len = Get(lines, "Content-Length");
            if (len != null) return ReadExact(s, long.Parse(len));
            s.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
