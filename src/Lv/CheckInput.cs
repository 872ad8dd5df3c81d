namespace Lv
{
	public static class CheckInput
	{
		/// <summary>
		/// 能否按 int.Parse 解析为整数
		/// </summary>
		public static bool IsInt(string text)
		{
			int value;
			return int.TryParse(text, out value);
		}
	}
}
