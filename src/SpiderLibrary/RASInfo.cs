/*
 * Drives Windows dial-up through the rasdial command. Connection names come from the user's phone
 * book file; Dialer and DisConnect each run rasdial once, and Redial chains them for
 * CONFIG.NetConnectName. Each run waits for rasdial to exit; its combined output goes to the
 * optional LogAct callback or, for a failed dial, into a ConnectionException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using BeldaNex;
using Fiddler;
namespace SpiderLibrary
{
	/// <summary>
	/// 宽带拨号：调用系统的 rasdial，连接名来自拨号电话簿
	/// </summary>
	public static class RASInfo
	{
		public static Action<string> LogAct;

		static string PhoneBook
		{
			// Only this per-user file is read; when it is missing the list is empty.
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Network", "Connections", "Pbk", "rasphone.pbk"); }
		}

		/// <summary>
		/// 电话簿中的连接名（[名称] 节）
		/// </summary>
		public static List<string> GetConnectNames()
		{
			List<string> names = new List<string>();
			if (File.Exists(PhoneBook))
			{
				foreach (string line in File.ReadAllLines(PhoneBook))
				{
					string s = line.Trim();
					// A header [My VPN] gives My VPN; [] is skipped by the length test, and
					// repeated names are kept once.
					if (s.Length > 2 && s.StartsWith("[") && s.EndsWith("]") && !names.Contains(s.Substring(1, s.Length - 2)))
						names.Add(s.Substring(1, s.Length - 2));
				}
			}
			return names;
		}

		public static void DisConnect()
		{
			string output;
			Rasdial("/disconnect", out output);
			Log("断开连接: " + output);
		}

		/// <summary>
		/// 拨号连接 name，失败时抛出 ConnectionException（rasdial 的提示）
		/// </summary>
		public static void Dialer(string name)
		{
			string output;
			Log("正在拨号: " + name);
			// Quoting keeps names with spaces together; a nonzero exit code turns rasdial's text
			// into the exception.
			if (Rasdial("\"" + name + "\"", out output) != 0)
				throw new ConnectionException(output);
			Log("拨号成功: " + name);
		}

		/// <summary>
		/// 重新拨号 CONFIG.NetConnectName
		/// </summary>
		public static void Redial()
		{
			Log("开始重新拨号...");
			// The disconnect result is only logged, so dialing proceeds even when nothing was
			// connected.
			DisConnect();
			Dialer(CONFIG.NetConnectName);
			Log("重新拨号完成");
		}

		static int Rasdial(string args, out string output)
		{
			ProcessStartInfo info = new ProcessStartInfo("rasdial", args)
			{
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			using (Process p = Process.Start(info))
			{
				string err = null;
				// Stderr is read by events while stdout is read directly, so neither pipe can fill
				// and block rasdial.
				p.ErrorDataReceived += (s, e) => { if (e.Data != null) err += e.Data + Environment.NewLine; };
				p.BeginErrorReadLine();
				output = p.StandardOutput.ReadToEnd();
				// The parameterless WaitForExit also waits for the event reader, so err is
				// complete below.
				p.WaitForExit();
				output = (output + err).Trim();
				return p.ExitCode;
			}
		}

		static void Log(string message)
		{
			if (LogAct != null)
				LogAct(message + "\r\n");
		}
	}
}
