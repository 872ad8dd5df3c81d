using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Security.Authentication;
using System.IO;
using System.Xml;
using Microsoft.Win32;
namespace Fiddler
{
    /// <summary>
    /// Configuration settings for Fiddler. Always exposed as CONFIG
    /// </summary>
    public class CONFIG
    {
        /// <summary>
        /// Fiddler can report non-async exceptions in HTTP/S processing via the Event Log
        /// </summary>
        public static bool bUseEventLogForExceptions;

        /// <summary>
        /// If true, Fiddler will report HTTP errors to clients (500, 502, 503 events)
        /// </summary>
        public static bool bReportHTTPErrors;

        /// <summary>
        /// Set to true to resume capturing once attached to a new process
        /// </summary>
        public static bool bAttachOnBoot;

        public static bool bAutoProxyLogon;

        /// <summary>
        /// Allow clients to connect via HTTP CONNECT tunnel (normally used for HTTPS traffic)
        /// </summary>
        public static bool bCaptureCONNECT;

        /// <summary>
        /// Capture FTP data as well. Only captures outbound data (e.g. PUT)
        /// </summary>
        public static bool bCaptureFTP;

        /// <summary>
        /// Enable cryptographic checks of GZIP responses (slows performance). Use this switch to
        /// help narrow down the source of data corruption (if any).
        /// </summary>
        internal static bool bCheckCompressionIntegrity;

        /// <summary>
        /// Displays cert-gen string to Event Log
        /// </summary>
        public static bool bDebugCertificateGeneration;

        public static bool bHideOnMinimize;

        /// <summary>
        /// If TRUE, Fiddler proxies for all TCP connections, even non-HTTP traffic
        /// </summary>
        internal static bool bHookAllConnections;

        /// <summary>
        /// If TRUE, Fiddler will also Hook with the PAC file
        /// </summary>
        internal static bool bHookWithPAC = false;

        /// <summary>
        /// If TRUE, Fiddler will attempt to obtain its process name from the OS socket table
        /// </summary>
        public static bool bMapSocketToProcess;

        public static bool bMITM_HTTPS;

        public static bool bReuseClientSockets;
        public static bool bReuseServerSockets;

        internal static bool bShowDefaultClientCertificateNeededPrompt;

        /// <summary>
        /// If TRUE, Fiddler attempts to stream audio/video responses directly to the requesting client.
        /// </summary>
        internal static bool bStreamAudioVideo;

        public static bool bUseAESForSAZ;

        /// <summary>
        /// If true, Fiddler will use XCEED to decompress DEFLATE. Used in unit testing only.
        /// </summary>
        internal static bool bUseXceedDecompressForDeflate;

        /// <summary>
        /// If true, Fiddler will use XCEED instead of .NET 4.0's built-in classes to unzip GZIP (e.g. when saving SAZ)
        /// </summary>
        internal static bool bUseXceedDecompressForGZIP;

        /// <summary>
        /// If TRUE, port default was overridden on the command-line (via -port:nn)
        /// </summary>
        internal static bool bUsingPortOverride;

        internal const int I_MAX_CONNECTION_QUEUE = 50;

        /// <summary>
        /// Virtual Key code for Hotkey
        /// </summary>
        public static int iHotkey;
        /// <summary>
        /// Modifier key(s) for Hotkey (Control/Alt/Shift)
        /// </summary>
        public static int iHotkeyMod;

        /// <summary>
        /// Count of Fiddler restarts
        /// </summary>
        internal static uint iStartupCount;

        public static Encoding oHeaderEncoding;
        internal static string sFiddlerListenHostPort;
        public static string DefaultEgressEndPoint;
        public static string sGatewayPassword;
        public static string sGatewayUsername;
        internal static string sHookConnectionNamed;
        internal static string sMachineNameLowerCase;
        internal static string sMakeCertParamsEE;
        internal static string sMakeCertParamsRoot;
        internal static string sMakeCertRootCN;
        internal static string sMakeCertSubjectO;
        internal static string sReverseProxyHostname;

