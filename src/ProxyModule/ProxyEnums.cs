/*
 * Declares the proxy enums. ProxyModel saves the names of the first three as XML text and parses
 * them back, so renaming such a member breaks reading saved files; the Description texts are what
 * ToDescription shows.
 */
using System.ComponentModel;
namespace ProxyModule
{
	/// <summary>
	/// 代理类型，顺序与编辑窗口下拉框一致
	/// </summary>
	public enum ProxyType
	{
		[Description("HTTP")] HTTP,
		[Description("SOCKS4")] SOCKS4,
		[Description("SOCKS5")] SOCKS5,
		[Description("HTTPS")] HTTPS
	}
	/// <summary>
	/// 代理来源：api 导入或手动添加；dorvavik 代理服务器获取；lewell 不保存
	/// </summary>
	public enum ProxyFrom
	{
		api,
		lewell,
		dorvavik
	}
	public enum ValidataStatus
	{
		[Description("未验证")] None,
		[Description("验证中")] Validating,
		[Description("可用")] Accept,
		[Description("不可用")] Reject
	}
	public enum ProxyAddEditType
	{
		ADD,
		EDIT
	}
}
