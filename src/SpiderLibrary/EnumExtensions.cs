/*
 * Reads the DescriptionAttribute on the field named by the value. A value with no such field, like
 * an undefined number, gets null from GetField and falls back to ToString.
 */
using System;
using System.ComponentModel;
namespace SpiderLibrary
{
	public static class EnumExtensions
	{
		/// <summary>
		/// 枚举值的 Description 文本，没有时为名称
		/// </summary>
		public static string ToDescription(this Enum e)
		{
			var field = e.GetType().GetField(e.ToString());
			var attrs = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attrs != null && attrs.Length > 0 ? attrs[0].Description : e.ToString();
		}
	}
}
