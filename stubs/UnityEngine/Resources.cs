// Stands in for UnityEngine.Resources and ResourceRequest: loads the files of the output's Resources folder, cached by path.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		// The folder Load reads; the host or a test may point it elsewhere.
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, WeakReference<Object>> s_unloaded = new Dictionary<string, WeakReference<Object>>();

		public static Object Load(string path)
		{
			if (s_loaded.TryGetValue(path, out Object cached) && cached != null)
				return cached;
			if (s_unloaded.TryGetValue(path, out WeakReference<Object> weak) && weak.TryGetTarget(out cached) && cached != null)
				return s_loaded[path] = cached;
			string file = Path.Combine(Root, path);
			string name = Path.GetFileName(path);
			if (File.Exists(file + ".json"))
				return AssetJson.Read(new JArray(JObject.Parse(File.ReadAllText(file + ".json"))), a => s_loaded[path] = a)[0];
			foreach (string ext in new[] { ".txt", ".bytes", ".xml" })
				if (File.Exists(file + ext))
					return s_loaded[path] = new TextAsset(name, File.ReadAllBytes(file + ext));
			if (File.Exists(file + ".png"))
				return s_loaded[path] = new Texture2D(4, 4) { name = name };
			return null;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;

		public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));

		// Loaded assets stay the same objects while something still holds them.
		public static void UnloadUnusedAssets()
		{
			foreach (KeyValuePair<string, Object> kv in s_loaded)
				s_unloaded[kv.Key] = new WeakReference<Object>(kv.Value);
			s_loaded.Clear();
		}
	}

	public class ResourceRequest
	{
		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
		}

		public bool isDone => true;

		public Object asset { get; }
	}
}
