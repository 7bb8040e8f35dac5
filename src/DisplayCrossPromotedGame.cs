/*
 * Displays a cross-promoted game's icon, large and banner images, and opens its store page when
 * pressed. On enable it fetches the popup or menu game from CrossPromotionManager; in Manual mode
 * it keeps whatever SetGame supplied. Refresh then shows or hides the hierarchy and loads textures
 * through ResourcesTextureCache. Each loaded texture is kept in a field so UnloadImages can
 * release it on disable or before the next load.
 */
using UnityEngine;

public class DisplayCrossPromotedGame : MonoBehaviour {

    public enum TypeToShow
    {
        Popup,
        Menu,
        Manual
    }
    [SerializeField]
    private GameObject m_activateHierarchy;

    [SerializeField]
    private TypeToShow m_typeToShow;

    [SerializeField]
    private Renderer m_iconRenderer;

    [SerializeField]
    private Renderer m_largeRenderer;

    [SerializeField]
    private Renderer m_bannerRenderer;

    [SerializeField]
    private tk2dUIItem m_pressItem;


    private CrossPromotionData.CrossPromotedGame m_gameToShow;
    private ResourcesTextureCache.LoadedTextureAsset m_iconImage;
    private ResourcesTextureCache.LoadedTextureAsset m_largeImage;
    private ResourcesTextureCache.LoadedTextureAsset m_bannerImage;
    private void Awake()
    {
        m_pressItem.OnClick += OnClick;
    }

    void OnEnable()
    {
        // Manual has no case here, so m_gameToShow keeps its last value from SetGame.
        switch (m_typeToShow)
        {
            case TypeToShow.Menu:
                m_gameToShow = ZalviZo.Singleton<CrossPromotionManager>.Instance.GetCurrentlyPromotedGameInMenu();
                break;
            case TypeToShow.Popup:
                m_gameToShow = ZalviZo.Singleton<CrossPromotionManager>.Instance.GetCurrentlyPromotedGamePopup();
                break;
        }
        Refresh();
    }

    void OnDisable()
    {
        UnloadImages();
    }

    public void SetGame(CrossPromotionData.CrossPromotedGame game)
    {
        m_gameToShow = game;
        Refresh();
    }
    private void UnloadImages()
    {
        // When no cache instance exists, nothing is released and the fields keep their assets.
        if (ResourcesTextureCache.Instance != null)
        {
            if (m_iconImage != null)
            {
                ResourcesTextureCache.Instance.UnloadTexture(m_iconImage);
                m_iconImage = null;
            }
            if (m_bannerImage != null)
            {
                ResourcesTextureCache.Instance.UnloadTexture(m_bannerImage);
                m_bannerImage = null;
            }
            if (m_largeImage != null)
            {
                ResourcesTextureCache.Instance.UnloadTexture(m_largeImage);
                m_largeImage = null;
            }
        }
    }

    private void OnClick()
    {
        //display the link to show people.
        if (m_gameToShow != null)
        {
            Application.OpenURL(m_gameToShow.GetStoreLink());
        }
    }

    private ResourcesTextureCache.LoadedTextureAsset UpdateImage(Renderer r, string imageRef)
    {
        ResourcesTextureCache.LoadedTextureAsset image = null;
        // A missing renderer skips the slot, while a missing name or a failed load hides the
        // renderer. The asset is returned even when its texture is null, so it is still unloaded
        // later.
        if (r != null && !string.IsNullOrEmpty(imageRef))
        {
            image = ResourcesTextureCache.Instance.LoadTexture(imageRef, true);
            if (image != null && image.m_texture != null)
            {
                // Clamp stops edge texels from wrapping around to the opposite side when the image
                // is sampled at its borders.
                image.m_texture.wrapMode = TextureWrapMode.Clamp;
                RendererUtils.SafeSwitchTexture(r, image.m_texture);
            }
            else
            {
                r.enabled = false;
            }
        }
        else if(r != null){
            r.enabled = false;
        }
        return image;
    }

    private void Refresh()
    {
        if(m_gameToShow != null)
        {
            m_activateHierarchy.SetActive(true);
            // Releases textures from an earlier Refresh before the fields below are overwritten
            // with new loads.
            UnloadImages();

            //display banner image.

            m_bannerImage = UpdateImage(m_bannerRenderer, m_gameToShow.m_bannerIconName);
            m_iconImage = UpdateImage(m_iconRenderer, m_gameToShow.m_standardIconName);
            m_largeImage = UpdateImage(m_largeRenderer, m_gameToShow.m_largeIconName);
        }
        else
        {
            m_activateHierarchy.SetActive(false);
        }
    }
}
