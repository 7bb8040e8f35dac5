/*
 * Gives a renderer its own material copy before changing its main texture.
 */
using UnityEngine;

public class RendererUtils
{
	public static void SafeSwitchTexture(Renderer r, Texture2D tex)
	{
		r.sharedMaterial = MonoBehaviour.Instantiate(r.sharedMaterial) as Material;
		r.sharedMaterial.mainTexture = tex;
	}
}