        /// <summary>
        /// Returns true if Fiddler is configured to accept remote clients.
        /// </summary>
        [CodeDescription("Returns true if Fiddler is configured to accept remote clients.")]
        public static bool bAllowRemoteConnections
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_AllowRemoteConnections;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                // Change the value!
                m_AllowRemoteConnections = value;
            }

        }// prop AllowRemoteClients

        /// <summary>
        /// If true, Fiddler was already running but the layout settings appear to be corrupted; we will reset to default layout
        /// </summary>
        public static bool bRevertToDefaultLayout { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return z_bRevertToDefaultLayout; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { z_bRevertToDefaultLayout = value;}
        }

        /// <summary>
        /// If true, Fiddler will refuse to start if the port is not available
        /// </summary>
        public static bool ForceExclusivePort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ForceExclusivePort;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                // Change the value!
                m_ForceExclusivePort = value;
            }

        }// prop ForceExclusivePort

        /// <summary>
        /// Should Fiddler continue processing a request if the server certificate has inconsistencies? 
        /// </summary>
        public static bool IgnoreServerCertErrors
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_IgnoreServerErrors;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_IgnoreServerErrors = value;
            }

        }// IgnoreServerErrors

        /// <summary>
        /// For reverse proxy mode, the port on which the reverse proxy should listen
        /// </summary>
        public static int iReverseProxyForPort { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return z_iReverseProxyForPort; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { z_iReverseProxyForPort = value; } 
        }
        

        /// <summary>
        /// True if this machine is part of Microsoft's internal corporate network
        /// </summary>
        internal static bool IsMicrosoftMachine { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return z_IsMicrosoftCorpMachine; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { z_IsMicrosoftCorpMachine = value;}
        }
        /// <summary>
        /// Port that Fiddler uses to listen for HTTP traffic 
        /// </summary>
        /// <remarks>
        /// Also updates the port part of sFiddlerListenHostPort.
        /// </remarks>
        public static int ListenPort
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_iFiddlerListenPort;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                // Accepts 1..65535 only. Other values leave both the port and the host:port string
                // unchanged, with no error.
                if (0 < value && 65536 > value) // Modify the value if it is allowed
                {
                    m_iFiddlerListenPort = value;
                    sFiddlerListenHostPort = Utilities.TrimAfter(sFiddlerListenHostPort, ':') + ":" + m_iFiddlerListenPort;
                }
            }

        }//prop ListenPort

        /// <summary>
        /// If true, don't trigger near-modal UI when Fiddler needs to ask a question.
        /// </summary>
        public static bool QuietMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_QuietMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Change the value!
                m_QuietMode = value;
            }

        }// prop QuietMode


        /// <summary>
        /// Hosts for which Fiddler will bypass the upstream gateway (typically your WAN proxy). Bypass entries are semicolon-delimited.
        /// A loopback rule is always prepended when none is present.
        /// </summary>
        public static string sHostsThatBypassFiddler
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_sHostsThatBypassFiddler;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Null is treated as empty, so the stored value is never null. Null becomes
                // "<-loopback>;".
                string s = value; // Modify the value if it is allowed
                if (null == s)
                {
                    s = String.Empty;
                }
                // Case-insensitive substring test, so either token anywhere in the list suppresses
                // the prefix. Example: "*.local" becomes "<-loopback>;*.local".
                if (s.IndexOf("<-loopback>", StringComparison.OrdinalIgnoreCase) < 0 &&
                    s.IndexOf("<loopback>", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    s = "<-loopback>;" + s;
                }
                m_sHostsThatBypassFiddler = s;
            }

        }// prop sHostsThatBypassFiddler


    	/// <summary>
    	/// Save joins entries with "##||##" and LoadXml splits on it, so a site containing that
    	/// text would come back as several entries.
    	/// </summary>
    	public static List<string> SampleProxySite = new List<string>();
		
    	public static bool AutoRefresh;
    	public static int RefreshInterval;
    	
    	/// <summary>
    	/// Stays 0 unless proxy.xml supplies it. At 0 or 1, the first reported failure rejects a
    	/// proxy.
    	/// </summary>
    	public static int AutoRejectCount;
    	
		
		public static Dictionary<string,ProxyModule.ProxyModel> Proxys = new Dictionary<string, ProxyModule.ProxyModel>();
		/// <summary>
		/// Failure counts use the same keys as Proxys. An entry is dropped as soon as its proxy is
		/// marked Reject, so counting restarts from zero if it is accepted again.
		/// </summary>
		public static Dictionary<string,int> FailedProxyDic = new Dictionary<string, int>();
		#region Config
		public static string NetConnectName = "";
		public static bool IsADSLReconnect = false;
		public static bool IsADSLReconnect_IntervalOrContainString = false;
		public static int ReconnectIntervalMinute = 90;
		public static string ReconnectIfContainString = "返回错误信息";
		public static bool UnCheck = false;
		public static string ValidateProxyUrl;
		public static string ValidateProxy2RetrunString = "";
		public static int ValidateTimeOut = 5;
		public static bool IsOrderOrRandomGetProxys = false;
		#endregion
		/// <summary>
		/// Static field initializers run in textual order before the static constructor body.
		/// fileFolder must stay above proxyFile and cacheFile, and all three are set before LoadXml
		/// runs.
		/// </summary>
		static string fileFolder = GetPath("App") + "Configuration\\"; 
		static string proxyFile = fileFolder + "proxy.xml";
		/// <summary>
		/// Round-robin pick of the next proxy whose status is Accept, scanning every key at most
		/// once. Returns null when ADSL reconnect is on, when there are no proxies, or when none is
		/// accepted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ProxyModule.ProxyModel GetLevel2ProxyNew()
		{
			if(IsADSLReconnect)
			{
				return null;
			}
			// This count is read outside the lock. An empty dictionary at that moment returns null
			// without waiting.
			if(Proxys.Count<=0)
				return null;
			lock(Proxys)
			{
				// Positions index this snapshot of the keys, so lastgetproxyindex names a
				// position, not a key. Adding or removing entries shifts which proxy follows.
				List<string> keys = new List<string>(Proxys.Keys);
				if(IsOrderOrRandomGetProxys)
				{
					// In random mode only the starting point is random. The scan still begins one
					// past it, so the chosen index itself is checked last.
					lastgetproxyindex= random.Next(keys.Count);
				}
			    for(int tryCount = 1;tryCount<=keys.Count;tryCount++)
				{
					// Scanning starts one past the last pick and wraps. With 4 keys and last pick
					// 2, the order is 3, 0, 1, 2; with the initial -1, it is 0, 1, 2, 3.
					int nextIndex= lastgetproxyindex + tryCount;
					if (nextIndex >=keys.Count) {
						nextIndex %= keys.Count;
					}
					if(Proxys[keys[nextIndex]].valiStatus==ProxyModule.ValidataStatus.Accept)
					{
						lastgetproxyindex = nextIndex;
						return Proxys[keys[nextIndex]];
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Counts failures for a known proxy and rejects it once the count reaches AutoRejectCount.
		/// Unknown keys are ignored and create no counter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReportProxyFailed(string key)
		{
			lock(Proxys)
			{
				if(!Proxys.ContainsKey(key))
					return;
				if(FailedProxyDic.ContainsKey(key)==false)
				{
					FailedProxyDic.Add(key,0);
				}
				// Example: with AutoRejectCount 3, the third report marks the proxy Reject and
				// removes its counter.
				if(++FailedProxyDic[key]>=AutoRejectCount)
				{
					Proxys[key].valiStatus = ProxyModule.ValidataStatus.Reject;
					FailedProxyDic.Remove(key);
				}
			}
		}
		/// <summary>
		/// Adds or replaces models by their "Type,IP,Port" key, so a later duplicate in sList
		/// overwrites an earlier one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void UpdateLVProxyList(List<ProxyModule.ProxyModel> sList)
		{
			lock(Proxys)
			{
				foreach(ProxyModule.ProxyModel p in sList)
				{
					if(Proxys.ContainsKey(p.Type + "," + p.IP + "," + p.Port))
					{
						Proxys[p.Type + "," + p.IP + "," + p.Port] = p;
					}
					else
					{
						Proxys.Add(p.Type + "," + p.IP + "," + p.Port, p);
					}
					// Runs once per model, so proxy.xml is rewritten after each entry. Save is
					// synchronized on the type, so it takes that lock while this method holds the
					// Proxys lock.
					Save();
				}
			}
		}
		/// <summary>
		/// Removes every proxy whose isLVProxy equals model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemoveProxys(ProxyModule.ProxyFrom model)
		{
			lock(Proxys)
			{
				// Keys are copied first because removing from a Dictionary while enumerating it
				// throws InvalidOperationException.
				List<string> key2Del = new List<string>(Proxys.Keys);
				for(int x =0;x < key2Del.Count;x++)
				{
					if(Proxys[key2Del[x]].isLVProxy==model)
					{
						Proxys.Remove(key2Del[x]);
					}
				}
			}
		}
		
		#region Save & Load
		/// <summary>
		/// Runs from the static constructor, after the defaults are set, so values in the file
		/// override them. Any exception ends loading silently: settings already read are kept and
		/// later ones keep their defaults.
		/// </summary>
		static void LoadXml()
		{
			try
			{
				if (File.Exists(proxyFile))
				{
					XmlDocument doc = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by the file are not
					// fetched.
					doc.XmlResolver = null;
				    doc.Load(proxyFile);
				    XmlElement root = doc.DocumentElement;
				    for (int i = 0; i < root.ChildNodes.Count; i++)
				    {
				        // A child that is not an element, such as an XML comment, fails this cast
				        // and stops the whole load.
				        XmlElement node = (XmlElement)root.ChildNodes[i];
				        switch (node.Name)
				        {
				            case "ListenPort":
				                // Goes through the ListenPort setter, so a port outside 1..65535
				                // is ignored and the listen host:port string is updated too.
				                CONFIG.ListenPort = int.Parse(node.InnerText);
				                break;
				            case "UnCheck": CONFIG.UnCheck = node.InnerText == "1";break;
				            case "ValidateProxy2Url":
				            	CONFIG.ValidateProxyUrl = node.InnerText;
				                break;
				            case "NetConnectName":
				                CONFIG.NetConnectName = node.InnerText;
				                break;
				            case "ValidateProxy2RetrunString":
				            	CONFIG.ValidateProxy2RetrunString = node.InnerText;
				                break;
				            case "IsADSLReconnect": CONFIG.IsADSLReconnect = node.InnerText == "1";break;
				            case "IsADSLReconnect_IntervalOrContainString": CONFIG.IsADSLReconnect_IntervalOrContainString = node.InnerText == "1";break;
				            case "IsOrderOrRandomGetProxys": CONFIG.IsOrderOrRandomGetProxys = node.InnerText == "1";break;
				            case "ReconnectIntervalMinute":
				            	CONFIG.ReconnectIntervalMinute = int.Parse(node.InnerText);
				                break;
				            case "ReconnectIfContainString":
				            	CONFIG.ReconnectIfContainString = node.InnerText;
				                break;
				            case "Level2Proxys":
				            	for(int j = 0;j < node.ChildNodes.Count; ++j)
				            	{
				            		XmlElement xmlNode = (XmlElement)node.ChildNodes[j];
				            		ProxyModule.ProxyModel model = new ProxyModule.ProxyModel();
				            		model.Load(xmlNode);
				            		// Add throws on a duplicate key, which ends loading at that
				            		// entry.
				            		Proxys.Add(model.Type + "," + model.IP + "," + model.Port,model);
				            	}
				                break;
				            case "SampleProxySite":
				            	// Save writes the separator after every site, so the trailing
				            	// empty piece is dropped here. Sites already in the list are not
				            	// added twice.
				            	string[] site = node.InnerText.Split(new string[]{"##||##"},StringSplitOptions.RemoveEmptyEntries);
				            	foreach(string s in site)
				            	{
				            		if(!SampleProxySite.Contains(s))
				            		{
				            			SampleProxySite.Add(s);
				            		}
				            	}
				            	break;
				            case "AutoRefresh":
				            	// Uses bool.Parse because Save writes AutoRefresh as
				            	// "True"/"False", unlike the other flags, which use "1"/"0".
				            	CONFIG.AutoRefresh = bool.Parse(node.InnerText);
				            	break;
				            case "RefreshInterval":
				            	CONFIG.RefreshInterval = int.Parse(node.InnerText);
				            	break;
				            case "ValidateTimeOut":
				            	CONFIG.ValidateTimeOut = int.Parse(node.InnerText);
				            	break;
				            case "AutoRejectCount":
				            	CONFIG.AutoRejectCount = int.Parse(node.InnerText);
				            	break;
				        }
				    }
				}
			}
			catch {}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CONFIG()
		{
		}
		
		// Synchronized: threads that save at the same time would otherwise open proxy.xml together.
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
		internal static void Save()
		{
			// Element names must match the cases in LoadXml, or the value is silently skipped on
			// load. The file is rebuilt from memory and overwrites proxy.xml.
			XmlDocument doc = new XmlDocument();
			XmlElement con = doc.CreateElement("Proxy");
			XmlElement item = null;			
			item = doc.CreateElement("ListenPort");	item.InnerText = CONFIG.ListenPort.ToString();					con.AppendChild(item);
			item = doc.CreateElement("NetConnectName"); item.InnerText = CONFIG.NetConnectName;						con.AppendChild(item);
			item = doc.CreateElement("UnCheck"); item.InnerText = CONFIG.UnCheck?"1":"0";								con.AppendChild(item);
			item = doc.CreateElement("ValidateProxy2Url"); item.InnerText = CONFIG.ValidateProxyUrl;					con.AppendChild(item);
			item = doc.CreateElement("ValidateProxy2RetrunString"); item.InnerText = CONFIG.ValidateProxy2RetrunString;	con.AppendChild(item);
			item = doc.CreateElement("ValidateTimeOut"); item.InnerText = CONFIG.ValidateTimeOut.ToString();			con.AppendChild(item);
			item = doc.CreateElement("IsOrderOrRandomGetProxys"); item.InnerText = CONFIG.IsOrderOrRandomGetProxys?"1":"0";	con.AppendChild(item);
			item = doc.CreateElement("IsADSLReconnect"); item.InnerText = CONFIG.IsADSLReconnect?"1":"0";			con.AppendChild(item);
			item = doc.CreateElement("IsADSLReconnect_IntervalOrContainString"); item.InnerText = CONFIG.IsADSLReconnect_IntervalOrContainString?"1":"0";	con.AppendChild(item);
			item = doc.CreateElement("ReconnectIntervalMinute"); item.InnerText = CONFIG.ReconnectIntervalMinute.ToString();		con.AppendChild(item);
			item = doc.CreateElement("ReconnectIfContainString"); item.InnerText = CONFIG.ReconnectIfContainString;				con.AppendChild(item);
			item = doc.CreateElement("AutoRejectCount"); item.InnerText = CONFIG.AutoRejectCount.ToString();						con.AppendChild(item);
			
			StringBuilder sb = new StringBuilder();
			foreach(string s in SampleProxySite)
			{
				sb.Append(s + "##||##");
			}
			item = doc.CreateElement("SampleProxySite"); item.InnerText = sb.ToString();						con.AppendChild(item);		
			
			item = doc.CreateElement("AutoRefresh"); item.InnerText = CONFIG.AutoRefresh.ToString();			con.AppendChild(item);
			item = doc.CreateElement("RefreshInterval"); item.InnerText = CONFIG.RefreshInterval.ToString();	con.AppendChild(item);
			
			
			XmlElement node = doc.CreateElement("Level2Proxys");
			foreach(KeyValuePair<string,ProxyModule.ProxyModel> p in Proxys)
			{
				// Proxies from the lewell source are never written, so they do not come back from
				// the file.
				if(p.Value.isLVProxy==ProxyModule.ProxyFrom.lewell)
					continue;
				node.AppendChild(doc.ImportNode(p.Value.ToXmlElement(),true));	
			}
			con.AppendChild(node);
			doc.AppendChild(con);
			
			doc.Save(proxyFile);
		}
		static string cacheFile = fileFolder + "pagecache.xml";
		/// <summary>
		/// The list is cleared first, so loading replaces the entries rather than appending. A
		/// missing file leaves it empty.
		/// </summary>
		public static void LoadCacheConfig()
		{
			try
			{
				ProxyModule.PageCache.CacheList.Clear();
				if (File.Exists(cacheFile))
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(cacheFile);
					foreach (XmlElement node in doc.DocumentElement.ChildNodes)
					{
						switch (node.Name)
						{
							case "UseCache": ProxyModule.PageCache.UseCache = node.InnerText == "1";break;
							case "Cache":
								// A non-numeric CacheTime throws. Entries read so far are kept,
								// but the loop and the directory creation below are skipped.
								ProxyModule.PageCache.CacheList.Add(new ProxyModule.PageCache(node.GetAttribute("UrlMust"), node.GetAttribute("ContentMust"), int.Parse(node.GetAttribute("CacheTime"))));
								break;
						}
					}
				}
				// Directory.CreateDirectory does nothing when the directory already exists, so
				// running this again is harmless.
				foreach (ProxyModule.PageCache cache in ProxyModule.PageCache.CacheList)
				{
					Directory.CreateDirectory(BeldaNex.LsCommonPath.TempDir + Lv.Crypt.MD5(cache.UrlMust, 16));
				}
			}
			catch {}
		}
		/// <summary>
		/// Attribute names must match LoadCacheConfig. There is no try/catch here, so I/O errors
		/// reach the caller.
		/// </summary>
		public static void SaveCacheConfig()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement con = doc.CreateElement("PageCache");
			XmlElement item = doc.CreateElement("UseCache"); item.InnerText = ProxyModule.PageCache.UseCache?"1":"0";	con.AppendChild(item);
			foreach (ProxyModule.PageCache cache in ProxyModule.PageCache.CacheList)
			{
				item = doc.CreateElement("Cache");
				item.SetAttribute("UrlMust", cache.UrlMust);
				item.SetAttribute("ContentMust", cache.ContentMust);
				item.SetAttribute("CacheTime", cache.CacheTime.ToString());
				con.AppendChild(item);
				Directory.CreateDirectory(BeldaNex.LsCommonPath.TempDir + Lv.Crypt.MD5(cache.UrlMust, 16));
			}
			doc.AppendChild(con);
			doc.Save(cacheFile);
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeStructure()
	    {
	        try
	        {
	            // Ensure that directories exist
	            if (!Directory.Exists(GetPath("Captures"))) 
	            {
	                Directory.CreateDirectory(GetPath("Captures"));
	            }
	            if (!Directory.Exists(GetPath("Requests")))  //Dir for request composer
	            {
	                Directory.CreateDirectory(GetPath("Requests"));
	            }
	            if (!Directory.Exists(GetPath("Responses")))  //Dir for request composer
	            {
	                Directory.CreateDirectory(GetPath("Responses"));
	            }
	            if (!Directory.Exists(GetPath("Scripts")))
	            {
	                Directory.CreateDirectory(GetPath("Scripts"));
	            }
	        }
	        catch (Exception eX)
	        {
	            FiddlerApplication.DoNotifyUser(eX.ToString(), "Folder Creation Failed");
	        }
	        
	        try
	        {
	        }
	        catch (Exception eX)
	        {
	            FiddlerApplication.DoNotifyUser(eX.ToString(), "Initial file copies failed");
	        }
	    }

	   
		
		/// <summary>
		/// Helper function to return a filesystem path. 
		/// </summary>
		/// <param name="sPath">Possible values: App, AutoFiddlers_Machine, Inspectors, PerUser-ISA-Config, PerMachine-ISA-Config, MakeCert, MyDocs, SafeTemp, SampleRules, Transcoders_Machine</param>
		/// <remarks>
		/// Unknown values return "C:".
		/// </remarks>
		/// <returns>Path String</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[CodeDescription("Return a filesystem path. Contact JaneRoe for constants.")]
		public static string GetPath([In] string sPath)
		{
			switch (sPath)
			{
				case "App":												// Fiddler's app path
					return Path.GetDirectoryName(Application.ExecutablePath) + "\\";

				case "AutoFiddlers_Machine" :
					return Path.GetDirectoryName(Application.ExecutablePath) + "\\Scripts\\";

				case "Inspectors":
					return Path.GetDirectoryName(Application.ExecutablePath) + "\\Inspectors\\";
					
				case "PerUser-ISA-Config": //Path to the Windows Firewall Client's Per-User Config file	
                    string ProgRoot = "C:";
					try { ProgRoot = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);}catch(System.Exception){}
					return ProgRoot + "\\microsoft\\firewall client 2004\\management.ini";
					
				case "PerMachine-ISA-Config": //Path to the Windows Firewall Client's Per-Machine Config File
					ProgRoot = "C:";
				    try{ProgRoot = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);} catch(System.Exception){}
                    return ProgRoot + "\\microsoft\\firewall client 2004\\management.ini";
				    
				case "MakeCert": //Path to the MakeCert executable
					// It doesn't appear that these are relative to the working directory of the application.
				    string s = Path.GetDirectoryName(Application.ExecutablePath) + "\\MakeCert.exe";
				    if (!File.Exists(s)) { s = "MakeCert.exe"; }
				    return s;
					
				case "MyDocs":											// My Documents
					ProgRoot = "C:";
				    try{ProgRoot = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);}
				    // Rare case where environment variables may be relative.
				    catch (Exception eX){FiddlerApplication.DoNotifyUser("Failed to retrieve path to your My Documents folder.\nThis generally means you have a relative environment variable.\nDefaulting to C:\\\n\n"+eX.Message,"Initialization Error");}
					return ProgRoot;

				case "SafeTemp":
					ProgRoot = "C:";
				    try
                    {
                        ProgRoot = Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache);
                    }
                    // Rare case where environment variables may be relative.
				    catch (Exception eX){FiddlerApplication.DoNotifyUser("Failed to retrieve path to your Internet Cache folder.\nThis generally means you have a relative environment variable.\nDefaulting to C:\\\n\n"+eX.Message, "GetPath(SafeTemp) Failed");}
				    
				    return ProgRoot;
				
				case "SampleRules":
					return Path.GetDirectoryName(Application.ExecutablePath) + "\\Scripts\\SampleRules.js";
					
					case "Transcoders_Machine" :
					return Path.GetDirectoryName(Application.ExecutablePath) + "\\ImportExport\\";

				// Unknown names return "C:" with no trailing backslash, unlike the folder cases
				// above.
				default:
					return "C:";
			}
		}//GetPath	
		/// <summary>
		/// Returns a known Url
		/// </summary>
		/// <param name="sUrl"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[CodeDescription("Return a special Url. Contact JaneRoe for constants.")]
        public static string GetUrl([In]string sUrl)
        {
            switch (sUrl)
            {
                case "AutoResponderHelp":
                    return z_sFiddlerUrl + "help/AutoResponder.asp";

				case "FiltersHelp":
                    return z_sFiddlerUrl + "help/Filters.asp";

                case "HelpContents":
                    return z_sFiddlerUrl + "help/?ver=";

				case "REDIR":
					return "http://www.fiddler2.com/redir/?id=";

				case "VerCheck":
					return z_sFiddlerUrl + "updatecheck.asp?isBeta=";

				case "ShopAmazon":
					return "http://www.amazon.com/exec/obidos/redirect-home/YOUR_STORE_ID";

				default:
					return z_sFiddlerUrl;
            }
        }
		/// <summary>
		/// Check whether Fiddler should warn about WebProxyAutoConfig conflict
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LookForRuleConflicts()
		{
			// If conflict warnings are disabled or we're in QuietMode, do nothing
			if (!m_WarnAboutConflicts || m_QuietMode) return;

			// Oh my... try to see if WPAC is enabled...
			try
			{
				// The per-user file decides first. An explicit "=0" there returns before the
				// per-machine file is read. Matching is by plain substring, and read errors are
				// ignored.
				if (File.Exists(GetPath("PerUser-ISA-Config")))
				{
					string sCXG = File.ReadAllText(GetPath("PerUser-ISA-Config"));
					if (sCXG.Contains("EnableWebProxyAutoConfig=1"))
					{
						WarnAboutConflicts();
						return;
					}
					else if (sCXG.Contains("EnableWebProxyAutoConfig=0")) // No need to look elsewhere
					{ return;}
				}
				if (File.Exists(GetPath("PerMachine-ISA-Config")))
				{
					if (File.ReadAllText(GetPath("PerMachine-ISA-Config")).Contains("EnableWebProxyAutoConfig=1"))
					{
						WarnAboutConflicts();
					}
				}
			}
			catch (Exception) {}
		}//LookForRuleConflicts()

		#region ProcessManagement
		internal static void EnsureWPF()
		{
		}
		#endregion


		/// <summary>
		/// Parses the string sList, and fills slDecryptBypassList.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AssignList([In] string sList)
		{
			// Null or empty input clears the list to null, never to an empty array, so readers
			// only need a null check.
			if (String.IsNullOrEmpty(sList))
			{
				slDecryptBypassList = null;
			}
			else
			{
				// Splits on commas, semicolons and whitespace after lowercasing. " A.com; b.com "
				// gives ["a.com","b.com"], and whitespace-only input gives null.
				string[] arrList = sList.Trim().ToLower().Split(new char[] {',',';','\t',' ','\r','\n'}, StringSplitOptions.RemoveEmptyEntries);
				slDecryptBypassList = arrList.Length < 1 ? null : arrList;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WarnAboutConflicts()
		{
			DialogResult oDR;
			// Quiet mode counts as No: nothing is opened and the warning stays enabled.
			if (CONFIG.QuietMode)
			{
				oDR = DialogResult.No;
			}
			else
			{
				oDR = MessageBox.Show(
				   "Fiddler has detected that you may be running Microsoft Firewall client\n"+
				   "in Web Browser Automatic Configuration mode. This may cause\n"+
				   "Fiddler to detach from Internet Explorer unexpectedly.\n\nWould you "+
				   "like to learn more?\n\nTo disable this warning, click 'Cancel'.",
				   "Possible Conflict Detected",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Asterisk);
			}

			switch (oDR)
			{
				case DialogResult.Yes:
					Utilities.LaunchHyperlink(CONFIG.GetUrl("REDIR") + "ISA");
				break;
				// Only the in-memory flag is cleared, so LookForRuleConflicts stops warning for
				// the rest of this run.
				case DialogResult.Cancel: // Don't ask again
					m_WarnAboutConflicts = false;
				break;
				default:
				break;
			}
		}
		#region privates

		/// <summary>
		/// A GUID-derived seed means instances created close together do not share a time-based
		/// seed.
		/// </summary>
		static Random random = new Random(Guid.NewGuid().GetHashCode());
		/// <summary>
		/// -1 makes the first round-robin scan start at index 0.
		/// </summary>
		static int lastgetproxyindex = -1;
        public static bool bEnableIPv6;
        public static bool bForwardToGateway;
        internal static bool bIsViewOnly;
        internal static bool bRunningOnCLRv4;

        static bool m_AllowRemoteConnections;

        static bool m_ForceExclusivePort;
        static bool m_IgnoreServerErrors;
        static int m_iFiddlerListenPort;
        static int z_iReverseProxyForPort;
        static bool z_IsMicrosoftCorpMachine;
        internal static string[] slDecryptBypassList;
        static string m_sHostsThatBypassFiddler;
        static string z_sFiddlerUrl;
        static string z_sUserDataPath;
        static bool m_QuietMode;
        static bool m_WarnAboutConflicts;
        static bool z_bRevertToDefaultLayout;
        public static bool bResetCounterOnClear;
        public static SslProtocols oAcceptedClientHTTPSProtocols;
        public static SslProtocols oAcceptedServerHTTPSProtocols;
        /// <summary>
        /// Static initializer for CONFIG class.
        /// </summary>
        static CONFIG()
        {
        	#region Don't Touch
			bAttachOnBoot = true;												// If TRUE, attach to running browser processes on start, bringing them under management of Fiddler HTTP Debugging Proxy, if configured for "Attach on Boot")
			bAutoProxyLogon = false;
			bCaptureCONNECT = false;											// If TRUE, allow CONNECT method to proceed
			bCaptureFTP = false;												// If TRUE, allow collection of FTP data (will have to use local client to talk to local proxy...
			bCheckCompressionIntegrity = false;									// NYI: If TRUE, decompress responses to determine if data is intact. Otherwise, header-driven.
            bDebugCertificateGeneration = true;                                 // false pops a message box when a cert cannot be generated. For now, defaulting to true to report issues along the way.
			bEnableIPv6 = false;
			bForwardToGateway = true;
			bHideOnMinimize = false;
			bHookAllConnections = true;											// If TRUE, Fiddler proxies ALL network connections, even non-HTTP traffic
			bHookWithPAC = false;
			m_IgnoreServerErrors = false;										// If FALSE, requests to HTTPS domains with cert errors will FAIL.
			bIsViewOnly = false;
			bMapSocketToProcess = true;
			bMITM_HTTPS = false;
			// Non-interactive sessions, such as a service, start in quiet mode so no dialogs are
			// shown.
			m_QuietMode = !System.Environment.UserInteractive;					// Whether to show dialogs, popup messages and other modalities
			bReportHTTPErrors = true;
			bResetCounterOnClear = true;
			bReuseClientSockets = true;
			bReuseServerSockets = true;
			// CLR 2.0, which also hosts .NET 3.0 and 3.5, reports major version 2; CLR 4 reports
			// 4.
			bRunningOnCLRv4 = System.Environment.Version.Major > 3;
			bShowDefaultClientCertificateNeededPrompt = true;
			bStreamAudioVideo = true;											// If TRUE, will attempt to stream audio/video streams
			bUseAESForSAZ = false;
			bUseEventLogForExceptions = false;									// If TRUE, Fiddler will report certain types of exceptions to the Event Log
			bUseXceedDecompressForDeflate = true;								// If TRUE, Fiddler uses the Xceed RAW Zip library for Deflate decompression (only used by unit tests where .NET's Deflate implementation breaks)
			bUseXceedDecompressForGZIP = false;									// If TRUE, Fiddler uses the Xceed GZIP lib for GZIP deflate
			bUsingPortOverride = false;
			iHotkey = (int) Keys.F;
			iHotkeyMod = 3;
			iStartupCount = (uint) 0;
			m_AllowRemoteConnections = true;									// If TRUE, allow remote hosts to connect to Fiddler
			m_WarnAboutConflicts = true;
			m_iFiddlerListenPort = 8888;
			oAcceptedClientHTTPSProtocols = SslProtocols.Default |
			        #pragma warning disable 618
                    SslProtocols.Ssl2 | SslProtocols.Ssl3;
			        #pragma warning restore 618
			oAcceptedServerHTTPSProtocols = SslProtocols.Default;
			oHeaderEncoding = System.Text.Encoding.UTF8;
			// Set directly, not through ListenPort, and must agree with m_iFiddlerListenPort. The
			// setter rewrites only the port part of this string, so it must already hold a host.
			sFiddlerListenHostPort = "127.0.0.1:8888";
			DefaultEgressEndPoint = "";
			sHookConnectionNamed = "DefaultLAN";
			slDecryptBypassList = null;											// By default, no decrypt bypass list
			sMachineNameLowerCase = String.Empty;
			sMakeCertParamsEE =
						 "-pe -ss my -n \"CN={0}{1}\" -sky exchange -in {2} -is my -eku 1.3.6.1.5.5.7.3.1 -cy end -a sha1 -m 120";
			sMakeCertParamsRoot = 
						 "-r -ss my -n \"CN={0}{1}\" -sky signature -eku 1.3.6.1.5.5.7.3.1 -h 1 -cy authority -a sha1 -m 120";
			sMakeCertRootCN = "DO_NOT_TRUST_RendatorSpiderRoot";
			sMakeCertSubjectO = ", O=DO_NOT_TRUST, OU=Created by http://www.proxy-vendor.example";
			sReverseProxyHostname = "localhost";
			z_sFiddlerUrl = "http://www.proxy-vendor.example/";
			// GetPath("MyDocs") can show a notification from inside type initialization if the
			// folder lookup throws.
			z_sUserDataPath = GetPath("MyDocs") + "\\RendatorSpider\\";
        #endregion
        // ALL ELSE GOES HERE!
			try
			{
		        // If this network query throws, the catch also skips creating the Configuration
		        // folder, and sMachineNameLowerCase stays empty.
		        System.Net.NetworkInformation.IPGlobalProperties props = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
			    string sDomainName = props.DomainName;
				// A domain ending in "microsoft.com" in any letter case counts. An empty or
				// missing domain gives false.
				IsMicrosoftMachine = !String.IsNullOrEmpty(sDomainName) && sDomainName.EndsWith("microsoft.com", StringComparison.OrdinalIgnoreCase);
				sMachineNameLowerCase = props.HostName.ToLower();
				props =null;
				if (!Directory.Exists(fileFolder))
				{
					Directory.CreateDirectory(fileFolder);
				}
			}
			catch (Exception)
			{
				IsMicrosoftMachine = false;
			}

            // Must run last. It needs fileFolder and every default in place, and ListenPort from
            // the file relies on sFiddlerListenHostPort being set.
            LoadXml();
		}
        #endregion
	}
}
#pragma warning restore 1591
