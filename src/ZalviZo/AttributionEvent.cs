using UnityEngine;
using com.adjust.sdk;

namespace ZalviZo
{
	[System.Serializable]
	public class AttributionEvent
	{
		/// <summary>
		/// Name is the lookup key for EventForName and part of the once-only PlayerPrefs flag.
		/// </summary>
		public string Name;
		public bool FacebookAttributionEvent;
		public string EventCode_iOS;
		public string EventCode_GooglePlay;
		public string EventCode_Amazon;
		public string EventCode_Web;

		// Create an AdjustEvent from the Google Play event code and return it
		public AdjustEvent GetEvent()
		{
			return new AdjustEvent(EventCode_GooglePlay);
		}
	}
}
