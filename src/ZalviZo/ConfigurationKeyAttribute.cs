using UnityEngine;

namespace ZalviZo
{
	// Marks string fields holding an AppConfiguration key name, as in LocalNotificationScheduler.
	public class ConfigurationKeyAttribute : PropertyAttribute {}
}
