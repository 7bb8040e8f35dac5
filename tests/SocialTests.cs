using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using GooglePlayGames;
using Host;
using Parse;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Facebook, Google Play Games and Parse (issue 16): login states, the picture, app requests, achievements,
// messages and config.
public class SocialTests : GameTest
{
	/// <summary>
	/// The most recently built scene; each Start replaces it, so panel lookups follow the newest
	/// build.
	/// </summary>
	private Scene m_scene;

	/// <summary>
	/// The store picks the build flavour: "googleplay" by default, while "amazon" turns Google Play
	/// off.
	/// </summary>
	private void Start(string store = "googleplay", bool debug = false)
	{
		m_scene = Scene.Build(new HostOptions { DataDir = m_data, Store = store, Debug = debug });
		EngineLoop.RunUntilIdle();
	}

	private string Shown(GameObject panel)
	{
		// Names of the active children joined by commas, so "LoggedIn" means that child alone is
		// shown; two active children would give both names.
		return string.Join(",", panel.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
	}

	/// <summary>
	/// Null until a texture is assigned; the true argument finds the controller even while it is
	/// inactive.
	/// </summary>
	private Texture Picture => Fields.Get<MeshRenderer>(m_scene.FacebookPanel.GetComponentInChildren<FacebookTextureQuadController>(true), "m_renderer").material.mainTexture;

	[Fact]
	public void FacebookLoginLoadsTheProfilePictureAndRequestsAndLogoutReturns()
	{
		Start();
		Assert.True(FacebookManager.Instance.IsInitialised());
		Assert.Equal("LoggedOut", Shown(m_scene.FacebookPanel));
		// Sent before login, so the first fetch after login returns exactly this one request.
		string request = Server.Graph.SendToPlayer(StandInPlayer.Friends[0], "A gift for you", "gift");
		List<FacebookAppRequest> fetched = null;
		// Every fetch assigns the list; setting fetched back to null lets a later wait detect the
		// next fetch.
		FacebookAppRequestFetcher.Instance.OnAppRequestsFetched += list => fetched = list;

		Tap("FacebookLogin");
		Until(() => fetched != null && Picture != null);
		Assert.Equal("LoggedIn", Shown(m_scene.FacebookPanel));
		Assert.True(FacebookManager.Instance.HasInitialisedProfile());
		Assert.Equal("Alex Player", FacebookManager.Instance.Profile.ProfileData.Name);
		Assert.True(FacebookManager.Instance.HasInitialisedFriendList());
		FacebookAppRequest fromFriend = Assert.Single(fetched);
		Assert.Equal((request, "Robin Friend", "gift"), (fromFriend.id, fromFriend.from.name, fromFriend.data));
		Assert.Equal((256, 256), (Picture.width, Picture.height));
		// The picture is cached on disk under the player's id and the 256 size.
		Assert.True(File.Exists(Path.Combine(m_data, "ImgCache_" + StandInPlayer.Me.Id + "_256_.png")));

		// Each resume fetches the pending requests again.
		fetched = null;
		EngineLoop.Pause(true);
		EngineLoop.Pause(false);
		Until(() => fetched != null);
		Assert.Single(fetched);

		Tap("FacebookLogout");
		Assert.Equal("LoggedOut", Shown(m_scene.FacebookPanel));
		Assert.False(FB.IsLoggedIn);
		Assert.Null(FacebookManager.Instance.Profile);
		// Logout reports an empty request list through the same event.
		Assert.Empty(fetched);
	}

	[Fact]
	public void FieldRequestsAndAppRequestsAnswerTheirCallersAndKeepWhatWasLoaded()
	{
		// A copy of the shared friend list, restored in the finally block because the test clears
		// it.
		List<StandInUser> friends = StandInPlayer.Friends.ToList();
		try
		{
			Start();
			Shell.Tap("FacebookLogin");
			// The profile object exists before its data arrives, so HasData is still false and the
			// name null; at most 100 frames are allowed.
			for (int frame = 0; FacebookManager.Instance.Profile == null; frame++)
			{
				Assert.True(frame < 100, "no profile");
				EngineLoop.Frame();
			}
			FacebookProfileData me = FacebookManager.Instance.Profile.ProfileData;
			Assert.False(me.HasData);
			Assert.Null(me.ValueForField("name"));
			Until(() => FacebookManager.Instance.HasInitialisedFriendList());

			// A callback that asks for another field is called back for that one too.
			bool called = false;
			// The second request is made from inside the first callback, so called becomes true
			// only if that nested request is answered as well.
			me.RequestField("picture", () => me.RequestField("currency", () => called = true));
			Until(() => called);

			// Friends keep their names when asked for a field; with no friends the callback comes at once.
			int answered = 0;
			FacebookFriendList list = FacebookManager.Instance.FriendList;
			list.RequestFieldOnFriends("picture", () => answered++);
			Until(() => answered == 1);
			Assert.Equal("Robin Friend", list[friends[0].Id].Name);
			StandInPlayer.Friends.Clear();
			FacebookManager.Instance.StartCoroutine(list.RefreshFriendData());
			EngineLoop.RunUntilIdle();
			// With no friends after the refresh the callback runs at once, so answered is 2
			// without any waiting.
			list.RequestFieldOnFriends("picture", () => answered++);
			Assert.Equal(2, answered);

			// A request to one who is no longer a friend fails with a plain text error: it is done, and failed.
			FacebookAppRequestWaiter request = new FacebookAppRequestWaiter(new[] { friends[0].Id }, OGActionType.SEND, null, "Gift", "A gift for you");
			Until(() => request.IsDone());
			Assert.False(request.WasSuccess());
		}
		finally
		{
			StandInPlayer.Friends.Clear();
			StandInPlayer.Friends.AddRange(friends);
		}
	}

	[Fact]
	public void ANewStartWithTheKeptLoginShowsThePictureFromDisk()
	{
		Start();
		Tap("FacebookLogin");
		Until(() => Picture != null);
		// Picture fetches so far; an unchanged count after the restart shows the picture came from
		// the disk cache.
		int pictureRequests = Server.StandInServer.Received().Count(r => r.Key.Contains("/picture"));
		// Writes the player prefs so the next start finds the kept login.
		PlayerPrefs.Save();

		Start();
		Until(() => Picture != null);
		Assert.Equal("LoggedIn", Shown(m_scene.FacebookPanel));
		Assert.Equal(256, Picture.width);
		Assert.Equal(pictureRequests, Server.StandInServer.Received().Count(r => r.Key.Contains("/picture")));
	}

	[Fact]
	public void APictureThatCannotBeFetchedWhileOfflineRaisesNoFault()
	{
		Start();
		string picture = Scene.GraphHost + StandInPlayer.Me.Id + "/picture?width";
		// Port 1 on loopback refuses the connection, so the picture fetch fails.
		Server.UrlMap.Set(picture, "http://127.0.0.1:1/");
		List<string> faults = new List<string>();
		// Only exceptions are recorded; other log types are ignored.
		Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) faults.Add(text); };
		Application.logMessageReceivedThreaded += log;

