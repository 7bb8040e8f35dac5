// Stands in for Google Play Games' PlayGamesPlatform: a stand-in player signs in, achievements keep their progress.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using StandIns;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	// Answers come a frame later, as from the Play Games service. Progress (percent) and steps are kept in the data
	// folder, read again at each start.
	public class PlayGamesPlatform : ISocialPlatform
	{
		class Kept
		{
			public Dictionary<string, double> progress = new Dictionary<string, double>();
			public Dictionary<string, int> steps = new Dictionary<string, int>();
		}

		public static readonly List<string> Told = new List<string>();
		static Kept s_kept = new Kept();
		public static Dictionary<string, double> Progress => s_kept.progress;
		public static Dictionary<string, int> Steps => s_kept.steps;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		static bool s_signedIn;

		static string KeptFile => Path.Combine(Application.persistentDataPath, "PlayGames.json");

		class Player : ILocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				Tell("Authenticate");
				Later.Run(() =>
				{
					s_signedIn = true;
					Tell("signed in");
					callback?.Invoke(true);
				});
			}
		}

		readonly Player m_player = new Player();

		public ILocalUser localUser => m_player;

		public static void Activate()
		{
			Social.Active = Instance;
			s_kept = File.Exists(KeptFile) ? JsonConvert.DeserializeObject<Kept>(File.ReadAllText(KeptFile)) : new Kept();
			Tell("Activate");
		}

		public void SignOut()
		{
			s_signedIn = false;
			Tell("SignOut");
		}

		public void ShowAchievementsUI()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, double> p in Progress)
			{
				lines.Add(p.Key + " " + p.Value.ToString(CultureInfo.InvariantCulture) + "%");
			}
			foreach (KeyValuePair<string, int> s in Steps)
			{
				lines.Add(s.Key + " " + s.Value + " steps");
			}
			Tell("ShowAchievementsUI: " + (lines.Count > 0 ? string.Join(", ", lines) : "none"));
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Answer("ReportProgress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture), callback, () =>
			{
				Progress.TryGetValue(achievementID, out double had);
				Progress[achievementID] = Math.Max(had, progress);
			});
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Answer("IncrementAchievement " + achievementID + " +" + steps, callback, () =>
			{
				Steps.TryGetValue(achievementID, out int had);
				// Steps are not capped at the achievement's total, which the service does.
				Steps[achievementID] = had + steps;
			});
		}

		static void Answer(string what, Action<bool> callback, Action record)
		{
			bool signedIn = s_signedIn;
			Tell(what + (signedIn ? "" : " refused: not signed in"));
			if (signedIn)
			{
				record();
				File.WriteAllText(KeptFile, JsonConvert.SerializeObject(s_kept));
			}
			Later.Run(() => callback?.Invoke(signedIn));
		}

		static void Tell(string what)
		{
			Told.Add(what);
			Debug.Log("[PlayGames] " + what);
		}
	}
}
