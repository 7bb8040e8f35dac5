using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
	// Sends analytics events to the backend's event log. Events logged before the client exists are dropped.
	public class DavinciEvents : Methods
	{
		// The event's name is the header; its data travels as track vars.
		public static void LogCustomEvent(string eventName, Dictionary<string, object> data)
		{
			if (QueueExecutor == null)
			{
				return;
			}
			RequestRegisterEvents request = new RequestRegisterEvents() { header = eventName, events = new List<string>() };
			request.AddTrackVarsFromDictionary(data);
			QueueExecutor.QueueRequest(request);
		}

		public static void LogEvent(Event guiEvent, params string[] events)
		{
			if (QueueExecutor == null)
			{
				return;
			}
			QueueExecutor.QueueRequest(new RequestRegisterEvents() { header = guiEvent.ToString(), events = new List<string>(events) });
		}
	}
}
