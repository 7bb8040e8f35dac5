// Sessions: the local notification scheduler, and plain popups for the interruption registrants that have none yet.
using UnityEngine;

namespace Host
{
	public partial class Scene
	{
		// The scheduler reads the quiet hours from the AppConfig keys named here. A registrant whose popups
		// the scene does not give yet shows plain ones: a title and a close button.
		private void BuildSessions(GameObject root)
		{
			Obj("LocalNotificationScheduler", root).Add<LocalNotificationScheduler>(
				("m_doNotDisturbHourStart", "NOTIFICATION_DO_NOT_DISTURB_START_HOURS"), ("m_doNotDisturbHourEnd", "NOTIFICATION_DO_NOT_DISTURB_END_HOURS"));

			EventSaleManager sales = root.GetComponentInChildren<EventSaleManager>();
			if (Fields.Get<GameObject[]>(sales, "m_eventPopupsToShow").Length == 0)
			{
				sales.Set("m_eventPopupsToShow", new[] { MessagePopupPrefab("SalePopup", "SALE"),
					MessagePopupPrefab("CoinSalePopup", "COINS ON SALE"), MessagePopupPrefab("WallpaperSalePopup", "WALLPAPERS ON SALE") });
			}
			DailyGiftManager dailyGift = root.GetComponentInChildren<DailyGiftManager>();
			if (Fields.Get<GameObject>(dailyGift, "m_dailyGiftPopup") == null)
			{
				dailyGift.Set("m_dailyGiftPopup", MessagePopupPrefab("DailyGiftPopup", "DAILY GIFT"));
			}
			CrossPromotionManager crossPromotion = root.GetComponentInChildren<CrossPromotionManager>();
			if (Fields.Get<GameObject>(crossPromotion, "m_crossPromoPopup") == null)
			{
				crossPromotion.Set("m_crossPromoPopup", MessagePopupPrefab("CrossPromoPopup", "MORE GAMES"));
			}
		}
	}
}
