/*
 * Proxy client settings kept in static fields and saved as a flat XML file,
 * Configuration\proxyserver.xml, in the executable's folder. The static constructor sets the paths
 * and creates the folder before any other member runs. Init loads the file if it exists, and Save
 * writes every setting back, replacing the file. Booleans are stored as "1" or "0", and the
 * password is stored only as its hash, and only when remember-password or auto-login is on.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
namespace BeldaNex
{
	internal class ProxyConfig
	{
		/// <summary>
		/// The typed password, held only in memory; Save writes the hash, never this value.
		/// </summary>
		private static string userPwd;
		private static string userPwdHash;
		public static string UserName;
		public static string UserPwd
		{
			get
			{
				return ProxyConfig.userPwd;
			}
			set
			{
				ProxyConfig.userPwd = value;
				// The hash is recomputed on every set, so Save always writes the hash that matches
				// the current password.
				ProxyConfig.userPwdHash = Lv.Crypt.MD5(value, 16);
			}
		}
		public static bool RemeberPwd;
		public static bool AutoLogin;
		public static bool IsOnUse;
		public static bool IsRefreshByTime;
		public static int RefreshInterval;
		public static bool IsRefreshByCount;
		public static int RefreshCount;
		public static int BatchCount;
		public static int ProxySecretLevel;
		public static int AcceptCost;
		private static string configDir;
		private static string configFile;
		static ProxyConfig()
		{
			ProxyConfig.InitPaths();
		}
		public static void Save()
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement xmlElement = xmlDocument.CreateElement("ProxyServer");
			XmlElement xmlElement2 = null;
			xmlElement2 = xmlDocument.CreateElement("UserName");
			xmlElement2.InnerText = ProxyConfig.UserName;
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("UserPwd");
			// With neither flag set, an empty element is written, so the next Init loads an empty
			// hash.
			if (ProxyConfig.RemeberPwd || ProxyConfig.AutoLogin)
			{
				xmlElement2.InnerText = ProxyConfig.userPwdHash;
			}
			else
			{
				xmlElement2.InnerText = "";
			}
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("RemeberPwd");
			xmlElement2.InnerText = (ProxyConfig.RemeberPwd ? "1" : "0");
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("AutoLogin");
			xmlElement2.InnerText = (ProxyConfig.AutoLogin ? "1" : "0");
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("IsOnUse");
			xmlElement2.InnerText = (ProxyConfig.IsOnUse ? "1" : "0");
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("IsRefreshByTime");
			xmlElement2.InnerText = (ProxyConfig.IsRefreshByTime ? "1" : "0");
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("RefreshInterval");
			xmlElement2.InnerText = ProxyConfig.RefreshInterval.ToString();
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("IsRefreshByCount");
			xmlElement2.InnerText = (ProxyConfig.IsRefreshByCount ? "1" : "0");
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("RefreshCount");
			xmlElement2.InnerText = ProxyConfig.RefreshCount.ToString();
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("BatchCount");
			xmlElement2.InnerText = ProxyConfig.BatchCount.ToString();
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("ProxySecretLevel");
			xmlElement2.InnerText = ProxyConfig.ProxySecretLevel.ToString();
			xmlElement.AppendChild(xmlElement2);
			xmlElement2 = xmlDocument.CreateElement("AcceptCost");
			xmlElement2.InnerText = ProxyConfig.AcceptCost.ToString();
			xmlElement.AppendChild(xmlElement2);
			xmlDocument.AppendChild(xmlElement);
			// Overwrites the whole file; unlike Init, nothing here catches a write error, so it
			// reaches the caller.
			xmlDocument.Save(ProxyConfig.configFile);
		}
		public static void Init()
		{
			// Any failure stops loading silently, such as malformed XML, a non-element child or a
			// non-numeric value; fields already read keep their new values, and the rest keep
			// their old ones.
			try
			{
				// With no file, every field keeps its default: null strings, false flags and zero
				// numbers.
				if (File.Exists(ProxyConfig.configFile))
				{
					XmlDocument xmlDocument = new XmlDocument();
					// Stops the loader from fetching external DTDs or entities referenced by the
					// file.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(ProxyConfig.configFile);
					XmlElement xmlElement = xmlDocument.DocumentElement;
					for (int i = 0; i < xmlElement.ChildNodes.Count; i++)
					{
						// The cast throws on a comment or text node, which ends the loop through
						// the catch below.
						XmlElement xmlElement2 = (XmlElement)xmlElement.ChildNodes[i];
						// Element order does not matter, unknown names are skipped, and if a name
						// repeats the last one wins.
						switch (xmlElement2.Name)
						{
						case "UserName":
							ProxyConfig.UserName = xmlElement2.InnerText;
							break;
						case "UserPwd":
							// The file holds the hash: it is kept as it is, not hashed again.
							ProxyConfig.userPwdHash = xmlElement2.InnerText;
							// userPwd is restored only when the stored hash matches the hash of
							// this one fixed string; any other hash leaves userPwd empty while
							// userPwdHash keeps the stored value.
							if (ProxyConfig.userPwdHash == Lv.Crypt.MD5("PLACEHOLDER_PASSWORD", 16))
							{
								ProxyConfig.userPwd = "PLACEHOLDER_PASSWORD";
							}
							else
							{
								ProxyConfig.userPwd = "";
							}
							break;
						case "RemeberPwd":
							ProxyConfig.RemeberPwd = (xmlElement2.InnerText == "1");
							break;
						case "AutoLogin":
							ProxyConfig.AutoLogin = (xmlElement2.InnerText == "1");
							break;
						case "IsOnUse":
							ProxyConfig.IsOnUse = (xmlElement2.InnerText == "1");
							break;
						case "IsRefreshByTime":
							ProxyConfig.IsRefreshByTime = (xmlElement2.InnerText == "1");
							break;
						case "RefreshInterval":
							// int.Parse throws on empty or non-numeric text, so a bad value here
							// also stops the remaining elements from loading.
							ProxyConfig.RefreshInterval = int.Parse(xmlElement2.InnerText);
							break;
						case "IsRefreshByCount":
							ProxyConfig.IsRefreshByCount = (xmlElement2.InnerText == "1");
							break;
						case "RefreshCount":
							ProxyConfig.RefreshCount = int.Parse(xmlElement2.InnerText);
							break;
						case "BatchCount":
							ProxyConfig.BatchCount = int.Parse(xmlElement2.InnerText);
							break;
						case "ProxySecretLevel":
							ProxyConfig.ProxySecretLevel = int.Parse(xmlElement2.InnerText);
							break;
						case "AcceptCost":
							ProxyConfig.AcceptCost = int.Parse(xmlElement2.InnerText);
							break;
						}
					}
				}
			}
			catch
			{
			}
		}
		internal static void InitPaths()
		{
			// Uses a literal backslash; for example, an executable in C:\App gives
			// C:\App\Configuration\proxyserver.xml.
			ProxyConfig.configDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Configuration\\";
			ProxyConfig.configFile = ProxyConfig.configDir + "proxyserver.xml";
			// Created on first run, so Save can write the file without checking the folder.
			if (!Directory.Exists(ProxyConfig.configDir))
			{
				Directory.CreateDirectory(ProxyConfig.configDir);
			}
		}
	}
}
