/*
 * Describes serialisable discount sales that can be filled from JSON or the inspector, each
 * pairing an original purchase reference with a replacement one. A sale is active when its debug
 * flag is set or every condition in m_conditions passes. Its popup also needs a popup index other
 * than -1 and every additional popup condition to pass. Its expiry is the earliest one among the
 * eligibility conditions that have an expiry.
 */
using UnityEngine;
using Newtonsoft.Json;
using ZalviZo;
using System;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class EventSaleData
{
    [JsonProperty]
    [SerializeField] private EventSale[] m_eventSales;

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class EventSale
    {
        [SerializeField] [JsonProperty] private bool m_debugForceOffer;
        [SerializeField] [JsonProperty] private string m_oldIAPReference;
        [SerializeField] [JsonProperty] private string m_newIAPReference;
        /// <summary>
        /// -1 marks a sale that never shows a popup; other values index the popup prefabs held by
        /// EventSaleManager.
        /// </summary>
        [SerializeField] [JsonProperty] private int m_popupIndexToShow;
        [SerializeField] [JsonProperty] private EligibilityCondition[] m_conditions;
        [SerializeField] [JsonProperty] private EligibilityCondition[] m_additionalPopupConditions;
        [SerializeField] [JsonProperty] private int m_popupPriority;

        public bool IsActive()
        {
            // The debug flag bypasses every eligibility condition, so the sale counts as active
            // even when conditions fail.
            if (m_debugForceOffer == true)
            {
                return true;
            }

            bool allConditionsValid = true;
            // Stops at the first failing condition; an empty array leaves the result true.
            foreach (var condition in m_conditions)
            {
                if (condition.GetIsValid() == false)
                {
                    allConditionsValid = false;
                    break;
                }
            }
            return allConditionsValid;
        }

        public bool ShouldShowPopup()
        {
            bool show = false;
            
            if (m_popupIndexToShow != -1)
            {
                if (IsActive())
                {
                    bool allPopupConditionsValid = true;
                    // Popup conditions are checked only once the sale is active; an empty array
                    // lets the popup show.
                    foreach (var condition in m_additionalPopupConditions)
                    {
                        if (condition.GetIsValid() == false)
                        {
                            allPopupConditionsValid = false;
                            break;
                        }
                    }
                    show = allPopupConditionsValid;
                }
            }

            return show;
        }

        public int GetPopupIndex()
        {
            return m_popupIndexToShow;
        }

        public int GetPopupPriority()
        {
            return m_popupPriority;
        }

        public DateTime? GetExpiryTime()
        {
            DateTime? expiry = new DateTime?();
            foreach (var condition in m_conditions)
            {
                if (condition.HasExpiry())
                {
                    DateTime candidate = condition.GetNextExpiry();
                    // Keeps the earliest candidate, e.g. expiries three hours and one hour away
                    // give the one-hour expiry; null is returned when no condition has an expiry.
                    if (expiry.HasValue == false || expiry.Value > candidate)
                    {
                        expiry = candidate;
                    }
                }
            }
            return expiry;
        }

        public string GetOriginalIAPReference()
        {
            return m_oldIAPReference;
        }

        public string GetNewIAPReference()
        {
            return m_newIAPReference;
        }
    }

    public EventSale[] GetAllEventSales()
    {
        return m_eventSales;
    }
}
