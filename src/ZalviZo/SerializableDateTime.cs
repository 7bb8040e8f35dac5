using System;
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
					// Parses with the current culture, so it has to read the format written by
					// ToString below.
					return DateTime.Parse(m_dateString);
				}
				return null;
			}
			set
			{
				if (value.HasValue)
				{
					m_dateString = value.ToString();
				}
				else
				{
					m_dateString = null;
				}
			}
		}
	}
}
