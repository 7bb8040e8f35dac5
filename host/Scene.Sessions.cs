// Sessions: the local notification scheduler, and plain popups for the interruption registrants that have none yet.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// The scheduler reads the quiet hours from the AppConfig keys named here. A registrant whose popup
		// the scene does not give yet shows a plain one: a title and a close button.
		private void BuildSessions(GameObject root)
		{
			Obj("LocalNotificationScheduler", root).Add<LocalNotificationScheduler>(
				("m_doNotDisturbHourStart", "NOTIFICATION_DO_NOT_DISTURB_START_HOURS"), ("m_doNotDisturbHourEnd", "NOTIFICATION_DO_NOT_DISTURB_END_HOURS"));

			DailyGiftManager dailyGift = root.GetComponentInChildren<DailyGiftManager>();
			if (Fields.Get<GameObject>(dailyGift, "m_dailyGiftPopup") == null)
			{
				dailyGift.Set("m_dailyGiftPopup", PlainPopupPrefab("DailyGiftPopup", "DAILY GIFT"));
			}
			CrossPromotionManager crossPromotion = root.GetComponentInChildren<CrossPromotionManager>();
			if (Fields.Get<GameObject>(crossPromotion, "m_crossPromoPopup") == null)
			{
				crossPromotion.Set("m_crossPromoPopup", PlainPopupPrefab("CrossPromoPopup", "MORE GAMES"));
			}
		}

		private static GameObject PlainPopupPrefab(string name, string title)
		{
			return Prefab(() =>
			{
				GameObject root = Obj(name);
				Sprite(root, "Background", 800f, 1000f);
				Text(root, "Title", title);
				tk2dUIItem close = Button(root, "CloseButton", 300f, 150f);
				Text(close.gameObject, "Label", "CLOSE");
				close.gameObject.Add<PopupCloseButton>();
				return root;
			});
		}
	}

	// A popup's close button. In the engine's editor the button's own message is wired to the popup;
	// here this behaviour on the button does that wiring: a tap dismisses the popup on top.
	public class PopupCloseButton : MonoBehaviour
	{
		private void Awake()
		{
			GetComponent<tk2dUIItem>().OnClick += () => UIPopupManager.Instance.DismissCurrentPopup();
		}
	}
}
