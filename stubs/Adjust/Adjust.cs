// Stands in for the Adjust attribution SDK (com.adjust.sdk): records and prints the start and each tracked event.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }

	public class AdjustConfig
	{
		internal readonly string m_appToken;
		internal readonly AdjustEnvironment m_environment;

		public AdjustConfig(string appToken, AdjustEnvironment environment)
		{
			m_appToken = appToken;
			m_environment = environment;
		}
	}

	public class AdjustEvent
	{
		readonly string m_eventToken;
		string m_revenue;
		string m_transactionId;
		string m_receipt;

		public AdjustEvent(string eventToken)
		{
			m_eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency) => m_revenue = amount.ToString(CultureInfo.InvariantCulture) + " " + currency;
		public void setTransactionId(string transactionId) => m_transactionId = transactionId;
		public void setReceipt(string receipt, string transactionId)
		{
			m_receipt = receipt;
			m_transactionId = transactionId;
		}

		public override string ToString()
		{
			return m_eventToken + (m_revenue != null ? " revenue " + m_revenue : "") + (m_transactionId != null ? " transaction " + m_transactionId : "")
				+ (m_receipt != null ? " receipt " + m_receipt : "");
		}
	}

	public static class Adjust
	{
		public static readonly List<string> Told = new List<string>();

		/// <summary>
		/// start and trackEvent only add a line to Told and to the Unity log, whereas the Adjust
		/// SDK sends the session and the events to its servers.
		/// </summary>
		public static void start(AdjustConfig adjustConfig) => Tell("start " + adjustConfig.m_appToken + " " + adjustConfig.m_environment);
		public static void trackEvent(AdjustEvent adjustEvent) => Tell("trackEvent " + adjustEvent);

		static void Tell(string what)
		{
			Told.Add(what);
			Debug.Log("[Adjust] " + what);
		}
	}
}
