/*
 * Plain runtime copy of the game config that GameData fills by deserializing the downloaded
 * AppConfig text. Its field names match GameConfigData's, so JSON exported from that asset maps
 * onto these fields, apart from the export file name, which has no counterpart here.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;
using Newtonsoft.Json;

public class GameConfigDataIG
{
	[JsonProperty]
	public List<EligibilityConclusionStringPairing> m_gameConclusionData;

	[JsonProperty]
	public List<IAPOfferType> m_storePurchaseTypes;
	
	[JsonProperty]
	public List<CurrencyManager.CurrencyIAP> m_currencyPurchases;

	[JsonProperty]
	public List<LocalNotificationWithEligibility> m_localNotifications;

	[JsonProperty]
	public DailyGiftManager.DailyGiftDataStructure m_dailyGiftStructure;

	[JsonProperty]
	public List<LevelProgressAchievementData> m_levelProgressAchievementData;

	[JsonProperty]
	public PackCompleteRewardController.PackCompletePointBasedContainer m_packCompleteData;

	[JsonProperty]
	public ObvoTec.AdConfiguration m_adConfigurationiOS;

	[JsonProperty]
	public ObvoTec.AdConfiguration m_adConfigurationAndroid;

	[JsonProperty]
	public CrossPromotionData m_crossPromoData;

	[JsonProperty]
	public EventSaleData m_eventSaleData;

}
