// Sessions: the local notification scheduler, and a plain cross-promotion popup until the scene has its own.
using UnityEngine;

namespace Host
{
	public partial class Scene
	{
		// The scheduler reads the quiet hours from the AppConfig keys named here. Without its popup the
		// cross-promotion shows nothing; the plain one has a title and a close button.
		private void BuildSessions(GameObject root)
		{
			Obj("LocalNotificationScheduler", root).Add<LocalNotificationScheduler>(
				("m_doNotDisturbHourStart", "NOTIFICATION_DO_NOT_DISTURB_START_HOURS"), ("m_doNotDisturbHourEnd", "NOTIFICATION_DO_NOT_DISTURB_END_HOURS"));

			CrossPromotionManager crossPromotion = root.GetComponentInChildren<CrossPromotionManager>();
			if (Fields.Get<GameObject>(crossPromotion, "m_crossPromoPopup") == null)
			{
				crossPromotion.Set("m_crossPromoPopup", MessagePopupPrefab("CrossPromoPopup", "MORE GAMES"));
			}
		}
	}
}
