/*
 * Checks eligibility conditions and conclusions, each deserialized straight from JSON with
 * Json.NET using the field names the configuration carries. Conditions are tested on platform,
 * day-of-week and local-time rules and on when they expire. Conclusions are tested on how they
 * pick among their results. The last test boots the game so the rules that read the save see a
 * live SaveDataModel, which it changes between checks.
 */
using System;
using Newtonsoft.Json;
using Xunit;

public class EligibilityTests
{
	/// <summary>
	/// A JSON with only m_conditionType gives an unnegated rule, as Pass and Fail below rely on.
	/// </summary>
	static EligibilityCondition Condition(string json)
	{
		return JsonConvert.DeserializeObject<EligibilityCondition>(json);
	}

	/// <summary>
	/// On the test host the Android rule holds and the iOS rule does not; the last row shows an
	/// unknown rule stays false even when negated.
	/// </summary>
	[Theory]
	[InlineData("PlatformIsAndroid", false, true)]
	[InlineData("PlatformIsAndroid", true, false)]
	[InlineData("PlatformIsIOS", true, true)]
	[InlineData("NoSuchRule", true, false)]
	public void ConditionAsksItsRuleAndNegationFlipsItButUnknownRulesFail(string rule, bool negated, bool expected)
	{
		var c = Condition("{\"m_conditionType\":\"" + rule + "\",\"m_statementShouldBeFalse\":" + (negated ? "true" : "false") + "}");
		Assert.Equal(expected, c.GetIsValid());
	}

	/// <summary>
	/// Day numbers are DayOfWeek's, with Sunday as 0. A start above the end wraps the week, so 5 to
	/// 1 covers 5, 6, 0 and 1.
	/// </summary>
	[Theory]
	[InlineData(2, 4, "234")]
	[InlineData(5, 1, "5601")]
	public void DayOfWeekRangeIsInclusiveAndWrapsTheWeek(int start, int end, string covered)
	{
		var c = Condition("{\"m_conditionType\":\"LocalDayOfWeek\",\"m_genericInt\":[" + start + "," + end + "]}");
		Assert.Equal(covered.Contains(((int)DateTime.Now.DayOfWeek).ToString()), c.GetIsValid());
	}

	[Fact]
	public void DayOfWeekExpiresAtTheMidnightEndingTheDayThatCounts()
	{
		int today = (int)DateTime.Now.DayOfWeek;
		// With today as d, the range runs from (d + 2) % 7 round the week to d, so it holds every
		// day but d + 1; for d = 3 it is [5,3].
		string ints = "\"m_genericInt\":[" + (today + 2) % 7 + "," + today + "]";
		var plain = Condition("{\"m_conditionType\":\"LocalDayOfWeek\"," + ints + "}");
		var negated = Condition("{\"m_conditionType\":\"LocalDayOfWeek\",\"m_statementShouldBeFalse\":true," + ints + "}");
		var noExpiry = Condition("{\"m_conditionType\":\"PlatformIsAndroid\"}");

		Assert.True(plain.HasExpiry());
		// The plain rule holds today and lapses at the local midnight ending today, returned in
		// UTC.
		Assert.Equal(DateTime.Now.Date.AddDays(1).ToUniversalTime(), plain.GetNextExpiry());
		// Negated, it expires at the midnight ending day d + 2, the range's first day.
		Assert.Equal(DateTime.Now.Date.AddDays(3).ToUniversalTime(), negated.GetNextExpiry());
		Assert.False(noExpiry.HasExpiry());
		// A rule with no expiry reports DateTime.MaxValue.
		Assert.Equal(DateTime.MaxValue, noExpiry.GetNextExpiry());
	}

	[Theory]
	[InlineData("LocalTimeIsGreaterThan", 0, true)]
	[InlineData("LocalTimeIsGreaterThan", 1, false)]
	[InlineData("LocalTimeIsLessThan", 0, false)]
	[InlineData("LocalTimeIsLessThan", 1, true)]
	public void LocalTimeIsComparedWithTheStartOfTheGivenDay(string rule, int days, bool expected)
	{
		// The date is written at 23:54 with no zone, but the rule compares now with midnight at
		// the start of that date, so GreaterThan holds for today and LessThan holds for tomorrow.
		var date = DateTime.Now.Date.AddDays(days).AddHours(23.9).ToString("yyyy-MM-ddTHH:mm:ss");
		var c = Condition("{\"m_conditionType\":\"" + rule + "\",\"m_serializedDateTime\":[{\"m_dateString\":\"" + date + "\"}]}");
		Assert.Equal(expected, c.GetIsValid());
	}

	const string Pass = "{\"m_conditionType\":\"PlatformIsAndroid\"}";
	const string Fail = "{\"m_conditionType\":\"PlatformIsIOS\"}";

