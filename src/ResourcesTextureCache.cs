/*
 * Reference-counted cache of textures decoded from image bytes stored as text assets and shared by
 * name. LoadTexture returns an existing entry with its count raised, or builds a new one. It reads
 * from asset bundles and falls back to Resources, either at once or through LoadAsync, which fills
 * a placeholder later. UnloadTexture lowers the count and destroys the texture at zero.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using ZalviZo;

public class ResourcesTextureCache : Singleton<ResourcesTextureCache> {
	public class LoadedTextureAsset
	{
		public int m_count;
		public Texture2D m_texture;
		public bool m_asyncFetchInProgress;
		public string m_name;
	}

	private int m_numberOfLoadingTexturesAsync = 0;
	private List<LoadedTextureAsset> m_loadedTextures = new List<LoadedTextureAsset>();
	
	public LoadedTextureAsset LoadTexture(string texName, bool allowAsync = false) {
		foreach(LoadedTextureAsset lta in m_loadedTextures)
		{
			if(lta.m_name == texName)
			{
				lta.m_count++;
				return lta;
			}
		}
		
		LoadedTextureAsset retVal = new LoadedTextureAsset();
		retVal.m_count = 1;
		retVal.m_name = texName;
		
		try {
			TextAsset t = Singleton<AssetVersionCatalogue>.Instance.LoadFromAssetBundles<TextAsset>(Path.GetFileName(texName));

			// The 4x4 placeholder is cached now, so callers asking again before the fetch ends
			// share it and can watch m_asyncFetchInProgress.
			if(t == null && allowAsync)
			{
				retVal.m_texture = new Texture2D(4, 4);
				retVal.m_asyncFetchInProgress = true;
				StartCoroutine(LoadAsync(retVal, texName));
			}
			else
			{	
				//load from resources
				if(t == null)
					t = (TextAsset)Resources.Load(texName);
				
				retVal.m_texture = new Texture2D(4, 4);
				// LoadImage resizes the texture to the decoded image's dimensions.
				retVal.m_texture.LoadImage(t.bytes);
				t = null;
			}
			
			m_loadedTextures.Add(retVal);
			
			Resources.UnloadUnusedAssets();
		}
		catch (System.Exception e) {
			Debug.Log(texName + " not found! " + e);
		}
		
		return retVal;
	}
	
	IEnumerator LoadAsync(LoadedTextureAsset lta, string filename)
	{
		// Waits while more than one fetch runs, so at most two proceed at once.
		while(m_numberOfLoadingTexturesAsync > 1)
		{
			yield return null;
		}
		
		m_numberOfLoadingTexturesAsync++;
		
		ResourceRequest rq = Resources.LoadAsync(filename);
		while(!rq.isDone)
		{
			yield return null;
		}
		
		if(rq.asset != null && lta != null && lta.m_texture != null)
		{
			lta.m_texture.LoadImage(((TextAsset)rq.asset).bytes);
		}

		if(lta != null)
		{
			lta.m_asyncFetchInProgress = false;
		}
		
		m_numberOfLoadingTexturesAsync--;
	}

	public void UnloadTexture(LoadedTextureAsset lta) {
		lta.m_count--;
		
		if(lta.m_count <= 0)
		{
			Destroy(lta.m_texture);
			m_loadedTextures.Remove(lta);
		}
	}
}
