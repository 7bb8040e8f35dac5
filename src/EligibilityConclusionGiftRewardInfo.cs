/*
 * Resolves a gift's reward values from ordered alternatives. GetValue returns the first entry
 * whose conditions all hold and falls back to m_default. An entry with null or no conditions
 * always matches, so one placed early hides every entry after it.
 */
using UnityEngine;
using Newtonsoft.Json;


[System.Serializable, JsonObject(MemberSerialization.OptIn)]
public class EligibilityConclusionGiftRewardInfo
{
    [System.Serializable]
    public class EligibilityAndValue
    {
        [JsonProperty][SerializeField]public DailyGiftManager.DailyGiftRewardInfo m_value;
        [SerializeField, JsonProperty]public EligibilityCondition[] m_eligibiltyConditions;
    }

    [JsonProperty][SerializeField]EligibilityAndValue[] m_listOfResults;
    [SerializeField, JsonProperty]DailyGiftManager.DailyGiftRewardInfo m_default;

    public void SetDefault(DailyGiftManager.DailyGiftRewardInfo defaultVal)
    {
        m_default = defaultVal;
    }

    public DailyGiftManager.DailyGiftRewardInfo GetValue()
    {
        DailyGiftManager.DailyGiftRewardInfo result = m_default;

        if (m_listOfResults != null)
        {
            foreach (EligibilityAndValue eav in m_listOfResults)
            {
                bool eligible = true;

                if (eav.m_eligibiltyConditions != null)
                {
                    foreach (EligibilityCondition ec in eav.m_eligibiltyConditions)
                    {
                        // &= still calls GetIsValid on every remaining condition after one fails.
                        eligible &= ec.GetIsValid();
                    }
                }

                if (eligible)
                {
                    result = eav.m_value;
                    break;
                }
            }
        }
        return result;
    }
}