	/// <summary>
	/// The first result never passes; the second is taken only when all its conditions pass, else
	/// the third, whose null condition list counts as passing.
	/// </summary>
	[Theory]
	[InlineData("[" + Fail + "]", "[" + Pass + "," + Pass + "]", "second")]
	[InlineData("[" + Fail + "]", "[" + Pass + "," + Fail + "]", "third")]
	[InlineData("[" + Fail + "]", "[" + Fail + "," + Pass + "]", "third")]
	public void ConclusionTakesTheFirstRuleWhoseConditionsAllPass(string first, string second, string expected)
	{
		var conclusion = JsonConvert.DeserializeObject<EligibilityConclusionString>("{\"m_default\":\"default\",\"m_listOfResults\":[" +
			"{\"m_value\":\"first\",\"m_eligibiltyConditions\":" + first + "}," +
			"{\"m_value\":\"second\",\"m_eligibiltyConditions\":" + second + "}," +
			"{\"m_value\":\"third\",\"m_eligibiltyConditions\":null}]}");
		Assert.Equal(expected, conclusion.GetValue());
	}

	[Fact]
	public void ConclusionFallsBackToItsDefault()
	{
		var conclusion = JsonConvert.DeserializeObject<EligibilityConclusionString>("{\"m_default\":\"default\",\"m_listOfResults\":[" +
			"{\"m_value\":\"first\",\"m_eligibiltyConditions\":[" + Fail + "]}]}");
		Assert.Equal("default", conclusion.GetValue());
	}

	static bool Holds(string rule, string values)
	{
		// values is the raw JSON of the rule's arguments, joined after its type.
		return Condition("{\"m_conditionType\":\"" + rule + "\"," + values + "}").GetIsValid();
	}

	[Fact]
	public void SaveBackedRulesReadThePlayersProgress()
	{
		using var game = new BootedGame();
		var model = SaveDataManager.Instance.GetSaveDataModel();
		var pack = GameData.Instance.GetAllCategoryGroups()[0].BoardGroups[0];

		Assert.False(Holds("NumberOfCompletedLevelsIsAtLeast", "\"m_genericInt\":[1]"));
		model.MarkLevelComplete(pack, pack.GetBoardTemplates(GameState.Instance.GetGameDataLanguageCode())[0]);
		Assert.True(Holds("NumberOfCompletedLevelsIsAtLeast", "\"m_genericInt\":[1]"));

		Assert.False(Holds("HintsUsedIsAtLeast", "\"m_genericInt\":[1]"));
		model.AddUsedHint();
		Assert.True(Holds("HintsUsedIsAtLeast", "\"m_genericInt\":[1]"));

		// Spending 0.99 does not satisfy the 0.99 threshold; the rule holds only once the total
		// reaches 1.99.
		model.IncreaseSpentDollars(0.99f);
		Assert.False(Holds("HasSpentXDollars", "\"m_genericFloat\":[0.99]"));
		model.IncreaseSpentDollars(1f);
		Assert.True(Holds("HasSpentXDollars", "\"m_genericFloat\":[0.99]"));

		var coins = model.GetHardCurrency();
		Assert.True(Holds("CoinsGreaterEqualTo", "\"m_genericInt\":[" + coins + "]"));
		Assert.False(Holds("CoinsGreaterEqualTo", "\"m_genericInt\":[" + (coins + 1) + "]"));

		Assert.False(Holds("HasAllWallpapersUnlocked", "\"m_genericInt\":[]"));
		model.SetAllThemesUnlocked();
		Assert.True(Holds("HasAllWallpapersUnlocked", "\"m_genericInt\":[]"));

		Assert.False(Holds("OfferReceivedXDaysAgoIs", "\"m_genericInt\":[0,0]"));
		model.GetDailyGiftLastClaimedTime();
		model.ClaimDailyGift(new DailyGiftManager.LockedInGift { m_giftType = DailyGiftManager.GiftRewardType.FreeTheme });
		model.ClaimDailyGift(new DailyGiftManager.LockedInGift { m_giftType = DailyGiftManager.GiftRewardType.Coins });
		// Before any claim [0,0] fails; after a FreeTheme claim and then a Coins claim, [0,0] and
		// [1,4] hold while [1,0] and [2,0] do not.
		Assert.True(Holds("OfferReceivedXDaysAgoIs", "\"m_genericInt\":[0,0]"));
		Assert.True(Holds("OfferReceivedXDaysAgoIs", "\"m_genericInt\":[1,4]"));
		Assert.False(Holds("OfferReceivedXDaysAgoIs", "\"m_genericInt\":[1,0]"));
		Assert.False(Holds("OfferReceivedXDaysAgoIs", "\"m_genericInt\":[2,0]"));
	}
}
