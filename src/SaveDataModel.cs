/*
 * Holds the player's whole saved state as a JSON-serialized model: per-board, per-group and
 * per-category progress, themes, gifts, purchase and event times, and cached coins. Board progress
 * is keyed by a lowercased group-and-board string. After loading, those keys are normalized so
 * that entries differing only by a language code merge into one. Coins come from the commerce
 * wallet when it is available, and m_cachedCoins and the smart counter are kept in step through
 * wallet refresh events and local predictions. Many fields are created lazily so that saves
 * lacking them still load and work.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZalviZo;
using System.Linq;

[JsonObject(MemberSerialization.OptIn)]
public class SaveDataModel {

  public SaveDataModel() {

    m_hardCurrencySmartCounter = new SmartCounter();
    // Builds a 32-character key of random uppercase letters from A to Z.
    for (int i = 0; i < 32; i++) {
      m_uniqueKey += (char)('A' + UnityEngine.Random.Range(0, 26));
    }
    m_firstBootTime = new SerializableDateTime();
    m_firstBootTime.Date = DateTime.UtcNow;
    m_giftHistory = new List<DailyGiftManager.LockedInGift>();
    // A new save seeds the coin cache from the live wallet when one is present, otherwise from the
    // configured starting balance.
    if (Spitfire.CommerceMethods.CoinWalletAvailable()) {
      m_cachedCoins = (int)Spitfire.CommerceMethods.AvailableCoins;
    } else {
      m_cachedCoins = ZalviZo.Singleton<ZalviZo.AppConfiguration>.Instance.GetConfigurationInteger("INITIAL_COIN_BALANCE").Value;
    }
    m_hardCurrencySmartCounter.Set(m_cachedCoins, true, null);
    m_unlockedThemes = new List<string>();
    // Keeps the cached coins and counter in step with wallet refreshes. A newer model takes the
    // handler over, so an older one is no longer updated or held.
    Spitfire.CommerceMethods.CoinWalletRefreshedEvent -= s_walletRefreshed;
    s_walletRefreshed = wallet => {
      m_hardCurrencySmartCounter.Set((int)Spitfire.CommerceMethods.AvailableCoins, true, null);
      m_cachedCoins = (int)Spitfire.CommerceMethods.AvailableCoins;
    };
    Spitfire.CommerceMethods.CoinWalletRefreshedEvent += s_walletRefreshed;
  }

  private static Action<TorroVel.CommerceWallet> s_walletRefreshed;

  [JsonProperty]
  private Dictionary<string, BoardTemplateProgress> m_progressData = new Dictionary<string, BoardTemplateProgress>();
  [JsonProperty]
  private Dictionary<string, BoardGroupProgress> m_boardGroupProgress = new Dictionary<string, BoardGroupProgress>();
  [JsonProperty]
  private Dictionary<string, CategoryGroupProgress> m_categoryGroupProgress = new Dictionary<string, CategoryGroupProgress>();
  [JsonProperty]
  private bool m_allThemesUnlocked;
  [JsonProperty]
  private int m_brainSize;
  [JsonProperty]
  private bool m_muteSoundEffects;
  [JsonProperty]
  private bool m_playerDidReview;
  [JsonProperty]
  private string m_uniqueKey;
  [JsonProperty]
  private string m_activeABTests;

  public bool MuteSoundEffects {
    get {
      return m_muteSoundEffects;
    }
    set {
      m_muteSoundEffects = value;
    }
  }

  public bool PlayerDidReview {
    get {
        return m_playerDidReview;
    }
    set {
        m_playerDidReview = value;
    }
  }

  public DateTime? InterstitialLastShownAt {
    get {
      // Creates the holder on first use so that saves without this field still work for both get
      // and set.
      if (m_interstitialLastShown == null) {
        m_interstitialLastShown = new SerializableDateTime();
      }
      return m_interstitialLastShown.Date;
    }
    set {
      if (m_interstitialLastShown == null) {
        m_interstitialLastShown = new SerializableDateTime();
      }
      m_interstitialLastShown.Date = value;
    }
  }

  private string BuildStringReference(BoardGroup gb, BoardTemplate bt) {
    // Lowercasing makes the key independent of the letter case of the group and board identifiers.
    return (gb.GetSaveGameString() + "[" + bt.GetSaveDataIdentifier() + "]").ToLower();
  }

  /// <summary>
  /// Returns the position of the last '_' that starts a known language code after the first '[', or
  /// -1 if there is none; for "pack[board_en]" it returns 10.
  /// </summary>
  private int FindLanguageToken(string inToken) {
    var index = 0;
    var result = -1;
    while(true) {
      // Searching from index + 1 moves past the previous hit; the first search starts at position
      // 1.
      index = inToken.IndexOf('_', index + 1);
      // We need at least 3 spaces on the right, and we don't want to be left of [ token
      if ((inToken.Length >= index + 3) && (index != -1) && (index > inToken.IndexOf('['))) {
        string lang = inToken.ToLower().Substring(index, 3);
        // Check against our current list of language codes
        if ((lang == "_en") || (lang == "_us") || (lang == "_es") || (lang == "_se") || (lang == "_de") || (lang == "_fr") || (lang == "_it")) {
          result = index;
        }
      }
      // Stops when no further '_' exists or when the last one found is the final character.
      if ((index == -1) || (index == inToken.Length - 1)) {
        break;
      }
    }
    return result;
  }

  /// <summary>
  /// After loading, shows the saved coins on the counter, and merges entries that differ only by
  /// language into one key, so progress carries across language settings.
  /// </summary>
  [ OnDeserialized ]
  internal void OnDeserializedMethod(StreamingContext context) {

    // The counter is reset from the loaded balance, preferring the live wallet over the saved
    // cache.
    m_hardCurrencySmartCounter.Set(GetHardCurrency(), true, null);

    Dictionary<string, BoardTemplateProgress> fixedBoardDict = new Dictionary<string, BoardTemplateProgress>();

    foreach (var kvp in m_progressData) {
      if (kvp.Key.Contains(":")) {  // It has a locale component at the end
        // The text before ':' is lowercased and closed with ']' to restore the bracketed key
        // shape.
        string board_cat = kvp.Key.Substring(0, kvp.Key.IndexOf(":")).ToLower() + "]";
        var index = FindLanguageToken(board_cat);
        if (index != -1) { // Has a language code token we know about
          // When a known code is also present, the code is cut from that key too, for example
          // "pack[board_en:en-us" becomes "pack[board]".
          board_cat = board_cat.Substring(0, index) + board_cat.Substring(index + 3, (board_cat.Length - (index + 3)));
        }
        // When keys collide, the first entry seen is kept unless a later one is complete and the
        // kept one is not.
        if (!fixedBoardDict.ContainsKey(board_cat)) {
          fixedBoardDict[board_cat] = kvp.Value;
        }
        else {
          if (!fixedBoardDict[board_cat].Complete && kvp.Value.Complete) {
            fixedBoardDict[board_cat] = kvp.Value;
          }
        }
      }
      else if (kvp.Key.Contains("_")) {   // Has culture info on the end
        var index = FindLanguageToken(kvp.Key);
        if (index != -1) { // Has a language code token we know about
          // Cuts out the three-character code, so "pack[board_en]" becomes "pack[board]".
          string board_cat = kvp.Key.Substring(0, index) + kvp.Key.Substring(index + 3, (kvp.Key.Length - (index + 3)));
          if (!fixedBoardDict.ContainsKey(board_cat)) {
            fixedBoardDict[board_cat] = kvp.Value;
          }
          else {
            if (!fixedBoardDict[board_cat].Complete && kvp.Value.Complete) {
              fixedBoardDict[board_cat] = kvp.Value;
            }
          }
        }
        else {  // Probably an old save, no point to try and conserve information here, old format
          fixedBoardDict[kvp.Key] = kvp.Value;
        }
      }
      else {
        // Keys with neither ':' nor '_' are kept as they are, replacing any entry that an earlier
        // key merged into the same string.
        fixedBoardDict[kvp.Key] = kvp.Value;
      }
    }

    // The dictionary is replaced only after the loop, so it is never modified while being
    // enumerated.
    m_progressData = fixedBoardDict;
  }

	public string GetActiveABTests() {
    // Older saves may lack this field, so null is turned into an empty string.
    if (m_activeABTests == null) {
      m_activeABTests = string.Empty;
    }
    return m_activeABTests;
  }
  public void SetABTests(string testList) {
    m_activeABTests = testList;
  }

  public void AddUsedHint() {
    m_hintsUsed++;
  }

  public void SetEventOfferShown() {
    m_eventOfferLastShown = new SerializableDateTime();
    m_eventOfferLastShown.Date = DateTime.UtcNow;
  }

  public TimeSpan GetTimeSinceLastOfferShown() {
    // An offer that was never shown counts from DateTime.MinValue, which gives a very large span.
    if (m_eventOfferLastShown == null) {
      m_eventOfferLastShown = new SerializableDateTime();
      m_eventOfferLastShown.Date = DateTime.MinValue;
    }

    return DateTime.UtcNow - m_eventOfferLastShown.Date.Value;
  }

  [JsonProperty]
  private SerializableDateTime m_interstitialLastShown;
  [JsonProperty]
  private SerializableDateTime m_eventOfferLastShown;
  [JsonProperty]
  private Dictionary<string, SerializableDateTime> m_eventTimes;

  public int GetNumberHintsUsed() {
    return m_hintsUsed;
  }

  [JsonProperty]
  private string m_languageSelection;
  [JsonProperty]
  private float m_spentDollars;
  [JsonProperty]
  private SerializableDateTime m_lastPurchaseTime;
  [JsonProperty]
  private int m_cachedCoins;

  public string GetLanguageSelection() {
    return m_languageSelection;
  }

  public void SetLanguageSelection(string lang) {
    m_languageSelection = lang;
  }

  [JsonProperty]
  private List<string> m_unlockedThemes = new List<string>();
  [JsonProperty]
  private List<string> m_viewedThemes = new List<string>();
  [JsonProperty]
  private List<string> m_viewedShopThemes = new List<string>();
  [JsonProperty]
  private string m_selectedTheme;
  [JsonProperty]
  private int m_hintsUsed;

  public bool HasViewedTheme(string themeName) {
    if (m_viewedThemes == null) {
      return false;
    }
    return m_viewedThemes.Contains(themeName);
  }

  public bool HasViewedShopWithTheme(string themeName) {
    if (m_viewedShopThemes == null) {
      return false;
    }
    return m_viewedShopThemes.Contains(themeName);
  }
  public void ViewTheme(string themeName) {
    if (m_viewedThemes == null) {
      m_viewedThemes = new List<string>();
    }

    if (!m_viewedThemes.Contains(themeName)) {
      m_viewedThemes.Add(themeName);
    }
  }
  public void ViewShopWithTheme(string themeName) {
    if (m_viewedShopThemes == null) {
      m_viewedShopThemes = new List<string>();
    }

    if (!m_viewedShopThemes.Contains(themeName)) {
      m_viewedShopThemes.Add(themeName);
    }
  }

  [JsonProperty]
  private SerializableDateTime m_firstBootTime;

  public DateTime GetFirstBootTime() {
    // A missing or MinValue boot time is replaced with the current time and stored, so later calls
    // return the same value.
    if (m_firstBootTime == null || !m_firstBootTime.Date.HasValue || m_firstBootTime.Date.Value == DateTime.MinValue) {
      m_firstBootTime = new SerializableDateTime();
      m_firstBootTime.Date = DateTime.UtcNow;
    }
    return m_firstBootTime.Date.Value;
  }

  public int GetNumberOfLevelsCompleted() {
    var count = 0;
    // Counts every board marked complete, across all groups and any merged language keys.
    foreach (var bt in m_progressData.Values) {
      if (bt.Complete) {
        count++;
      }
    }
    return count;
  }

  public void UpdateWordCompletion(BoardGroup bg, BoardTemplate bt, int timeIncrease, BoardTile[,] tiles) {
      if (bg != null) {
          // GetLevelProgress creates the entry on demand, so this also starts tracking a board
          // that was never saved before.
          var levelProgress = GetLevelProgress(bg, bt);
          levelProgress.UpdateProgress(timeIncrease, tiles);
      }
  }

  [JsonProperty]
  private SerializableDateTime m_timeLastDailyGiftUsed;
  public DateTime GetDailyGiftLastClaimedTime() {
    if (m_timeLastDailyGiftUsed == null) {
      m_timeLastDailyGiftUsed = new SerializableDateTime();
      m_timeLastDailyGiftUsed.Date = DateTime.MinValue;
    }
    // Falls back to MinValue, so a save with no claim reports the earliest possible time.
    return m_timeLastDailyGiftUsed.Date != null ? m_timeLastDailyGiftUsed.Date.Value : DateTime.MinValue;
  }

  [JsonProperty]
  List<DailyGiftManager.LockedInGift> m_giftHistory = new List<DailyGiftManager.LockedInGift>();
  public DailyGiftManager.LockedInGift GetDailyGiftClaimedXTimesAgo(int daysAgo) {
    if (m_giftHistory == null) {
      m_giftHistory = new List<DailyGiftManager.LockedInGift>();
    }
    // Index 0 means the latest claim; with 3 entries, daysAgo 1 returns the middle one and daysAgo
    // 3 returns null.
    if (m_giftHistory.Count > daysAgo) {
      return m_giftHistory[m_giftHistory.Count - 1 - daysAgo];
    }
    return null;
  }

  public void ClaimDailyGift(DailyGiftManager.LockedInGift gift) {
    m_timeLastDailyGiftUsed.Date = DateTime.UtcNow;
    if (m_giftHistory == null) {
      m_giftHistory = new List<DailyGiftManager.LockedInGift>();
    }
    m_giftHistory.Add(gift);
    // Trims the oldest entries so that at most the last 7 claims are kept.
    while (m_giftHistory.Count > 7) {
      m_giftHistory.RemoveAt(0);
    }
  }

  public void IncreaseSpentDollars(float amt) {
    m_spentDollars += amt;
    if (m_lastPurchaseTime == null) {
      m_lastPurchaseTime = new SerializableDateTime();
    }
    m_lastPurchaseTime.Date = DateTime.UtcNow;
  }

  public float GetSpentDollars() {
    return m_spentDollars;
  }

  public DateTime GetLastPurchaseTime() {
    if (m_lastPurchaseTime != null) {
      if (m_lastPurchaseTime.Date.HasValue) {
        return m_lastPurchaseTime.Date.Value;
      }
    }
    // Without a recorded purchase, the first boot time is returned instead.
    return m_firstBootTime.Date.Value;
  }

  public string UniqueKey() {
    // A save loaded without a key gets one here, built with the constructor's 32-letter scheme,
    // and keeps it from then on.
    if (string.IsNullOrEmpty(m_uniqueKey)) {
      for (int i = 0; i < 32; i++) {
        m_uniqueKey += (char)('A' + UnityEngine.Random.Range(0, 26));
      }
    }
    return m_uniqueKey;
  }

  public void MarkLevelComplete(BoardGroup bg, BoardTemplate bt) {
    if (bg != null) {
      var levelStatus = GetLevelProgress(bg, bt);
      if (!levelStatus.Complete) {
        levelStatus.Complete = true;
      }
    }
  }

  public void IncrementBrainSize(int amt) {
    m_brainSize += amt;
  }

  public int GetBrainSize() {
    return m_brainSize;
  }

  public BoardTemplateProgress GetLevelProgress(BoardGroup bg, BoardTemplate bt) {
    if (bg != null) {
      var levelId = BuildStringReference(bg, bt);
      BoardTemplateProgress levelStatus = null;
      // A missing entry is created with the template's current checksum, so
      // BoardTemplateProgress.IsComplete can later check it against the same layout.
      if(m_progressData.TryGetValue(levelId, out levelStatus) == false){
        levelStatus = new BoardTemplateProgress();
        levelStatus.BoardChecksum = bt.GetChecksum();
        m_progressData.Add(levelId, levelStatus);
      }
      return levelStatus;
    }
    return null;
  }

  public BoardGroupProgress GetBoardGroupProgress(BoardGroup bg) {
    if (bg != null) {
      BoardGroupProgress levelGroupStatus = null;
      // Groups are keyed by their save string alone, without any board part.
      if(m_boardGroupProgress.TryGetValue(bg.GetSaveGameString(), out levelGroupStatus) == false){
        levelGroupStatus = new BoardGroupProgress();
        m_boardGroupProgress.Add(bg.GetSaveGameString(), levelGroupStatus);
      }
      return levelGroupStatus;
    }
    return null;
  }

  public CategoryGroupProgress GetCategoryGroupProgress(CategoryGroup cg) {
    if (cg != null) {
      CategoryGroupProgress levelCategoryStatus = null;
      if(m_categoryGroupProgress.TryGetValue(cg.CategoryID, out levelCategoryStatus) == false){
        levelCategoryStatus = new CategoryGroupProgress();
        // Completion is seeded from the category's groups only when the entry is first created;
        // after that, the stored flag is returned as it is.
        levelCategoryStatus.Complete = cg.AllBoardGroupsComplete();
        m_categoryGroupProgress.Add(cg.CategoryID, levelCategoryStatus);
      }
      return levelCategoryStatus;
    }
    return null;
  }

  public void UpdateLevelProgress(BoardGroup gb, BoardTemplate template, BoardTile[,] tiles, bool andCompleteLevel, int timeIncrease) {
    if (gb != null) {
      var language = GameState.Instance.GetGameDataLanguageCode();
      // Progress is written only if the group holds this board in the current game-data language.
      if (gb.ContainsBoard(language, template)) {
        UpdateWordCompletion(gb, template, timeIncrease, tiles);
        // Squares and time are saved before the level is marked complete, so this final time
        // increase is still added.
        if (andCompleteLevel) {
          MarkLevelComplete(gb, template);
        }
      }
    }
  }

  public bool IsThemeUnlocked(string themeName) {
    // The unlock-all flag overrides the per-theme list.
    if (m_allThemesUnlocked) {
      return true;
    }
    if (m_unlockedThemes == null) {
      m_unlockedThemes = new List<string>();
    }
    // Names are stored and checked in lowercase, so theme lookups ignore case.
    return m_unlockedThemes.Contains(themeName.ToLower());
  }

  public void SetAllThemesUnlocked() {
    m_allThemesUnlocked = true;
  }

  public bool AreAllThemesUnlocked() {
    return m_allThemesUnlocked;
  }

  public void UnlockTheme(string themeName) {
    if (m_unlockedThemes == null) {
      m_unlockedThemes = new List<string>();
    }
    if (!m_unlockedThemes.Contains(themeName.ToLower())) {
      m_unlockedThemes.Add(themeName.ToLower());
    }
  }

  public string GetSelectedTheme() {
    return m_selectedTheme;
  }
  public void SetSelectedTheme(string theme) {
    m_selectedTheme = theme;
  }

  public DateTime GetTimeOfEvent(string eventName) {
    var result = DateTime.MinValue;
    if (m_eventTimes == null) {
      m_eventTimes = new Dictionary<string, SerializableDateTime>();
    }
    // An unknown event, or one with no date, reports DateTime.MinValue.
    if (m_eventTimes.ContainsKey(eventName)) {
      if (m_eventTimes[eventName].Date.HasValue) {
        result = m_eventTimes[eventName].Date.Value;
      }
    }
    return result;
  }

  public void SetTimeOfEvent(string eventName, DateTime time) {
    if (m_eventTimes == null) {
      m_eventTimes = new Dictionary<string, SerializableDateTime>();
    }
    var serialized = new SerializableDateTime();
    serialized.Date = time;
    // Setting an event again overwrites its earlier time.
    m_eventTimes[eventName] = serialized;
  }

  public int GetHardCurrency() {
    // The live wallet balance is used when available; the cached value covers times when the
    // wallet cannot be reached.
    if (Spitfire.CommerceMethods.CoinWalletAvailable()) {
      return (int)Spitfire.CommerceMethods.AvailableCoins;
    }
    return m_cachedCoins;
  }

  private SmartCounter m_hardCurrencySmartCounter;

  public SmartCounter GetHardCurrencySmartCounter() {
    return m_hardCurrencySmartCounter;
  }

  public void PredictLocalHardCurrencyChange(int predictionChange, Transform fromLocation) {
    if (predictionChange > 0) {
      // Only gains play the coin sound.
      WingroveAudio.WingroveRoot.Instance.PostEvent("GetCoins");
    }
    if (Spitfire.CommerceMethods.CoinWalletAvailable()) {
      // The change is applied on top of the live balance when it exists, so wallet 100 with change
      // -20 gives 80; otherwise the cache itself is adjusted by the change.
      m_cachedCoins = (int)Spitfire.CommerceMethods.AvailableCoins + predictionChange;
    } else {
      m_cachedCoins += predictionChange;
    }
    m_hardCurrencySmartCounter.Set(m_cachedCoins, false, fromLocation);
    // The same change is passed on to the wallet as a local prediction after the counter has been
    // updated.
    Spitfire.CommerceMethods.LocalPredictCoinChange(predictionChange);
  }
}
