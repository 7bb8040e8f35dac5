// Stands in for UnityEngine.AssetBundle: a file {"assets":[...]} of assets in the asset JSON form, loaded all at once.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		List<Object> m_assets;

		public static AssetBundle LoadFromFile(string path)
		{
			try
			{
				return new AssetBundle { name = Path.GetFileName(path), m_assets = AssetJson.ReadBundle(File.ReadAllText(path)) };
			}
			catch (Exception)
			{
				// Any read or parse failure gives null here with nothing logged, while Unity logs
				// an error when it cannot load a bundle.
				return null;
			}
		}

		public Object[] LoadAllAssets(Type type) => m_assets.FindAll(type.IsInstanceOfType).ToArray();

		public bool Contains(string name) => LoadAsset(name) != null;

		public Object LoadAsset(string name) => m_assets.Find(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));

		public T LoadAsset<T>(string name) where T : Object => (T)m_assets.Find(a => a is T && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_assets)
					DestroyImmediate(asset);
			m_assets.Clear();
		}
	}
}
