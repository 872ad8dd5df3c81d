/*
 * Holds cache rules as plain data, each pairing a URL substring, a content substring and a minutes
 * count. The static list, switch and lock are shared by every user of the class; nothing here
 * applies the rules or takes the lock.
 */
using System.Collections.Generic;
namespace ProxyModule
{
	/// <summary>
	/// 页面缓存规则：网址包含 UrlMust 且内容包含 ContentMust 的页面缓存 CacheTime 分钟
	/// </summary>
	public class PageCache
	{
		public static List<PageCache> CacheList = new List<PageCache>();
		public static bool UseCache;
		public static object CacheWriteLock = new object();
		public string UrlMust;
		public string ContentMust;
		public int CacheTime;
		public PageCache(string urlMust, string contentMust, int cacheTime)
		{
			UrlMust = urlMust;
			ContentMust = contentMust;
			CacheTime = cacheTime;
		}
	}
}
