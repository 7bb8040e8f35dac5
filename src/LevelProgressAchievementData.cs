/*
 * Pairs an achievement id with the completed-level count at or above which Achievements reports
 * it.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class LevelProgressAchievementData
{
	[JsonProperty]
	[SerializeField]
	public string m_achievementId;

	[JsonProperty]
	[SerializeField]
	public int m_levelsCompleted;
}
