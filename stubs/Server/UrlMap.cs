// The stand-ins' URL map: points the hosts the game names at the loopback stand-in server.
using System.Collections.Generic;

namespace Server
{
	public static class UrlMap
	{
		static readonly Dictionary<string, string> s_map = new Dictionary<string, string>();

		public static void Set(string prefix, string target)
		{
			lock (s_map) s_map[prefix] = target;
		}

		public static void Clear()
		{
			lock (s_map) s_map.Clear();
		}

		// The longest mapped prefix of the URL is replaced by its target; other URLs stay as they are.
		public static string Resolve(string url)
		{
			string best = null;
			lock (s_map)
			{
				foreach (string prefix in s_map.Keys)
					if (url.StartsWith(prefix) && (best == null || prefix.Length > best.Length))
						best = prefix;
				return best == null ? url : s_map[best] + url.Substring(best.Length);
			}
		}
	}
}
