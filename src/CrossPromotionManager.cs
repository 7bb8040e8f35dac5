/*
 * Exposes the cross-promotion data given to SetUp, and once app configuration is ready it
 * registers a popup with the interruption system. Start waits for configuration, then passes
 * TryCrossPromote along with a delay taken from configuration or from the inspector default. The
 * getters only forward to the data, so SetUp must have run before any of them is called.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class CrossPromotionManager : ZalviZo.Singleton<CrossPromotionManager> {

    [SerializeField]
    private GameObject m_crossPromoPopup;

    [SerializeField]
    private string m_crossPromoDelayConfigString;

    [SerializeField]
    private int m_defaultDelay = 720;

    private CrossPromotionData m_crossPromoData;


    IEnumerator Start()
    {
        // Polls once per frame until configuration is initialised, because the delay lookup below
        // needs it.
        while (!AppConfiguration.Instance.Initialised)
        {
            yield return null;
        }
        if (AppConfiguration.Instance.ContainsConfigurationValue(m_crossPromoDelayConfigString))
        {
            int delay = AppConfiguration.Instance.GetConfigurationInteger(m_crossPromoDelayConfigString).Value ;
            InterruptionManager.Instance.RegisterInterruption(TryCrossPromote, 2, false, "CROSS_PROMOTE", delay);
        }
        else
        {
            InterruptionManager.Instance.RegisterInterruption(TryCrossPromote, 2, false, "CROSS_PROMOTE", m_defaultDelay);
        }
    }

    public void SetUp(CrossPromotionData data)
    {
        m_crossPromoData = data;
    }

    public CrossPromotionData.CrossPromotedGame GetCurrentlyPromotedGamePopup()
    {
        return m_crossPromoData.GetCurrentlyPromotedPopup();
    }
    public CrossPromotionData.CrossPromotedGame GetCurrentlyPromotedGameInMenu()
    {
        return m_crossPromoData.GetCurrentlyPromotedInMenu();
    }
	public CrossPromotionData.CrossPromotedGame[] GetAllGames()
	{
		return m_crossPromoData.GetAllGames();
	}

    /// <summary>
    /// Tells the interruption system whether a popup was shown. This is true only when a popup game
    /// resolves and a popup object is assigned.
    /// </summary>
    private bool TryCrossPromote()
    {
        bool shown = false;
        if (GetCurrentlyPromotedGamePopup() != null && m_crossPromoPopup != null)
        {
            shown = true;
            UIPopupManager.Instance.DisplayPopup(m_crossPromoPopup);
        }

        return shown;
    }


}
