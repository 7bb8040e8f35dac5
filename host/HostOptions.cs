// What build of the game the host starts: data folder, debug menu, store and platform, the phone's language.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public class HostOptions
	{
		public string DataDir = "data";
		public bool Debug;
		public string Store = "googleplay";
		public string Platform = "android";
		public SystemLanguage Language = SystemLanguage.English;

		// --data DIR, --debug, --store googleplay|amazon, --platform android|webgl, --language English|French|...
		public static HostOptions Parse(string[] args)
		{
			HostOptions options = new HostOptions();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data":
						// Each value-taking option consumes the following argument through ++i; if
						// it is the last argument, the index runs past the array and the exception
						// reaches Program, which prints usage and returns 2.
						options.DataDir = args[++i];
						break;
					case "--debug":
						options.Debug = true;
						break;
					case "--store":
						options.Store = OneOf(args[++i], "googleplay", "amazon");
						break;
					case "--platform":
						options.Platform = OneOf(args[++i], "android", "webgl");
						break;
					case "--language":
						// Matching ignores case, so "french" gives SystemLanguage.French; an
						// unknown name throws.
						options.Language = Enum.Parse<SystemLanguage>(args[++i], true);
						break;
					default:
						throw new ArgumentException("unknown option " + args[i]);
				}
			}
			// Resolved against the current directory, so the default "data" becomes an absolute
			// path that Program joins with the server's state file.
			options.DataDir = Path.GetFullPath(options.DataDir);
			return options;
		}

		private static string OneOf(string value, params string[] allowed)
		{
			// The comparison is exact and case-sensitive, so "Amazon" is rejected.
			if (Array.IndexOf(allowed, value) < 0)
			{
				throw new ArgumentException(value + " is not one of " + string.Join(", ", allowed));
			}
			return value;
		}
	}
}