		Tap("FacebookLogin");
		EngineLoop.RunFor(1f);
		Application.logMessageReceivedThreaded -= log;
		Server.UrlMap.Set(picture, m_scene.ServerUrl + "graph/" + StandInPlayer.Me.Id + "/picture?width");

		Assert.Equal("LoggedIn", Shown(m_scene.FacebookPanel));
		Assert.Null(Picture);
		Assert.Empty(faults);
	}

	[Fact]
	public void GooglePlaySignsInAtStartAndByButtonOnlyInTheGooglePlayBuild()
	{
		Start();
		Assert.Equal(GooglePlayServicesManager.ConnectionState.LoggedIn, GooglePlayServicesManager.Instance.State);
		Assert.Equal("SignedIn", Shown(m_scene.GooglePlayPanel));

		Tap("GooglePlaySignOut");
		Assert.Equal("SignedOut", Shown(m_scene.GooglePlayPanel));
		// Shell.Tap does not run until idle, so one frame shows the in-between SigningIn state.
		Shell.Tap("GooglePlaySignIn");
		EngineLoop.Frame();
		Assert.Equal("SigningIn", Shown(m_scene.GooglePlayPanel));
		EngineLoop.RunUntilIdle();
		Assert.Equal("SignedIn", Shown(m_scene.GooglePlayPanel));
		Tap("Achievements");
		Assert.StartsWith("ShowAchievementsUI", PlayGamesPlatform.Told.Last());

		PlayGamesPlatform.Told.Clear();
		// The amazon build hides the panel, stays logged out and makes no call at all on the
		// platform.
		Start("amazon");
		Assert.False(m_scene.GooglePlayPanel.activeSelf);
		Assert.Equal(GooglePlayServicesManager.ConnectionState.LoggedOut, GooglePlayServicesManager.Instance.State);
		Assert.Empty(PlayGamesPlatform.Told);
	}

	[Fact]
	public void AchievementsAreReportedAtTheirThresholdsOnceSignedIn()
	{
		// The debug build adds the GUI with the "Complete current level and move on" button.
		Start(debug: true);
		// Achievement ids whose progress has reached 100, sorted so the comparison does not depend
		// on report order.
		Func<string[]> reported = () => PlayGamesPlatform.Progress.Where(p => p.Value == 100).Select(p => p.Key).OrderBy(k => k).ToArray();
		Action<int> complete = count =>
		{
			for (int i = 0; i < count; i++)
			{
				EngineLoop.PressGui("Complete current level and move on");
				EngineLoop.RunUntilIdle();
			}
		};

		// One reached while signed out is reported at the next completion once signed in.
		Tap("GooglePlaySignOut");
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		EngineLoop.PressGui("DEBUG");
		EngineLoop.RunUntilIdle();
		complete(1);
		// One level completed while signed out reports nothing yet.
		Assert.Equal(1, SaveDataManager.Instance.GetSaveDataModel().GetNumberOfLevelsCompleted());
		Assert.Empty(reported());
		GooglePlayServicesManager.Instance.LogIn();
		complete(1);
		Assert.Equal(new[] { "achievement_first_puzzle" }, reported());
		// Levels 3 and 4 report nothing new; the fifth completion reports five puzzles.
		complete(2);
		Assert.Equal(new[] { "achievement_first_puzzle" }, reported());
		complete(1);
		Assert.Equal(new[] { "achievement_first_puzzle", "achievement_five_puzzles" }, reported());
		Assert.Equal(5, SaveDataManager.Instance.GetSaveDataModel().GetNumberOfLevelsCompleted());
		// The open panel holds input off (InputLayerInterface outlives the scene).
		EngineLoop.PressGui("CLOSE");
		EngineLoop.RunUntilIdle();
	}

	[Fact]
	public async System.Threading.Tasks.Task DismissedMessagesStayDismissedAfterARestart()
	{
		// A null user addresses the message to everyone; the next one is addressed to the current
		// user.
		string everyone = ParseServer.AddMessage(null, "team", new Dictionary<string, object> { { "text", "Welcome" } });
		string mine = ParseServer.AddMessage(ParseUser.CurrentUser.ObjectId, "team", new Dictionary<string, object> { { "text", "For you" } });
		Func<string[]> messages = () =>
		{
			bool done = false;
			ParseMessageManager.Instance.StartCoroutine(Refresh(() => done = true));
			Until(() => done);
			// Keeps only these two ids, so other messages on the server do not affect the checks.
			return ParseMessageManager.Instance.AllMessages.Select(m => m.ObjectId).Where(id => id == everyone || id == mine).ToArray();
		};
		Start();
		Assert.Equal(new[] { everyone, mine }, messages());

		// Loops over a copy, since AllMessages empties as the dismissals complete.
		foreach (ParseMessage message in ParseMessageManager.Instance.AllMessages.ToList())
		{
			message.DismissMessage();
		}
		Until(() => ParseMessageManager.Instance.AllMessages.Count == 0);
		Assert.Empty(ParseMessageManager.Instance.AllMessages);

		// The one for everyone stays on the server but hidden; the player's own is deleted there.
		Start();
		Assert.Empty(messages());
		// Calls the cloud function directly to see what the server still holds.
		List<object> onServer = await ParseCloud.CallFunctionAsync<List<object>>("fetchMessages", new Dictionary<string, object>());
		Assert.Equal(new[] { everyone }, onServer.Cast<ParseMessage>().Select(m => m.ObjectId).Where(id => id == everyone || id == mine));
	}

	private static System.Collections.IEnumerator Refresh(Action done)
	{
		// Waits for RefreshMessages to finish before signalling, so the caller sees a finished
		// refresh.
		yield return ParseMessageManager.Instance.StartCoroutine(ParseMessageManager.Instance.RefreshMessages());
		done();
	}

	[Fact]
	public void ParseConfigIsFetchedAgainOnANewSession()
	{
		Start();
		ParseServer.SetConfig("SOCIAL_TEST_VALUE", 7);
		int value = 0;
		// Config set after the start has not been fetched yet.
		Assert.False(ParseConfigManager.Instance.TryGetConfigValue("SOCIAL_TEST_VALUE", ref value));

		EngineLoop.Pause(true);
		// An end five minutes back makes the resume count as a new session, which fetches the
		// config again.
		PlayerPrefsWrapper.SetString("LastSessionEnded", DateTime.UtcNow.AddMinutes(-5).Ticks.ToString());
		EngineLoop.Pause(false);
		Until(() => !ParseConfigManager.Instance.IsBusy);
		Assert.True(ParseConfigManager.Instance.TryGetConfigValue("SOCIAL_TEST_VALUE", ref value));
		Assert.Equal(7, value);
	}
}
