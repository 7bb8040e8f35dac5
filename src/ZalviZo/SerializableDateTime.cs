using System;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace ZalviZo
{
	/// <summary>
	/// Stored as a string so both Unity and Json.NET can save it. An empty or null string reads
	/// back as no date.
	/// </summary>
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class SerializableDateTime
	{
		[JsonProperty]
		[SerializeField] private string m_dateString;

		public DateTime? Date
		{
			get
			{
				if (!string.IsNullOrEmpty(m_dateString))
				{
					// Written in the round-trip form below, which keeps the kind and every tick in
					// any culture; text saved before that is read in the current culture.
					DateTime date;
					if (DateTime.TryParseExact(m_dateString, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
					{
						return date;
					}
					return DateTime.Parse(m_dateString);
				}
				return null;
			}
			set
			{
				if (value.HasValue)
				{
					m_dateString = value.Value.ToString("o");
				}
				else
				{
					m_dateString = null;
				}
			}
		}
	}
}
