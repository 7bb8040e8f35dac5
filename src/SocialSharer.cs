/*
 * Shares a texture as a PNG through the Android native share intent, and keeps a share camera
 * hidden until ActivateShareCamera is called.
 */
using ZalviZo;
using UnityEngine;
using Spitfire;
using System.Collections;
using System;
using System.IO;

public class SocialSharer : Singleton<SocialSharer>
{
    [SerializeField] private GameObject m_shareCameraGameObject;
    [SerializeField] private Diffusion m_diffusionPrefab;

    [SerializeField] [NamedText] string m_iosShareCaption;

    private bool m_shareCancelledOrError = false;
    private bool m_shareSucceeded = false;

	private static string s_tempFileName = "WordFlow_Puzzle.png";

	void Awake()
    {
        ActivateShareCamera(false);
    }

    public IEnumerator ShareImageCoroutine(Texture2D imageToShare, string caption, Action<bool> callback)
    {
        yield return new WaitForSeconds(0.2f);

        bool success = false;
		Action<bool> successCallback = (bool result) => { success = result; };

        if(imageToShare != null)
        {
			// The fixed file name means each share overwrites the previous image.
			string pathToImage = DataPathResolver.publicPersistentDataPath + "/" + s_tempFileName;
			byte[] imageBytes = imageToShare.EncodeToPNG();
			File.WriteAllBytes(pathToImage, imageBytes);

			ShareNativeAndroid(caption, pathToImage, successCallback);
			yield return null;
        }
		
        // Success is false when no image is given; otherwise it becomes true once the share intent
        // is launched, not when the user finishes sharing.
        callback(success);
    }

    public void ActivateShareCamera(bool active)
    {
        m_shareCameraGameObject.SetActive(active);
    }

    private void ShareNativeAndroid(string caption, string imagePath, Action<bool> successCallback)
    {
        DebugLog.Log("Sharing with native: " + caption + " " + imagePath);
        Prime31.EtceteraAndroid.shareImageWithNativeShareIntent(imagePath, caption);
        successCallback(true);
    }
}
