/*
 * Points materials at textures pulled from the asset catalogue by identifier, and reapplies them
 * whenever the catalogue reports new data or the app resumes from pause. The map keeps the
 * downloaded asset currently backing each identifier, so that asset's texture registration can be
 * released when it is replaced.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

public class MaterialTextureReplacement : MonoBehaviour 
{
	[System.Serializable]  
	public class MaterialReference  
	{
		public string Identifier;
		public Material Mat;
	}
	
	[SerializeField] List<MaterialReference> m_materialRefs;
	Dictionary<string, DownloadableAsset> m_downloadedAssetTextureMap;

	void Awake()
	{
		// Created before the first Refresh, which reads it.
		m_downloadedAssetTextureMap = new Dictionary<string, DownloadableAsset>();

		Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += Refresh;
		Refresh();
	}
	
	void OnDestroy()
	{
		if(!Singleton<AssetVersionCatalogue>.Instance.Null())
		{
			Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData -= Refresh;
		}
	}
	
	void OnApplicationPause(bool paused)
	{
		if(!paused)
		{
			Refresh();
		}
	}
	
	void Refresh()
	{
		foreach(MaterialReference matRef in m_materialRefs)
		{
			DownloadableAsset asset = null;
			Texture2D downloadTexture = AssetCatalogueUtils.GetTextureFromCatalogue(matRef.Identifier, true, out asset);
			if(downloadTexture != null)
			{
				matRef.Mat.mainTexture = downloadTexture;

				DownloadableAsset oldAsset = null;
				// Releases the previous asset before recording the new one; the Remove also keeps
				// the Add below from hitting an existing key.
				if(m_downloadedAssetTextureMap.TryGetValue(matRef.Identifier, out oldAsset))
				{
					oldAsset.DeRegisterLoadAsTexture();
					m_downloadedAssetTextureMap.Remove(matRef.Identifier);
				}
			
				if(asset != null)
				{
					m_downloadedAssetTextureMap.Add(matRef.Identifier, asset);
				}
			}
		}
	}
}
