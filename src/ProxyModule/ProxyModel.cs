/*
 * Holds one proxy record with XML round-tripping and validation. ToXmlElement writes each field as
 * an attribute of a Proxy element and Load parses them back. Validate hands the record to
 * ValidateProxyHelper, which sets valiStatus in place.
 */
using System;
using System.Xml;
using Fiddler;
namespace ProxyModule
{
	public class ProxyModel
	{
		public ProxyType Type;
		public string IP;
		public int Port;
		public string UserName;
		public string PassWord;
		public string Domain;
		public ProxyFrom isLVProxy;
		public ValidataStatus valiStatus;

		public static string GetProxyStr(ProxyModel p)
		{
			return p.IP + ":" + p.Port;
		}
		/// <summary>
		/// 用设置中的验证网址、返回字符串和超时验证本代理
		/// </summary>
		public void Validate()
		{
			ValidateProxyHelper.Validate(this, GetProxyStr(this), CONFIG.ValidateProxyUrl, CONFIG.ValidateProxy2RetrunString, CONFIG.ValidateTimeOut);
		}
		public void Load(XmlElement node)
		{
			// A missing attribute reads as an empty string, so Enum.Parse and int.Parse throw on
			// absent Type, Port, From or Status.
			Type = (ProxyType)Enum.Parse(typeof(ProxyType), node.GetAttribute("Type"));
			IP = node.GetAttribute("IP");
			Port = int.Parse(node.GetAttribute("Port"));
			UserName = Attr(node, "UserName");
			PassWord = Attr(node, "PassWord");
			Domain = Attr(node, "Domain");
			isLVProxy = (ProxyFrom)Enum.Parse(typeof(ProxyFrom), node.GetAttribute("From"));
			// A Validating status saved mid-check loads back as Validating.
			valiStatus = (ValidataStatus)Enum.Parse(typeof(ValidataStatus), node.GetAttribute("Status"));
		}
		public XmlElement ToXmlElement()
		{
			// The element belongs to a new throwaway XmlDocument, so another document must
			// ImportNode it before appending.
			XmlElement node = new XmlDocument().CreateElement("Proxy");
			node.SetAttribute("Type", Type.ToString());
			node.SetAttribute("IP", IP);
			node.SetAttribute("Port", Port.ToString());
			// 未设置(null)的字段不写，读回时仍为 null
			if (UserName != null) node.SetAttribute("UserName", UserName);
			if (PassWord != null) node.SetAttribute("PassWord", PassWord);
			if (Domain != null) node.SetAttribute("Domain", Domain);
			node.SetAttribute("From", isLVProxy.ToString());
			node.SetAttribute("Status", valiStatus.ToString());
			return node;
		}
		static string Attr(XmlElement node, string name)
		{
			// Separates absent from empty: an empty UserName is written and read back as empty, a
			// null one stays null.
			return node.HasAttribute(name) ? node.GetAttribute(name) : null;
		}
	}
}
