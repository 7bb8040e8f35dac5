/*
 * Holds the whole game configuration as an editor asset, created from the Game Config asset menu.
 * It uses opt-in JSON, so only the fields marked JsonProperty are exported.
 */
using UnityEngine;
using ZalviZo;
using System.Collections.Generic;
using Newtonsoft.Json;

[CreateAssetMenu (menuName = "WordAlot/Game Config")]
[JsonObject(MemberSerialization.OptIn)]
public class GameConfigData : ScriptableObject
{
	[SerializeField]
	[JsonProperty]
	private string m_exportFileName;

	[SerializeField]
	[JsonProperty]
	public List<EligibilityConclusionStringPairing> m_gameConclusionData;

	[JsonProperty]
	[SerializeField]
	public List<IAPOfferType> m_storePurchaseTypes;

	[SerializeField]
	[JsonProperty]
	public List<CurrencyManager.CurrencyIAP> m_currencyPurchases;

	[JsonProperty]
	[SerializeField]
	public List<LocalNotificationWithEligibility> m_localNotifications;

	[JsonProperty]
	[SerializeField]
	public DailyGiftManager.DailyGiftDataStructure m_dailyGiftStructure;

	[SerializeField]
	[JsonProperty]
	public List<LevelProgressAchievementData> m_levelProgressAchievementData;

	[SerializeField]
	[JsonProperty]
	public PackCompleteRewardController.PackCompletePointBasedContainer m_packCompleteData;

	/// <summary>
	/// Kept per platform: GameData passes the iOS one under UNITY_IOS and the Android one
	/// otherwise.
	/// </summary>
	[JsonProperty]
	[SerializeField]
	public ObvoTec.AdConfiguration m_adConfigurationiOS;
	[JsonProperty]
	[SerializeField]
	public ObvoTec.AdConfiguration m_adConfigurationAndroid;

	[SerializeField]
	[JsonProperty]
	public CrossPromotionData m_crossPromoData;

	[JsonProperty]
	[SerializeField]
	public EventSaleData m_eventSaleData;

}
