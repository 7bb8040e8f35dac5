/*
 * Puts the image for a Facebook id, fetched through the shared downloaded-texture cache, onto a
 * mesh renderer's material. SetUp registers this object as a receiver keyed by id and size, the
 * cache answers through ReceiveTexture, and the registration is dropped when the id or size
 * changes or the object is destroyed.
 */
using ZalviZo;
using UnityEngine;

public class FacebookTextureQuadController : MonoBehaviour, DownloadedTextureCache.TextureImageReceiver
{
    [SerializeField] private int m_textureSize = 256;
    [SerializeField] private MeshRenderer m_renderer = null;

    private string m_facebookId;
    private Texture2D m_texture;

    public void SetUp(string facebookId)
    {
        if (m_facebookId != facebookId)
        {
            // Must run before the fields change, because deregistration is keyed by the old id and
            // size.
            UnregisterTexture();

            m_facebookId = facebookId;
            Singleton<DownloadedTextureCache>.Instance.RequestTexture(m_facebookId, m_textureSize, this);
        }
    }

    public void SetUp(string facebookId, int textureSize)
    {
        if (m_facebookId != facebookId || m_textureSize != textureSize)
        {
            UnregisterTexture();

            m_facebookId = facebookId;
            m_textureSize = textureSize;
            Singleton<DownloadedTextureCache>.Instance.RequestTexture(m_facebookId, m_textureSize, this);
        }
    }

    public void ReceiveTexture(bool success, string imageName, Texture2D texture)
    {
        // A failed download leaves the current texture in place.
        if (success)
        {
            m_texture = texture;
            m_renderer.material.mainTexture = m_texture;
        }
    }

    public void UnregisterTexture()
    {
        if (m_facebookId != null && Singleton<DownloadedTextureCache>.Instance != null)
        {
            Singleton<DownloadedTextureCache>.Instance.DeregisterTexture(m_facebookId, m_textureSize, this);
        }
    }

    private void OnDestroy()
    {
        UnregisterTexture();
    }
}
