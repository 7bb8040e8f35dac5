using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Only members marked JsonProperty are read from JSON; the same fields are also Unity-serialized.
/// </summary>
[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CrossPromotionData {
    [JsonProperty]
    [SerializeField]
    private CrossPromotedGame[] m_allGames;

    [SerializeField]
    [JsonProperty]
    private EligibilityConclusionString m_gameToPromoteStartScreen;

    [SerializeField]
    [JsonProperty]
    private EligibilityConclusionString m_gameToPromotePopup;

    public CrossPromotionData()
    {

    }

    public CrossPromotedGame[] GetAllGames()
    {
        return m_allGames;

    }

    public CrossPromotedGame GetCurrentlyPromotedPopup()
    {
        CrossPromotedGame game = null;
        // GetValue resolves which game identifier, if any, should be promoted here.
        string toPromote = m_gameToPromotePopup.GetValue();

        if (!string.IsNullOrEmpty(toPromote))
        {
            foreach (CrossPromotedGame g in m_allGames)
            {
                // No break, so with duplicate identifiers the last match wins.
                if (g.m_identifier == toPromote)
                {
                    game = g;
                }
            }
        }
        // Null when nothing is configured or no identifier matches.
        return game;
    }

    public CrossPromotedGame GetCurrentlyPromotedInMenu()
    {
        CrossPromotedGame game = null;
        string toPromote = m_gameToPromoteStartScreen.GetValue();

        if (!string.IsNullOrEmpty(toPromote))
        {
            foreach (CrossPromotedGame g in m_allGames)
            {
                if (g.m_identifier == toPromote)
                {
                    game = g;
                }
            }
        }
        return game;
    }

    [System.Serializable]
    public class CrossPromotedGame
    {
        [SerializeField]
        [JsonProperty]
        public string m_identifier;

        [JsonProperty]
        [SerializeField]
        public string m_gameNameLanguageString;

        [SerializeField]
        [JsonProperty]
        public string m_gameNameRaw;

        [SerializeField]
        [JsonProperty]
        public string m_standardIconName;

        [SerializeField]
        [JsonProperty]
        public string m_largeIconName;

        [JsonProperty]
        [SerializeField]
        public string m_bannerIconName;

        [SerializeField]
        [JsonProperty]
        public string m_appStoreLinkiOS;

        [SerializeField]
        [JsonProperty]
        public string m_appStoreLinkAndroid;

        [SerializeField]
        [JsonProperty]
        public string m_appStoreLinkUniversal;

        /// <summary>
        /// The universal link takes priority; otherwise the link of the platform the game is built for.
        /// </summary>
        public string GetStoreLink()
        {
            if (!string.IsNullOrEmpty(m_appStoreLinkUniversal))
            {
                return m_appStoreLinkUniversal;
            }
            else
            {
                #if UNITY_IOS
                return m_appStoreLinkiOS;
                #else
                return m_appStoreLinkAndroid;
                #endif
            }
        }
    }
}
