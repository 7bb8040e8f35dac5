/*
 * Defines named eligibility checks against the save data model. Each class is registered under the
 * name in its attribute. StatementIsTrue reads the player's state and compares it with parameters
 * fetched by index from the condition. GetRequiredInts or GetRequiredFloats label those
 * parameters, one entry per index in the same order.
 */
using UnityEngine;


[EligibilityConditionStub("CoinsGreaterEqualTo")]
public class ElStub_CoinsGreaterEqualTo : EligibilityConditionStub
{
    /// <summary>
    /// Passes when hard currency is at least the int at index 0.
    /// </summary>
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        return SaveDataManager.Instance.GetSaveDataModel().GetHardCurrency() >= conditionData.GetInt(0);
    }

    public override string[] GetRequiredInts()
    {
        return new string[]{"Number of coins"};
    }
}


[EligibilityConditionStub("HasAllWallpapersUnlocked")]
public class ElStub_HasAllWallpapersUnlocked : EligibilityConditionStub
{
    /// <summary>
    /// Takes no parameters; it passes only when the save model reports that all themes are
    /// unlocked.
    /// </summary>
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        return SaveDataManager.Instance.GetSaveDataModel().AreAllThemesUnlocked();
    }
}


[EligibilityConditionStub("HasRatedGame")]
public class ElStub_HasRatedGame : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        return SaveDataManager.Instance.GetSaveDataModel().PlayerDidReview;
    }
}

[EligibilityConditionStub("HasSpentXDollars")]
public class ElStub_HasSpentXDollars : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        // The 0.01 margin makes the test stricter: a threshold of 0 needs at least 0.01 spent, and
        // a threshold of 1 needs 1.01.
        return SaveDataManager.Instance.GetSaveDataModel().GetSpentDollars() >= (conditionData.GetFloat(0) + 0.01f);
    }

    public override string[] GetRequiredFloats()
    {
        return new string[]{"Dollars spent"};
    }
}


[EligibilityConditionStub("HintsUsedIsAtLeast")]
public class ElStub_HintsUsedIsAtLeast : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        bool statementIsTrue = false;
        int hintsUsed = SaveDataManager.Instance.GetSaveDataModel().GetNumberHintsUsed();
        // Passes when the total number of hints used is at least the int at index 0.
        statementIsTrue = hintsUsed >= conditionData.GetInt(0);
        return statementIsTrue;
    }

    public override string[] GetRequiredInts()
    {
        return new string[]{"Number of Hints Used"};
    }
}


[EligibilityConditionStub("HintsUsedPerLevelAtLeast")]
public class ElStub_HintsUsedPerLevelAtLeast : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        bool statementIsTrue = false;
        int hintsUsed = SaveDataManager.Instance.GetSaveDataModel().GetNumberHintsUsed();
        int levelsCompleted = SaveDataManager.Instance.GetSaveDataModel().GetNumberOfLevelsCompleted();

        // With no completed levels the check fails instead of dividing by zero. Otherwise 6 hints
        // over 4 levels gives 1.5, which passes a threshold of 1.5.
        if (levelsCompleted > 0)
        {
            statementIsTrue = ((float)hintsUsed / (float)levelsCompleted) >= conditionData.GetFloat(0);
        }
        return statementIsTrue;
    }

    public override string[] GetRequiredFloats()
    {
        return new string[]{ "Number of Hints Used Per Level" };
    }
}


[EligibilityConditionStub("Last IAP Discount Received X Minutes Ago")]
public class ElStub_IAPOfferDiscountReceivedXMinutesAgo : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        // The comparison is strictly greater: with 30 configured, exactly 30 minutes since the
        // last offer fails.
        return SaveDataManager.Instance.GetSaveDataModel().GetTimeSinceLastOfferShown().TotalMinutes > conditionData.GetInt(0);
    }

    public override string[] GetRequiredInts()
    {
        return new string[]{"Minutes since last IAP Offer Discount"};
    }
}

[EligibilityConditionStub("MinutesSinceLastPurchaseGreaterThan")]
public class ElStub_MinutesSinceLastPurchaseGreaterThan : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        System.DateTime lastPurchase = SaveDataManager.Instance.GetSaveDataModel().GetLastPurchaseTime();
        // Elapsed time from the last purchase to UtcNow must be strictly more than the configured
        // minutes.
        return (System.DateTime.UtcNow - lastPurchase).TotalMinutes > conditionData.GetInt(0);
    }

    public override string[] GetRequiredInts()
    {
        return new string[]{ "Minutes passed" };
    }
}

[EligibilityConditionStub("NumberOfCompletedLevelsIsAtLeast")]
public class ElStub_NumberOfCompletedLevelsIsAtLeast : EligibilityConditionStub
{
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        return SaveDataManager.Instance.GetSaveDataModel().GetNumberOfLevelsCompleted() >= conditionData.GetInt(0);
    }

    public override string[] GetRequiredInts()
    {
        return new string[]{"Levels required to be completed"};
    }
}


[EligibilityConditionStub("OfferReceivedXDaysAgoIs")]
public class ElStub_OfferReceivedXDaysAgoIs : EligibilityConditionStub
{
    /// <summary>
    /// Int 0 picks a past claim through GetDailyGiftClaimedXTimesAgo, with 0 the latest. Int 1 is a
    /// GiftRewardType compared as an int. If no claim exists at that position, the check fails.
    /// </summary>
    public override bool StatementIsTrue(EligibilityCondition conditionData)
    {
        bool statementIsTrue = false;

        DailyGiftManager.LockedInGift claimedGift =
            SaveDataManager.Instance.GetSaveDataModel().GetDailyGiftClaimedXTimesAgo(conditionData.GetInt(0));

        if (claimedGift == null)
        {
            return false;
        }

        statementIsTrue = (int)claimedGift.m_giftType == conditionData.GetInt(1);

        return statementIsTrue;
    }

    public override string[] GetRequiredInts()
    {
        return new string[]{"Days ago (0 is most recent)", "Offer type ENUM"};
    }

    public override System.Type[] GetIntEnumTypes()
    {
        // Null for the first int leaves it a plain number, while the second is tied to
        // GiftRewardType to match the int cast above.
        return new System.Type[]{null, typeof(DailyGiftManager.GiftRewardType)};
    }
}
