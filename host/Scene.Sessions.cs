// Sessions: the local notification scheduler.
using UnityEngine;

namespace Host
{
	public partial class Scene
	{
		// The scheduler reads the quiet hours from the AppConfig keys named here.
		private void BuildSessions(GameObject root)
		{
			Obj("LocalNotificationScheduler", root).Add<LocalNotificationScheduler>(
				("m_doNotDisturbHourStart", "NOTIFICATION_DO_NOT_DISTURB_START_HOURS"), ("m_doNotDisturbHourEnd", "NOTIFICATION_DO_NOT_DISTURB_END_HOURS"));
		}
	}
}
