/*
 * Picks which discount sale to advertise and shows its popup through the interruption system.
 * Start waits for app configuration, then registers CheckForEventSaleShowPopup with a minimum
 * spacing read from config or taken from the default. SetUpWithData must be called with sale data
 * before any check runs, since GetPrioritySale and GetEventSaleFor read that data directly.
 * GetPrioritySale also stores its winner in CurrentPrioritySale, which the offer popup reads when
 * it opens.
 */
using UnityEngine;
using System.Collections;
using Spitfire;
using ZalviZo;

public class EventSaleManager : Singleton<EventSaleManager>
{
	[SerializeField] private GameObject[] m_eventPopupsToShow;
    [SerializeField] private string m_minTimeConfigKey;

    [SerializeField] private int m_defaultMinTimeBetweenShowMinutes = 60 * 6;

    public EventSaleData.EventSale CurrentPrioritySale { private set; get; }

    private EventSaleData m_eventSaleData;

    IEnumerator Start()
    {
        while(Singleton<AppConfiguration>.Instance.Initialised == false)
        {
            yield return null;
        }

        // Uses the configured integer when the key exists, otherwise the default of 60*6 = 360.
        if(Singleton<AppConfiguration>.Instance.ContainsConfigurationValue(m_minTimeConfigKey) == true)
        {
            int minTimeShow = Singleton<AppConfiguration>.Instance.GetConfigurationInteger(m_minTimeConfigKey).Value;
            Singleton<InterruptionManager>.Instance.RegisterInterruption(CheckForEventSaleShowPopup, 0, false, "EVENT_SALE", minTimeShow);
        }
        else
        {
            Singleton<InterruptionManager>.Instance.RegisterInterruption(CheckForEventSaleShowPopup, 0, false, "EVENT_SALE", m_defaultMinTimeBetweenShowMinutes);
        }
    }

	public void SetUpWithData(EventSaleData esd)
    {
        m_eventSaleData = esd;
    }

    public bool CheckForEventSaleShowPopup()
    {
        EventSaleData.EventSale sale = GetPrioritySale();
        if (sale != null)
        {
            // A popup index past the end of the popup array shows nothing and returns false, the
            // same as when no sale qualifies.
            if (sale.GetPopupIndex() < m_eventPopupsToShow.Length)
            {
                GameObject eventPopup = m_eventPopupsToShow[sale.GetPopupIndex()];
                Singleton<UIPopupManager>.Instance.DisplayPopup(eventPopup);
                // The shown state is written to save data and saved before analytics is told about
                // the offer.
                Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetEventOfferShown();
                Singleton<SaveDataManager>.Instance.Save();
                Singleton<AnalyticsInterface>.Instance.OnIAPDiscountOfferShown(sale);
                return true;
            }
        }
        return false;
    }

    public EventSaleData.EventSale GetPrioritySale()
    {
        CurrentPrioritySale = null;
        foreach (var eventSale in m_eventSaleData.GetAllEventSales())
        {
            if (eventSale.ShouldShowPopup())
            {
                // Strict greater-than keeps the earlier sale on equal priority, e.g. priorities 2,
                // 5, 5 select the first 5; a sale whose new reference resolves to no offer is
                // skipped and the previous winner stays.
                if(CurrentPrioritySale == null || eventSale.GetPopupPriority() > CurrentPrioritySale.GetPopupPriority())
                {
                    var iapInfo = Singleton<IAPOffers>.Instance.OfferForUniqueID(eventSale.GetNewIAPReference());
                    if (iapInfo != null)
                    {
                        CurrentPrioritySale = eventSale;
                    }
                }
            }
        }
        return CurrentPrioritySale;
    }

    public EventSaleData.EventSale GetEventSaleFor(string originalIAPReference)
    {
        foreach(var sale in m_eventSaleData.GetAllEventSales())
        {
            // Returns the first active sale for that original reference, ignoring popup conditions
            // and priority.
            if(sale.IsActive() && sale.GetOriginalIAPReference() == originalIAPReference)
            {
                return sale;
            }
        }
        return null;
    }
}
