/*
 * Fills the hard-currency shop popup with one pack per coin purchase and handles its dismiss
 * button. Start first checks that IAP item data has arrived; if not, it closes the popup and shows
 * the connection error banner instead of building packs. Otherwise each CurrencyIAP gets an
 * instantiated pack that is set up and parented under the layout, the layout is repositioned and
 * analytics is told the popup opened.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

public class HardCurrencyPopup : MonoBehaviour
{
    [SerializeField]
    private UIPopUp m_popup;

    [SerializeField]
    private tk2dUIItem m_dismissButton;

    [SerializeField]
    private GameObject m_packPrefab;
    [SerializeField]
    private GameObject m_advertPrefab;
    [SerializeField]
    private Transform m_packTransformParent;
    [SerializeField]
    private GameObject m_loadingSpinHierarchy;
    [SerializeField]
    private float m_dismissDelay;
    [SerializeField]
    private GameObject m_popupToShowOnClose;

    /// <summary>
    /// Spawned pack objects, added in Start.
    /// </summary>
    private List<GameObject> m_objects = new List<GameObject>();

    void Start()
    {
        m_dismissButton.OnClick += DismissPopup;
        m_loadingSpinHierarchy.SetActive(false);

        if (!Singleton<IAPOffers>.Instance.HasReceivedItemData())
        {
            m_popup.DismissPopup();

            Singleton<ConnectionErrorMessageBanner>.Instance.ShowMessage();

            return;
        }

        List<CurrencyManager.CurrencyIAP> currencySet = Singleton<CurrencyManager>.Instance.GetAllCoinPurchases();

        foreach (CurrencyManager.CurrencyIAP iap in currencySet)
        {
            GameObject packObject = GameObject.Instantiate(m_packPrefab) as GameObject;
            packObject.GetComponent<HardCurrencyPack>().Setup(iap, this);
            // Packs are parented before RepositionChildren runs, so the layout controller can
            // place them.
            packObject.GetComponent<Transform>().parent = m_packTransformParent;
            m_objects.Add(packObject);
        }

        m_packTransformParent.GetComponent<LayoutController>().RepositionChildren();

        Singleton<AnalyticsInterface>.Instance.OnHardCurrencyPopup();
    }

    void DismissPopup()
    {
        m_popup.DismissPopup();

        if (m_popupToShowOnClose != null)
        {
            // The follow-up popup appears only when an incentivised video is available, or
            // whenever running in the editor.
            if (Singleton<AdManager>.Instance.GetIsIncentivisedVideoAvailable(0) || Application.isEditor)
            {
                Singleton<UIPopupManager>.Instance.DisplayPopup(m_popupToShowOnClose);
            }
        }
    }
}
