using UnityEngine;
using ZalviZo;

public static class AssetCatalogueUtils
{
	// A downloaded catalogue asset comes back with its texture registered, and the caller must
	// DeRegisterLoadAsTexture it. Otherwise, when asked, an image of that name in the loaded asset
	// bundles is decoded; that texture comes with no asset. Null when neither has it.
	public static Texture2D GetTextureFromCatalogue(string identifier, bool searchAssetBundles, out DownloadableAsset asset)
	{
		asset = Singleton<AssetVersionCatalogue>.Instance.GetAssetFromName(identifier);
		if (asset != null)
		{
			Texture2D texture = asset.RegisterLoadAsTexture();
			if (texture != null)
			{
				return texture;
			}
			asset = null;
		}

		if (searchAssetBundles)
		{
			TextAsset image = Singleton<AssetVersionCatalogue>.Instance.LoadFromAssetBundles<TextAsset>(identifier);
			if (image != null)
			{
				Texture2D texture = new Texture2D(4, 4);
				texture.LoadImage(image.bytes);
				return texture;
			}
		}
		return null;
	}
}
