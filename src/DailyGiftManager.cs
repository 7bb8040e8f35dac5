/*
 * Picks, shows and pays out the daily gift, with the day boundary at 08:00 local time. Gift and
 * rule data arrive through Load. GetAndLockGift scores the rule groups, picks a random top gift
 * and fixes its reward values in a LockedInGift. The popup hands that gift back to ClaimGift,
 * which records it, saves and reports it. TryShowDailyGift is registered as an interruption and
 * opens the popup once the next gift time, derived from the last claim time, has passed. The
 * Is...Active queries read only the most recent claim to tell whether its timed bonus is still
 * running.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;
using ZalviZo;

public class DailyGiftManager : Singleton<DailyGiftManager>
{
    /// <summary>
    /// OfferReceivedXDaysAgoIs compares these values as integers, so reordering members changes
    /// which configured conditions match.
    /// </summary>
    public enum GiftRewardType
    {
        Coins,
        CoinBonusFromPurchase,
        HintCostLower,
        ThemeCostLower,
        FreeTheme
    }

    /// <summary>
    /// Holds the reward parameters for one gift, and only the fields that the gift type uses
    /// matter. The multiplier is a plain factor where 1.0 means no change, so 1.5 reads as a 50
    /// percent increase.
    /// </summary>
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class DailyGiftRewardInfo
    {
        [JsonProperty][SerializeField]public int m_coinValue = 0;
        [JsonProperty][SerializeField]public float m_nomalisedMultiplierPercentFloat = 0;
        [JsonProperty][SerializeField]public int m_durationSeconds = 0;
        [JsonProperty][SerializeField]public string m_hintProductId;
        [JsonProperty][SerializeField]public string m_coinMultiplierProductIdPostFix;
        [JsonProperty][SerializeField]public string m_coinRewardProductId;

        /// <summary>
        /// Looks up the localised text for the key and fills its placeholders by type. Bonus and
        /// hint gifts get {0} as the percent change and {1} as the duration in hours. Coin gifts
        /// get {0} as the coin count. Other types return the text unformatted. For example, a
        /// multiplier of 1.5 with 7200 seconds gives 50 and 2.
        /// </summary>
        public string Tokenise(string dailyGift, GiftRewardType giftRewardType)
        {
            string value = LanguageProvider.Instance.GetNamedTextImmediate(dailyGift);

            // RoundToInt rounds to the nearest hour, so 5400 seconds becomes 2; the whole hours
            // are then kept in a float.
            float hoursForText = Mathf.RoundToInt(m_durationSeconds / 3600.0f);

            switch (giftRewardType)
            {
                case GiftRewardType.CoinBonusFromPurchase:
                    value = string.Format(value, ((m_nomalisedMultiplierPercentFloat - 1) * 100.0f), hoursForText);
                    break;

                case GiftRewardType.Coins:
                    value = string.Format(value, m_coinValue);
                    break;

                case GiftRewardType.HintCostLower:
                    value = string.Format(value, ((m_nomalisedMultiplierPercentFloat - 1) * 100.0f), hoursForText);
                    break;

                default:
                    break;
            }

            return value;
        }
    }

    /// <summary>
    /// A configured gift. m_identifier ties it to the selection rule groups, and its reward info is
    /// resolved from eligibility conditions only when the gift is locked.
    /// </summary>
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class DailyGift
    {
        [JsonProperty][SerializeField]public GiftRewardType m_giftType;
        [JsonProperty][SerializeField]string m_namedTextDescription;
        [JsonProperty][SerializeField]public string m_identifier;
        [JsonProperty][SerializeField]public EligibilityConclusionGiftRewardInfo m_giftRewardInfo;

        public string GetNamedText()
        {
            return m_namedTextDescription;
        }
    }

    /// <summary>
    /// When all its conditions hold, the rule adds m_pointsToAdd to the group named by
    /// m_identifierToAddTo, which is matched against DailyGift.m_identifier.
    /// </summary>
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class DailyGiftSelectionRule
    {
        [SerializeField, JsonProperty]public string m_identifierToAddTo;
        [JsonProperty][SerializeField]public int m_pointsToAdd;
        [SerializeField, JsonProperty]public EligibilityCondition[] m_eligibilityConditions;
    }

    /// <summary>
    /// A chosen gift with its reward info already resolved, so claiming and the later Is...Active
    /// checks use the values picked at lock time. It is given to ClaimDailyGift on the save model
    /// and read back through GetDailyGiftClaimedXTimesAgo.
    /// </summary>
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class LockedInGift
    {
        [JsonProperty][SerializeField]public GiftRewardType m_giftType;
        [JsonProperty][SerializeField]public DailyGiftRewardInfo m_rewardInfo;
        [JsonProperty][SerializeField]string m_namedTextDescription;

        /// <summary>
        /// The parameterless constructor lets Newtonsoft.Json create an instance before filling the
        /// opted-in fields.
        /// </summary>
        public LockedInGift()
        {
        }

        public LockedInGift(DailyGift dg)
        {
            m_giftType = dg.m_giftType;
            // GetValue evaluates the eligibility conditions now, so the reward reflects the
            // player's state at lock time.
            m_rewardInfo = dg.m_giftRewardInfo.GetValue();
            m_namedTextDescription = dg.GetNamedText();
        }

        public float GetMultiplier()
        {
            return m_rewardInfo.m_nomalisedMultiplierPercentFloat;
        }

        /// <summary>
        /// Turns the factor into a signed percent: 1.5 gives "+50%", 0.5 gives "-50%" with the
        /// minus coming from the number itself, and 1.0 gives "+0%".
        /// </summary>
        public string GetMultiplierAsPercentageString()
        {
            string result = string.Empty;

            float multiplier = m_rewardInfo.m_nomalisedMultiplierPercentFloat;
            if (multiplier >= 1.0f)
            {
                result = "+";
            }
            result = result + (multiplier - 1) * 100.0f + "%";

            return result;
        }

        public string GetNamedText()
        {
            return m_namedTextDescription;
        }
    }

    /// <summary>
    /// Root of the loaded configuration: the candidate gifts and the scoring rules that choose
    /// among them.
    /// </summary>
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class DailyGiftDataStructure
    {
        [SerializeField, JsonProperty]public List<DailyGift> m_dailyGiftList = new List<DailyGift>();
        [JsonProperty][SerializeField]public List<DailyGiftSelectionRule> m_ruleList = new List<DailyGiftSelectionRule>();
    }

    [SerializeField]
    GameObject m_dailyGiftPopup;
    [SerializeField]
    string m_namedTextDailyGiftTitle;
    [SerializeField]
    string m_namedTextDailyGiftOffsetBy12Title;
    [SerializeField]
    string m_namedTextDailyGiftBody;
    [SerializeField]
    string m_namedTextDailyGiftOffsetBy12Body;
    /// <summary>
    /// When set, a gift is always available and the one-hour wait after first boot is skipped.
    /// </summary>
    [SerializeField]
    bool m_endlessGifts = false; // we want more gifts! :D

    /// <summary>
    /// Starts empty, so queries made before Load see empty lists rather than null.
    /// </summary>
    DailyGiftDataStructure m_allData = new DailyGiftDataStructure();

    /// <summary>
    /// True once the next gift time has passed; m_endlessGifts makes it true at all times.
    /// </summary>
    public bool IsDailyGiftAvailable()
    {
        return GetTimeForNextGift() < DateTime.UtcNow || m_endlessGifts;
    }

    /// <summary>
    /// Replaces the whole configuration; nothing is merged with earlier data.
    /// </summary>
    public void Load(DailyGiftDataStructure allData)
    {
        m_allData = allData;
    }

    /// <summary>
    /// OnDisable removes this same delegate, so the debug button is registered only while the
    /// manager is enabled.
    /// </summary>
    void OnEnable()
    {
        DebugPanel.Instance.RegisterCallback(DailyGiftDebugMenu);
    }

    void Awake()
    {
        // Registers TryShowDailyGift with the interruption system; its bool result reports whether
        // the popup was opened.
        InterruptionManager.Instance.RegisterInterruption(TryShowDailyGift, 1);
    }

    void DailyGiftDebugMenu()
    {
        if (GUILayout.Button("Trigger Daily Reward"))
        {
            DebugForceShowDailyGift();
        }
    }

    void OnDisable()
    {
        DebugPanel.Instance.DeRegisterCallback(DailyGiftDebugMenu);
    }

    /// <summary>
    /// On pause, schedules a local notification 2 minutes after the next gift time. It does so only
    /// when save data is loaded and that gift time lies more than 2 hours after first boot. Nothing
    /// is scheduled on resume.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // 2hours delay to avoid the player bashing the app everyday.
        bool shouldScheduleNotification = SaveDataManager.Instance.IsLoaded() && 
            GetTimeForNextGift() > (SaveDataManager.Instance.GetSaveDataModel().GetFirstBootTime() + TimeSpan.FromHours(2.0));
        
        if (pause && shouldScheduleNotification)
        {
            string title = LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextDailyGiftTitle);
            string body = LanguageProvider.Instance.GetNamedTextImmediate(m_namedTextDailyGiftBody);
            LocalNotificationScheduler.Instance.ScheduleNotification(GetTimeForNextGift() + TimeSpan.FromMinutes(2), title, body);
        }
    }

    /// <summary>
    /// Opens the gift popup only when all of these hold: the system is initialised, first boot was
    /// over an hour ago (or endless gifts are on), gifts are configured, a gift is due, and no
    /// other popup is showing. Returns whether it opened one.
    /// </summary>
    public bool TryShowDailyGift()
    {
        bool popupShown = false;

        if (SystemLoader.Instance.IsInitialised())
        {
            if (SaveDataManager.Instance.GetSaveDataModel().GetFirstBootTime() < (DateTime.UtcNow - TimeSpan.FromHours(1.0)) || m_endlessGifts)
            {

                if(m_allData.m_dailyGiftList != null && m_allData.m_dailyGiftList.Count > 0)
                {
                    if (IsDailyGiftAvailable() && !UIPopupManager.Instance.IsCurrentlyShowingPopup)
                    {
                        popupShown = true;

                        UIPopupManager.Instance.DisplayPopup(m_dailyGiftPopup);
                    }
                }
            }
        }
        return popupShown;
    }

    /// <summary>
    /// Needs only an initialised system and skips the day and first-boot checks, then closes the
    /// debug panel.
    /// </summary>
    void DebugForceShowDailyGift()
    {
        if (SystemLoader.Instance.IsInitialised())
        {
            UIPopupManager.Instance.DisplayPopup(m_dailyGiftPopup);
            DebugPanel.Instance.CloseDebugPanel();
        }
    }


    /// <summary>
    /// Finds the next 08:00 local time strictly after the last claim. The fixed local reference is
    /// shifted to UTC by the current offset: at UTC+2 the offset is -2 hours, so the reference
    /// becomes 06:00. A claim 2 days 4 hours after the reference truncates to 2 whole days, which
    /// puts the gift 3 days after the reference, at the next 06:00 UTC.
    /// </summary>
    public DateTime GetTimeForNextGift()
    {
        DateTime timeToReferenceFrom = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftLastClaimedTime();

        TimeSpan localTimeSpan = (DateTime.UtcNow - DateTime.Now);
        DateTime referenceLocal = new DateTime(2000, 1, 1, 8, 0, 0);
        DateTime referenceUtc = referenceLocal + localTimeSpan;

        // Earlier claim times are clamped to the reference so the day count cannot go negative.
        // The result is then one day after the reference, already in the past.
        if (timeToReferenceFrom < referenceUtc)
        {
            timeToReferenceFrom = referenceUtc;
        }

        // The cast truncates, so a claim exactly on a boundary counts that day, and the next gift
        // comes a full day later.
        int numberOfDays = (int) (timeToReferenceFrom - referenceUtc).TotalDays;

        DateTime timeOfGift = referenceUtc + TimeSpan.FromDays(numberOfDays + 1);
        return timeOfGift;
    }

    /// <summary>
    /// Result of the Is...Active queries: the bonus factor, its product ID, its display string and
    /// when it ends.
    /// </summary>
    public class ActiveOfferDetails
    {
        public float m_multiplier;
        public string m_productId;
        public string m_multiplierPercentageString;
        public DateTime m_expiryTime;
    }

    /// <summary>
    /// Returns details only when the latest claim is a HintCostLower gift and now is before the
    /// claim time plus its duration; otherwise returns null. For example, a 3600-second gift
    /// claimed at 10:00 UTC stays active until 11:00.
    /// </summary>
    public ActiveOfferDetails IsHintCoinLowerActive()
    {
        DateTime timeToReferenceFrom = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftLastClaimedTime();
        LockedInGift lastTimeClaimed = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftClaimedXTimesAgo(0);

        if (lastTimeClaimed != null && 
            lastTimeClaimed.m_giftType == GiftRewardType.HintCostLower && 
            DateTime.UtcNow < timeToReferenceFrom + TimeSpan.FromSeconds(lastTimeClaimed.m_rewardInfo.m_durationSeconds))
        {
            return
                new ActiveOfferDetails
                    {
                        m_expiryTime = timeToReferenceFrom + TimeSpan.FromSeconds(lastTimeClaimed.m_rewardInfo.m_durationSeconds),
                        m_multiplier = lastTimeClaimed.GetMultiplier(),
                        m_productId = lastTimeClaimed.m_rewardInfo.m_hintProductId,
                        m_multiplierPercentageString = lastTimeClaimed.GetMultiplierAsPercentageString()
                    };
        }

        return null;      
    }

    /// <summary>
    /// Applies the same test as IsHintCoinLowerActive to ThemeCostLower gifts; the product ID is
    /// taken from m_hintProductId.
    /// </summary>
    public ActiveOfferDetails IsThemePriceReducedActive()
    {
        DateTime timeToReferenceFrom = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftLastClaimedTime();
        LockedInGift lastTimeClaimed = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftClaimedXTimesAgo(0);

        if (lastTimeClaimed != null &&
            lastTimeClaimed.m_giftType == GiftRewardType.ThemeCostLower &&
            DateTime.UtcNow < timeToReferenceFrom + TimeSpan.FromSeconds(lastTimeClaimed.m_rewardInfo.m_durationSeconds))
        {
            return
                new ActiveOfferDetails
                {
                    m_expiryTime = timeToReferenceFrom + TimeSpan.FromSeconds(lastTimeClaimed.m_rewardInfo.m_durationSeconds),
                    m_multiplier = lastTimeClaimed.GetMultiplier(),
                    m_productId = lastTimeClaimed.m_rewardInfo.m_hintProductId,
                    m_multiplierPercentageString = lastTimeClaimed.GetMultiplierAsPercentageString()
                };
        }

        return null;
    }

    /// <summary>
    /// Applies the same test to CoinBonusFromPurchase gifts and returns
    /// m_coinMultiplierProductIdPostFix as the product ID.
    /// </summary>
    public ActiveOfferDetails IsShopCoinsBonusActive()
    {
        DateTime timeToReferenceFrom = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftLastClaimedTime();
        LockedInGift lastTimeClaimed = SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftClaimedXTimesAgo(0);

        if (lastTimeClaimed != null &&
            lastTimeClaimed.m_giftType == GiftRewardType.CoinBonusFromPurchase &&
            DateTime.UtcNow < timeToReferenceFrom + TimeSpan.FromSeconds(lastTimeClaimed.m_rewardInfo.m_durationSeconds))
        {
            return
                new ActiveOfferDetails
                {
                    m_expiryTime = timeToReferenceFrom + TimeSpan.FromSeconds(lastTimeClaimed.m_rewardInfo.m_durationSeconds),
                    m_multiplier = lastTimeClaimed.GetMultiplier(),
                    m_productId = lastTimeClaimed.m_rewardInfo.m_coinMultiplierProductIdPostFix,
                    m_multiplierPercentageString = lastTimeClaimed.GetMultiplierAsPercentageString()
                };
        }

        return null;
    }

    /// <summary>
    /// Pays out and records a locked gift. Only coin gifts are paid here: the coin change is
    /// predicted at the given node, then the product named by m_coinRewardProductId is purchased,
    /// and the callback ignores the outcome. Every gift type is then recorded on the save model,
    /// saved and reported to analytics. Timed bonuses become visible through the Is...Active
    /// queries, which read the latest claim.
    /// </summary>
    public void ClaimGift(LockedInGift gift, Transform nodeToAwardFrom)
    {
        GiftRewardType giftRewardType = gift.m_giftType;

        switch (giftRewardType)
        {
            case GiftRewardType.Coins:
            {
                SaveDataManager.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange(gift.m_rewardInfo.m_coinValue, nodeToAwardFrom);

                var productDataToLookAt = Spitfire.CommerceMethods.GetProductWithName(gift.m_rewardInfo.m_coinRewardProductId);
                Spitfire.CommerceMethods.PurchaseProduct(productDataToLookAt, "1", (bool success) =>
                    {
                        // ignore purchase success or failure
                        return;
                    });
                break;
            }

            default:
                break;
        }

        SaveDataManager.Instance.GetSaveDataModel().ClaimDailyGift(gift);
        // Save comes after ClaimDailyGift, so the written data includes this claim.
        SaveDataManager.Instance.Save();

        ZalviZo.Singleton<AnalyticsInterface>.Instance.OnReceiveDailyGift(gift.m_giftType, gift.m_rewardInfo.m_coinValue);
    }

    /// <summary>
    /// Scores each rule group, collects every gift whose identifier names a top-scoring group, and
    /// locks one of them at random.
    /// </summary>
    public LockedInGift GetAndLockGift()
    {
        Dictionary<string, int> ruleGroups = new Dictionary<string, int>();
        
        foreach (DailyGiftSelectionRule rule in m_allData.m_ruleList)
        {
            // Groups are created even for failing rules, so every identifier named by any rule
            // competes, scoring 0 if none of its rules pass.
            if (!ruleGroups.ContainsKey(rule.m_identifierToAddTo))
            {
                ruleGroups[rule.m_identifierToAddTo] = 0;
            }

            bool isValid = true;
            // All conditions are evaluated even after one fails; the rule counts only when every
            // one of them holds.
            foreach (EligibilityCondition ec in rule.m_eligibilityConditions)
            {
                if (!ec.GetIsValid())
                {
                    isValid = false;
                }
            }

            if (isValid)
            {
                ruleGroups[rule.m_identifierToAddTo] += rule.m_pointsToAdd;
            }
        }

        // Example: rule A +5 passing, rule A +3 failing and rule B +5 passing give A=5 and B=5, so
        // gifts with either identifier become candidates. Because the search starts at
        // int.MinValue, a negative total can still win.
        int bestValue = int.MinValue;
        foreach (int ruleValue in ruleGroups.Values)
        {
            bestValue = Mathf.Max(ruleValue, bestValue);
        }

        List<DailyGift> bestValueDailyGifts = new List<DailyGift>();
        foreach (KeyValuePair<string, int> item in ruleGroups)
        {
            if (item.Value == bestValue)
            {
                foreach (DailyGift dg in m_allData.m_dailyGiftList)
                {
                    if (dg.m_identifier == item.Key)
                    {
                        bestValueDailyGifts.Add(dg);
                    }
                }
            }
        }


        // Range with int arguments excludes the upper bound, so each candidate is equally likely.
        // If no gift matches a top group, the list is empty and this indexing throws.
        DailyGift selectedDailyGift = bestValueDailyGifts[UnityEngine.Random.Range(0, bestValueDailyGifts.Count)];

        LockedInGift selectedGift = new LockedInGift(selectedDailyGift);

        return selectedGift;
    }

}
