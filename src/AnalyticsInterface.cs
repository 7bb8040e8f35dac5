/*
 * Collects game, shop and purchase events and sends them to the analytics services. Most public
 * methods build a fresh dictionary, fill it with the current level and account context through
 * AddLevelDetailsToData, and log it under one event name to both the DavinciEvents custom log and
 * Amplitude. Start picks the Amplitude key from the build profile and subscribes to purchase and
 * log callbacks, so purchases, cancellations and errors are recorded without any caller. The hint
 * counter is shared state: UseHint raises it, OnLevelOpen resets it, and every context snapshot
 * reports it. A successful purchase has its price converted through a cloud call before the
 * revenue is recorded.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalviZo;
using Facebook.Unity;

public class AnalyticsInterface : ZalviZo.Singleton<AnalyticsInterface>
{
    /// <summary>
    /// Amplitude keys set in the Unity inspector; Start passes exactly one of them to init, chosen
    /// by the build profile's m_useDevelopmentServers flag.
    /// </summary>
    [SerializeField] private string m_productionApiKey;
    [SerializeField] private string m_developmentApiKey;

    /// <summary>
    /// Hints used since the last OnLevelOpen. UseHint adds one, OnLevelOpen zeroes it, and
    /// AddLevelDetailsToData reports it as hintsUsedThisLevel, separate from hintsUsed, which comes
    /// from the saved progress for the level.
    /// </summary>
    private int m_hintsUsed;

    /// <summary>
    /// Amplitude is initialised before the subscriptions below, so a purchase or error callback
    /// raised afterwards can already log through it.
    /// </summary>
    private void Start()
    {
        Amplitude.Instance.logging = (!BuildConfig.Instance.GetCurrentBuildProfile().m_noLogging);

        if (BuildConfig.Instance.GetCurrentBuildProfile().m_useDevelopmentServers)
        {
            Amplitude.Instance.init(m_developmentApiKey);
        }
        else
        {
            Amplitude.Instance.init(m_productionApiKey);
        }
        //init session events
        Amplitude.Instance.trackSessionEvents(true);

        // Subscribe to purchase events happening in the IAPOffers system.
        ZalviZo.IAPOffers.Instance.OnSuccessfulPurchaseMade += OnPurchaseSuccess;
        // Cancellations and failures share one handler, so both are logged as PurchaseFailure and
        // can be told apart only by the keys in their failData.
        ZalviZo.IAPOffers.Instance.OnPurchaseCancelled += OnPurchaseFailure;
        ZalviZo.IAPOffers.Instance.OnPurchaseFailure += OnPurchaseFailure;

        // Every log message reaches OnDebugLog, which forwards only errors and exceptions.
        ZalviZo.DebugLogDelegator.Instance.OnLog += OnDebugLog;
    }

    /// <summary>
    /// Appends the current context with Dictionary.Add, which throws if a key is already present,
    /// so pass a dictionary holding none of these keys and add event-specific keys afterwards. Coin
    /// balance, A/B tests, language, pack and gift flags are always written. The per-level keys are
    /// written only when both a board group and a board template are selected; otherwise the only
    /// level key is inGame = false.
    /// </summary>
    public void AddLevelDetailsToData(Dictionary<string, object> eventData)
    {
        CategoryGroup categoryGroup = GameState.Instance.GetCurrentlySelectedCategoryGroup();
        BoardGroup boardGroup = GameState.Instance.GetCurrentlySelectedBoardGroup();
        BoardTemplate boardTemplate = GameState.Instance.GetCurrentlySelectedBoardTemplate();
        SaveDataModel saveDataModel = SaveDataManager.Instance.GetSaveDataModel();
        
        eventData.Add("coinBalance", saveDataModel.GetHardCurrency());
        eventData.Add("activeABTests", saveDataModel.GetActiveABTests());

        string languageCode = GameState.Instance.GetGameDataLanguageCode();
        eventData.Add("languageCodeInGame", languageCode);

        // A level with no saved progress is reported as not started: isComplete false, and hints,
        // time and removed letters all 0.
        if (boardGroup != null && boardTemplate != null)
        {
            BoardTemplateProgress progress = saveDataModel.GetLevelProgress(boardGroup, boardTemplate);

            bool isComplete = (progress != null)
                ? progress.IsCompleteFast()
                : false;

            eventData.Add("levelGroup", boardGroup.GetSaveGameString());
            eventData.Add("levelIndex", boardGroup.IndexOf(languageCode, boardTemplate));
            eventData.Add("levelName", boardTemplate.GetSaveDataIdentifier());
            eventData.Add("isTutorial", GameData.Instance.GetTutorialBoards() == boardGroup);
            eventData.Add("isComplete", isComplete);

            int hintsUsed = (progress != null)
                ? progress.GetNumHintsUsed()
                : 0;

            int timeSpent = (progress != null)
                ? progress.TimeSpent
                : 0;

            eventData.Add("hintsUsed", hintsUsed);
            eventData.Add("timeSpent", timeSpent);
            // Time on this board in the current visit, read from GameState, as opposed to
            // timeSpent, which comes from the saved progress.
            eventData.Add("timeSpentThisTime", GameState.Instance.TimeSpentStaringAtCurrentBoardRightNow);
            eventData.Add("lettersRemovedByDynamicDifficulty", (progress != null) ? progress.NumLettersToRemove : 0);
            eventData.Add("hintsUsedThisLevel", m_hintsUsed);
            eventData.Add("inGame", true);

            // With no progress, null is serialized, so the key holds the JSON text null rather
            // than being left out.
            string wordTaps = Newtonsoft.Json.JsonConvert.SerializeObject((progress != null) ? progress.GetWordTaps() : null);
            eventData.Add("wordTaps", wordTaps);

            LoadedBoard loadedBoard = BoardManager.Instance.GetLoadedBoard();

            // One key per word of the template. A word is reported only if the loaded board shows
            // this same template and marks the word correct; otherwise the value is null. A
            // three-word level with only the second word solved gives wordIndex_0 = null,
            // wordIndex_1 = that word, wordIndex_2 = null.
            List<BoardTemplate.Word> words = boardTemplate.GetWords();
            for (int i = 0; i < words.Count; i++)
            {
                BoardTemplate.Word word = words[i];
                
                if (loadedBoard != null && loadedBoard.GetLoadedTemplate() == boardTemplate && loadedBoard.IsWordCorrect(word))
                {
                    eventData.Add("wordIndex_" + i, word.GetWord());
                }
                else
                {
                    eventData.Add("wordIndex_" + i, null);
                }
            }
        }
        else
        {
            eventData.Add("inGame", false);
        }

        // Without both groups the pack is reported as UNGROUPED with index 0, the same 0 that
        // GetPackIndex returns when the pack isn't found.
        if (categoryGroup != null && boardGroup != null)
        {
            eventData.Add("categoryGroup", categoryGroup.CategoryID);
            eventData.Add("packIndex", GetPackIndex(categoryGroup, boardGroup));
        }
        else
        {
            eventData.Add("categoryGroup", "UNGROUPED");
            eventData.Add("packIndex", 0);
        }

        // Each flag is true when the matching DailyGiftManager query returns a non-null value.
        eventData.Add("CheaperHintsGiftActive", DailyGiftManager.Instance.IsHintCoinLowerActive() != null);
        eventData.Add("BonusCoinsFromPurchaseActive", DailyGiftManager.Instance.IsShopCoinsBonusActive() != null);
        eventData.Add("CheaperThemeGiftActive", DailyGiftManager.Instance.IsThemePriceReducedActive() != null);

        // Any exception while building the string is swallowed. Because the Add is the last
        // statement in the try, the AssetCatalogue key is then simply absent.
        try
        {
            string assetCatalogueString = string.Empty;
            foreach (DownloadableAsset asset in AssetVersionCatalogue.Instance.CachedAssets)
            {
                // Entries are joined with no separator, so assets a at version 3 and b at version
                // 1 give a_v_3b_v_1.
                assetCatalogueString += asset.FileIdentifier + "_v_" + asset.FileVersion;
            }

            eventData.Add("AssetCatalogue", assetCatalogueString);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Numbers every pack across all category groups in list order, starting at 1, and returns the
    /// number of boardGroup. With groups of 3 and 2 packs, the second pack of the second group is
    /// 5. Returns 0 when the pack isn't in any group.
    /// </summary>
    private int GetPackIndex(CategoryGroup catGroup, BoardGroup boardGroup)
    {
        List<CategoryGroup> levelData = GameData.Instance.GetAllCategoryGroups();
        int index = 1;
        foreach (CategoryGroup group in levelData)
        {
            foreach (BoardGroup pack in group.BoardGroups)
            {
                if (pack == boardGroup)
                {
                    return index;
                }
                index++;
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses the same numbering as the overload above, applied to the currently selected board
    /// group.
    /// </summary>
    private int GetPackIndex()
    {
        BoardGroup boardGroup = GameState.Instance.GetCurrentlySelectedBoardGroup();
        List<CategoryGroup> levelData = GameData.Instance.GetAllCategoryGroups();
        int index = 1;
        foreach (CategoryGroup group in levelData)
        {
            foreach (BoardGroup pack in group.BoardGroups)
            {
                if (pack == boardGroup)
                {
                    return index;
                }
                index++;
            }
        }
        return 0;
    }

    /// <summary>
    /// Gives the position of the selected template inside the selected pack for the current
    /// game-data language. It expects a board group to be selected, since IndexOf is called on it.
    /// </summary>
    private int GetIndexWithinPack()
    {
        BoardGroup boardGroup = GameState.Instance.GetCurrentlySelectedBoardGroup();
        BoardTemplate boardTemplate = GameState.Instance.GetCurrentlySelectedBoardTemplate();
        string languageCode = GameState.Instance.GetGameDataLanguageCode();
        return boardGroup.IndexOf(languageCode, boardTemplate);
    }

    public void UseHint()
    {
        m_hintsUsed++;
    }

    /// <summary>
    /// Logs without level context: only the original and discounted IAP references and the popup
    /// type.
    /// </summary>
    public void OnIAPDiscountOfferShown(EventSaleData.EventSale prioritySale)
    {
        Dictionary<string, object> attribData = new Dictionary<string, object>();
        attribData.Add("OldIAP", prioritySale.GetOriginalIAPReference());
        attribData.Add("DiscountedIAP", prioritySale.GetNewIAPReference());

        // Popup indices 0, 1 and 2 map to fixed type names; any other index is reported as
        // unknown.
        string uiPopupType = "unknown";
        if (prioritySale.GetPopupIndex() == 1)
        {
            uiPopupType = "CoinDiscount";
        }
        else if (prioritySale.GetPopupIndex() == 0)
        {
            uiPopupType = "AllWallpaperDiscount_Christmas";
        }
        else if (prioritySale.GetPopupIndex() == 2)
        {
            uiPopupType = "AllWallpaperDiscount";
        }

        attribData.Add("OfferPopupType", uiPopupType);

        Spitfire.DavinciEvents.LogCustomEvent("OnIAPDiscountOfferShown", attribData);
        Amplitude.Instance.logEvent("OnIAPDiscountOfferShown", attribData);
    }

    /// <summary>
    /// Sends the same payload as OnIAPDiscountOfferShown, plus the purchase result as its enum
    /// name.
    /// </summary>
    public void OnIAPDiscountOfferClicked(EventSaleData.EventSale prioritySale, ZalviZo.IAPOffers.IAPResult result)
    {
        Dictionary<string, object> attribData = new Dictionary<string, object>();
        attribData.Add("OldIAP", prioritySale.GetOriginalIAPReference());
        attribData.Add("DiscountedIAP", prioritySale.GetNewIAPReference());

        string uiPopupType = "unknown";
        if (prioritySale.GetPopupIndex() == 1)
        {
            uiPopupType = "CoinDiscount";
        }
        else if (prioritySale.GetPopupIndex() == 0)
        {
            uiPopupType = "AllWallpaperDiscount_Christmas";
        }
        else if (prioritySale.GetPopupIndex() == 2)
        {
            uiPopupType = "AllWallpaperDiscount";
        }

        attribData.Add("OfferPopupType", uiPopupType);

        attribData.Add("PurchaseResult", result.ToString());

        Spitfire.DavinciEvents.LogCustomEvent("OnIAPDiscountOfferClicked", attribData);
        Amplitude.Instance.logEvent("OnIAPDiscountOfferClicked", attribData);
    }

    /// <summary>
    /// Records the rate-game popup outcome without level context.
    /// </summary>
    public void OnRateGamePopup(bool clickToRate, bool isFromMenu, int starRating)
    {
        Dictionary<string, object> attribData = new Dictionary<string, object>();

        attribData.Add("clickedRate", clickToRate);
        attribData.Add("fromSettingsMenu", isFromMenu);
        attribData.Add("starRating", starRating);

        Spitfire.DavinciEvents.LogCustomEvent("OnRateGamePopup", attribData);
        Amplitude.Instance.logEvent("OnRateGamePopup", attribData);
    }

    /// <summary>
    /// The hint counter is zeroed before the snapshot, so hintsUsedThisLevel reads 0 for the new
    /// level. This event goes to the BrainworksMethods level-start call rather than the
    /// custom-event log, with pack number, index in pack, coin balance and phone locale.
    /// </summary>
    public void OnLevelOpen()
    {
        m_hintsUsed = 0;

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);
        Spitfire.BrainworksMethods.LevelStarted(GetPackIndex(), GetIndexWithinPack(), SaveDataManager.Instance.GetSaveDataModel().GetHardCurrency(), Spitfire.SpitfireUtils.GetPhoneLocale(), eventData);
        Amplitude.Instance.logEvent("OnLevelOpen", eventData);
    }

    /// <summary>
    /// Builds the snapshot first, then reads the same selection and saved progress again for the
    /// level-completion call, where time spent is multiplied by 1000 (45 becomes 45000). A board
    /// group must be selected, since IndexOf is called on it. The Facebook AchievedLevel event is
    /// posted only when a board template is selected, keyed by the template's name.
    /// </summary>
    public void OnLevelComplete()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        CategoryGroup categoryGroup = GameState.Instance.GetCurrentlySelectedCategoryGroup();
        BoardGroup boardGroup = GameState.Instance.GetCurrentlySelectedBoardGroup();
        BoardTemplate boardTemplate = GameState.Instance.GetCurrentlySelectedBoardTemplate();

        SaveDataModel saveDataModel = SaveDataManager.Instance.GetSaveDataModel();
        BoardTemplateProgress progress = saveDataModel.GetLevelProgress(boardGroup, boardTemplate);
        string languageCode = GameState.Instance.GetGameDataLanguageCode();
        int hintsUsed = (progress != null)
            ? progress.GetNumHintsUsed()
            : 0;

        int timeSpent = (progress != null)
            ? progress.TimeSpent
            : 0;

        Spitfire.BrainworksMethods.LevelCompleted(GetPackIndex(categoryGroup, boardGroup), boardGroup.IndexOf(languageCode, boardTemplate), SaveDataManager.Instance.GetSaveDataModel().GetHardCurrency(), Spitfire.SpitfireUtils.GetPhoneLocale(), hintsUsed, timeSpent * 1000, eventData);
        Amplitude.Instance.logEvent("OnLevelComplete", eventData);

        if (boardTemplate != null)
        {
            Dictionary<string, object> levelParam = new Dictionary<string, object>();
            levelParam[Facebook.Unity.AppEventParameterName.Level] = boardTemplate.name;
            ZalviZo.AttributionManager.Instance.PostNonUniqueFacebookEvent(Facebook.Unity.AppEventName.AchievedLevel, null, levelParam);
        }
    }

    /// <summary>
    /// The gift keys are added after the snapshot, so they must not share a name with any snapshot
    /// key.
    /// </summary>
    public void OnReceiveDailyGift(DailyGiftManager.GiftRewardType giftType, int numCoins)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        eventData.Add("GiftType", giftType.ToString());
        eventData.Add("GiftCoins", numCoins);

        Spitfire.DavinciEvents.LogCustomEvent("OnReceiveDailyGift", eventData);
        Amplitude.Instance.logEvent("OnReceiveDailyGift", eventData);
    }

    public void OnShowInterstitial()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OnShowInterstitial", eventData);
        Amplitude.Instance.logEvent("OnShowInterstitial", eventData);
    }

    public void OnLevelQuit()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OnLevelQuit", eventData);
        Amplitude.Instance.logEvent("OnLevelQuit", eventData);
    }

    public void OnAdvertWatched()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OnAdvertWatchedForCoins", eventData);
        // Besides the custom event, also logs a GUI-shown event tagged as a rewarded video.
        Spitfire.DavinciEvents.LogEvent(Spitfire.Event.GuiShown, "rewardedvideo", "shown", "video");
        Amplitude.Instance.logEvent("OnAdvertWatchedForCoins", eventData);
    }

    public void OnInterstitial()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OnInterstitial", eventData);
        // Also logs a GUI-shown event tagged as an interstitial.
        Spitfire.DavinciEvents.LogEvent(Spitfire.Event.GuiShown, "interstitial", "shown", "video");
        Amplitude.Instance.logEvent("OnInterstitial", eventData);
    }

    public void OnHardCurrencyPopup()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OnHardCurrencyPopup", eventData);
        Amplitude.Instance.logEvent("OnHardCurrencyPopup", eventData);
    }

    /// <summary>
    /// Only Exception and Error entries are forwarded, as OnError with the message and stack trace;
    /// warnings and ordinary logs are dropped.
    /// </summary>
    private void OnDebugLog(string condition, string stackTrace, LogType logType)
    {
        if (logType == LogType.Exception || logType == LogType.Error)
        {
            Dictionary<string, object> errorData = new Dictionary<string, object>();
            errorData.Add("condition", condition);
            errorData.Add("stackTrace", stackTrace);

            Amplitude.Instance.logEvent("OnError", errorData);
            Spitfire.DavinciEvents.LogCustomEvent("OnError", errorData);   
        }
    }

    /// <summary>
    /// Converts the offer's local price through the convertCurrency cloud call and hands the result
    /// to OnSuccess. It yields one frame at a time until the call reports done, with MaxAttempts
    /// set to 10.
    /// </summary>
    private IEnumerator ConvertCurrencyCoroutine(IAPOfferType offerType, IAPReceiptData receiptData, Action<double> OnSuccess)
    {
        double amountPaid = offerType.GetPrice();

        Dictionary<string, object> convertParams = new Dictionary<string, object>();
        convertParams.Add("cost", amountPaid);
        convertParams.Add("currencyCode", IAPOffers.Instance.GetMainCurrencyType());
        if (IAPOffers.Instance.GetMainCurrencyType() == "EDITOR")
        {
            // If we're using an editor product ID, we have to convert that to something parse will understand.
            convertParams["currencyCode"] = "GBP";
        }

        ParseCloudCallWaiter<object> callWaiter = new ParseCloudCallWaiter<object>("convertCurrency", convertParams);
        callWaiter.MaxAttempts = 10;
        while (!callWaiter.IsDone())
        {
            yield return null;
        }

        // The result counts only if there was no error and it is a double, float, int or long; any
        // other type takes the failure path below.
        if (!callWaiter.IsError() && (callWaiter.GetResult() is Double || callWaiter.GetResult() is float || callWaiter.GetResult() is int || callWaiter.GetResult() is long))
        {
            double priceInDollars = Convert.ToDouble(callWaiter.GetResult());

            DebugLog.Log("[IAPCurrencyConverter] Parse convertCurrency success. Price in dollars == " + priceInDollars);

            if (OnSuccess != null)
            {
                OnSuccess(priceInDollars);
            }

            yield break;
        }

        // On failure OnSuccess still runs, with 0, so the revenue is logged at a price of 0.
        DebugLog.LogError("Couldn't convert currency using service");
        OnSuccess(0);
    }


    /// <summary>
    /// Starts the price conversion and returns at once, so Amplitude revenue is logged later in the
    /// callback, with receipt and signature when receiptData is present. The Facebook purchase is
    /// logged immediately with the unconverted price and the main currency code.
    /// </summary>
    private void OnPurchaseSuccess(ZalviZo.IAPOfferType ot, IAPReceiptData receiptData)
    {
        string productId = ot.AndroidProductID;

        this.StartCoroutine(ConvertCurrencyCoroutine(ot, receiptData, (actualPrice) =>
                    {
            if (receiptData != null)
            {
                Amplitude.Instance.logRevenue(productId, 1, actualPrice, receiptData.ReceiptInfo, receiptData.Signature);
            }
            else
            {
                Amplitude.Instance.logRevenue(productId, 1, actualPrice);
            }
        }));

        Dictionary<string, object> facebookParameters = new Dictionary<string, object>();
        facebookParameters["offerName"] = ot.UniqueProductID;
        FB.LogPurchase((float)ot.GetPrice(), IAPOffers.Instance.GetMainCurrencyType(), facebookParameters);
    }

    /// <summary>
    /// productID and price are added first, then every failData entry; a failData key with either
    /// of those names would make Add throw.
    /// </summary>
    private void OnPurchaseFailure(ZalviZo.IAPOfferType ot, Dictionary<string, object> failData)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();

        eventData.Add("productID", ot.AndroidProductID);
        eventData.Add("price", ot.GetPrice());

        foreach (var kvp in failData)
        {
            eventData.Add(kvp.Key, kvp.Value);
        }

        Spitfire.DavinciEvents.LogCustomEvent("PurchaseFailure", eventData);
        Amplitude.Instance.logEvent("PurchaseFailure", eventData);
    }

    public void DisplayBrainPopup()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OpenedBrainPopup", eventData);
        Amplitude.Instance.logEvent("OpenedBrainPopup", eventData);
    }

    public void DisplayMenuPopup()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OpenedSettingsMenu", eventData);
        Amplitude.Instance.logEvent("OpenedSettingsMenu", eventData);
    }

    public void OnShareToSocial(bool success)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        eventData.Add("ShareWasSuccessful", success);

        Spitfire.DavinciEvents.LogCustomEvent("OnShareToSocial", eventData);
        Amplitude.Instance.logEvent("OnShareToSocial", eventData);
    }

    public void ShowSharePopup()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OpenedSharePopup", eventData);
        Amplitude.Instance.logEvent("OpenedSharePopup", eventData);
    }

    public void OnThemeShopOpen()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("OnThemeShopOpen", eventData);
        Amplitude.Instance.logEvent("OnThemeShopOpen", eventData);
    }

    public void OnPreviewTheme(string theme)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        // A null or empty theme name is reported as default, as in the two theme methods below.
        eventData.Add("ThemeName", string.IsNullOrEmpty(theme) ? "default" : theme);

        Spitfire.DavinciEvents.LogCustomEvent("OnPreviewTheme", eventData);
        Amplitude.Instance.logEvent("OnPreviewTheme", eventData);
    }

    public void OnPurchaseTheme(string theme)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        eventData.Add("ThemeName", string.IsNullOrEmpty(theme) ? "default" : theme);

        Spitfire.DavinciEvents.LogCustomEvent("OnPurchaseTheme", eventData);
        Amplitude.Instance.logEvent("OnPurchaseTheme", eventData);
    }

    public void OnSelectTheme(string theme)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        eventData.Add("ThemeName", string.IsNullOrEmpty(theme) ? "default" : theme);

        Spitfire.DavinciEvents.LogCustomEvent("OnSelectTheme", eventData);
        Amplitude.Instance.logEvent("OnSelectTheme", eventData);
    }

    /// <summary>
    /// Logs only the two source flags, without level context.
    /// </summary>
    public void OnFeedbackEmailCreated(bool openedFromSettingsMenu, bool openedFromRateGamePopup)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();

        eventData.Add("openedFromSettingsMenu", openedFromSettingsMenu);
        eventData.Add("openedFromRateGamePopup", openedFromRateGamePopup);

        Spitfire.DavinciEvents.LogCustomEvent("OnFeedbackEmailCreated", eventData);
        Amplitude.Instance.logEvent("OnFeedbackEmailCreated", eventData);
    }

    public void ShowAskForNotificationPermissionPrompt()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        Spitfire.DavinciEvents.LogCustomEvent("ShowAskForNotificationPermissionPrompt", eventData);
        Amplitude.Instance.logEvent("ShowAskForNotificationPermissionPrompt", eventData);
    }

    public void RespondToAskForNotificationPermissions(bool grantedPermission)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AddLevelDetailsToData(eventData);

        eventData.Add("grantedPermission", grantedPermission);

        Spitfire.DavinciEvents.LogCustomEvent("RespondToAskForNotificationPermissions", eventData);
        Amplitude.Instance.logEvent("RespondToAskForNotificationPermissions", eventData);
    }
}
