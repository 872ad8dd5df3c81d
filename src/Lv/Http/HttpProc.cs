/*
 * Sends one HTTP request per Proc call, configured through public fields set beforehand;
 * BinaryData switches GET to POST. Proc clears earlier results, fills StatusCode and RawHtml from
 * any response, success or error, but ResHtml only on success, and returns ResHtml. Exceptions are
 * swallowed, so an empty return means failure or an empty body.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
namespace Lv.Http
{
	/// <summary>
	/// 简单的 HTTP 请求：BinaryData 为空时 GET，否则 POST
	/// </summary>
	public class HttpProc
	{
		public string Address;
		/// <summary>
		/// 为 null 时按响应的 charset，缺省 UTF-8
		/// </summary>
		public Encoding Encoding;
		/// <summary>
		/// 超时（秒）
		/// </summary>
		public int TimeOut = 30;
		public byte[] BinaryData;
		public string ContentType = "application/x-www-form-urlencoded";
		public bool AllowAutoRedirect;
		public int StatusCode;
		/// <summary>
		/// 收到的响应内容（含错误响应的内容）
		/// </summary>
		public string RawHtml = "";
		/// <summary>
		/// 成功时的响应内容，失败时为空
		/// </summary>
		public string ResHtml = "";

		public HttpProc()
		{
		}
		public HttpProc(string url)
		{
			Address = url;
		}

		public string Proc()
		{
			// Reset first so a reused instance never reports the previous call's results.
			StatusCode = 0;
			RawHtml = ResHtml = "";
			try
			{
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Address);
				req.AllowAutoRedirect = AllowAutoRedirect;
				// TimeOut is in seconds; the same limit covers getting the response and reading
				// the stream.
				req.Timeout = req.ReadWriteTimeout = TimeOut * 1000;
				req.UserAgent = "Mozilla/5.0";
				// A non-null empty array still sends a POST with length 0.
				if (BinaryData != null)
				{
					req.Method = "POST";
					req.ContentType = ContentType;
					req.ContentLength = BinaryData.Length;
					using (Stream s = req.GetRequestStream())
						s.Write(BinaryData, 0, BinaryData.Length);
				}
				using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
				{
					ResHtml = RawHtml = Read(res);
				}
			}
			catch (WebException ex)
			{
				// An error status such as 404 arrives as a WebException; its body goes only to
				// RawHtml, leaving ResHtml empty.
				HttpWebResponse res = ex.Response as HttpWebResponse;
				if (res != null)
					using (res)
						RawHtml = Read(res);
			}
			catch (Exception)
			{
			}
			return ResHtml;
		}

		string Read(HttpWebResponse res)
		{
			StatusCode = (int)res.StatusCode;
			Encoding enc = Encoding;
			if (enc == null)
			{
				// A Content-Type of text/html; charset=gbk selects gbk; an unknown name or no
				// charset falls back to UTF-8.
				Match m = Regex.Match(res.ContentType ?? "", @"charset=([\w-]+)", RegexOptions.IgnoreCase);
				try { enc = m.Success ? Encoding.GetEncoding(m.Groups[1].Value) : Encoding.UTF8; }
				catch (ArgumentException) { enc = Encoding.UTF8; }
			}
			using (StreamReader reader = new StreamReader(res.GetResponseStream(), enc))
				return reader.ReadToEnd();
		}
	}
}
