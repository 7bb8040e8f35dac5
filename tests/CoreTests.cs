/*
 * Boots the whole scene on a data folder and checks the core services through their public calls,
 * reading private fields by name with Fields.Get where no call exposes them. Start builds the
 * scene and runs the engine until idle, so every system has loaded before a test goes on. The save
 * test passes a second folder to boot a separate install.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// The maker's core classes (issue 3) as the booted game uses them: system loading, configuration,
// named texts, popups, the pool and the encrypted save file.
public class CoreTests : GameTest
{
	private Scene Start(string data = null)
	{
		Scene scene = Scene.Build(new HostOptions { DataDir = data ?? m_data });
		EngineLoop.RunUntilIdle();
		return scene;
	}

	[Fact]
	public void EverySystemStartsOnceAfterItsDependenciesHaveLoaded()
	{
		// started records start messages in order, and early records systems whose dependencies
		// were not yet loaded. Once started holds a name the right side of the &= is true, so only
		// the first start can clear initialisedAtFirstStart.
		List<string> started = new List<string>();
		List<string> early = new List<string>();
		bool initialisedAtFirstStart = true;
		Application.LogCallback log = (text, stack, type) =>
		{
			if (!text.StartsWith("[SystemLoader] Starting "))
			{
				return;
			}
			string name = text.Substring("[SystemLoader] Starting ".Length);
			LoadableSystem system = Registered().First(r => r.Key == name).Value;
			initialisedAtFirstStart &= started.Count > 0 || SystemLoader.Instance.IsInitialised();
			if (system.GetDependencies().Any(d => !d.IsLoaded()))
			{
				early.Add(name);
			}
			started.Add(name);
		};
		Application.logMessageReceivedThreaded += log;
		try
		{
			Start();
		}
		finally
		{
			// Removing the handler in finally keeps it from hearing later tests' logs, since
			// engine state is static.
			Application.logMessageReceivedThreaded -= log;
		}

		List<string> names = Registered().Select(r => r.Key).ToList();
		Assert.Equal(new[] { "AssetVersionCatalogue", "GameData", "SaveDataManager", "LanguageSelection", "ThemeManager", "AudioMute", "GFXChipsetDetection" }, names);
		// Equal sorted lists mean every registered system started exactly once.
		Assert.Equal(names.OrderBy(n => n), started.OrderBy(n => n));
		Assert.Empty(early);
		// GameData waits for the asset catalogue, the save for GameData, the language for the save.
		Assert.True(started.IndexOf("AssetVersionCatalogue") < started.IndexOf("GameData"));
		Assert.True(started.IndexOf("GameData") < started.IndexOf("SaveDataManager"));
		Assert.True(started.IndexOf("SaveDataManager") < started.IndexOf("LanguageSelection"));
		Assert.False(initialisedAtFirstStart);
		Assert.True(SystemLoader.Instance.IsInitialised());
	}

	// The loader's registrations, by name.
	private static List<KeyValuePair<string, LoadableSystem>> Registered()
	{
		// Reads m_name and m_system from each entry of the loader's private m_systems list, in
		// registration order.
		return Fields.Get<IList>(SystemLoader.Instance, "m_systems").Cast<object>()
			.Select(r => new KeyValuePair<string, LoadableSystem>(Fields.Get<string>(r, "m_name"), Fields.Get<LoadableSystem>(r, "m_system"))).ToList();
	}

	[Fact]
	public void ConfigurationValuesComeFromTheAppConfigAndFollowEligibilityWhenRead()
	{
		Start();
		AppConfiguration config = AppConfiguration.Instance;
		Assert.True(config.Initialised);
		Assert.Equal(2, config.GetConfigurationInteger("MAX_INTERRUPTIONS"));
		Assert.True(config.GetConfigurationBool("SHOULD_SHOW_INTERSTITIAL"));

		// A newer AppConfig's values, as GameData hands them over: one that changes after a minute of play.
		config.LoadAppConfiguration(JsonConvert.DeserializeObject<List<EligibilityConclusionStringPairing>>(@"[
			{ 'm_keyName': 'MAX_INTERRUPTIONS', 'm_eligibilityConclusion': { 'm_default': '2', 'm_listOfResults': [
				{ 'm_value': '5', 'm_eligibiltyConditions': [ { 'm_conditionType': 'GameSessionLengthIsGreaterThan', 'm_genericFloat': [ 1 ] } ] } ] } } ]"));

		// Loading replaces the old values rather than merging them: SHOULD_SHOW_INTERSTITIAL is
		// gone and reads null, while MAX_INTERRUPTIONS still reads its default of 2.
		Assert.Equal(2, config.GetConfigurationInteger("MAX_INTERRUPTIONS"));
		Assert.False(config.ContainsConfigurationValue("SHOULD_SHOW_INTERSTITIAL"));
		Assert.Null(config.GetConfigurationBool("SHOULD_SHOW_INTERSTITIAL"));
		// The condition is checked on each read, so after 60 seconds of engine time the same key
		// reads 5.
		EngineLoop.RunFor(60f);
		Assert.Equal(5, config.GetConfigurationInteger("MAX_INTERRUPTIONS"));
	}

	// Choosing a language is SettingsTests'.
	[Fact]
	public void NamedTextsFallBackToTheBaseTextsAndAnUnknownNameToItself()
	{
		Start();
		LanguageProvider texts = LanguageProvider.Instance;
		// English has no texts of its own: the base texts are loaded.
		Assert.Equal("Your daily gift is ready!", texts.GetNamedTextImmediate("daily_gift_ready_title"));
		// An unknown name comes back as itself, not as null or an empty string.
		Assert.Equal("no_such_text", texts.GetNamedTextImmediate("no_such_text"));
	}

	[Fact]
	public void PopupsStackAndTheTopOneIsDismissedFirst()
	{
		Scene scene = Start();
		// Both popups come from one prefab and differ only in their data.
		GameObject quitPopup = Fields.Get<GameObject>(scene.StartScreen.GetComponentInChildren<StartScreenBackButton>(), "m_quitGamePopup");
		List<string> told = new List<string>();
		UIPopupManager popups = UIPopupManager.Instance;

		// The language popup opens first, so it lies beneath the two popups shown next.
		Tap("LANGUAGE");
		popups.DisplayPopup(quitPopup, Popup("quit_title", told));
		popups.DisplayPopup(quitPopup, Popup("support_email_subject", told));
		EngineLoop.RunUntilIdle();
		// Each popup's Start found its data: its title is the named text it was given.
		Assert.Equal(new[] { "QUIT GAME?", "WORD PUZZLE SUPPORT" }, popups.GetComponentsInChildren<GenericTwoOptionPopup>().Select(Title));
		Assert.Equal(new[] { "PositiveButton [QUIT]", "NegativeButton [CANCEL]" }, Shell.Reachable().Select(Shell.Label));
		Assert.Equal("WORD PUZZLE SUPPORT", Title(Shell.OpenPopup().GetComponent<GenericTwoOptionPopup>()));

		// Cancel runs the top popup's no action and Quit runs yes on the popup beneath; X then
		// closes the language popup.
		Tap("CANCEL");
		Assert.Equal("QUIT GAME?", Title(Shell.OpenPopup().GetComponent<GenericTwoOptionPopup>()));
		Tap("QUIT");
		Assert.Equal("LanguagePopup(Clone)", Shell.OpenPopup().name);
		Tap("X");
		Assert.False(popups.IsCurrentlyShowingPopup);
		Assert.Null(Shell.OpenPopup());
		// A popup is gone before its button's action runs.
		Assert.Equal(new[] { "support_email_subject dismissed", "support_email_subject no", "quit_title dismissed", "quit_title yes" }, told);
	}

	private static string Title(GenericTwoOptionPopup popup) => Fields.Get<tk2dTextMesh>(popup, "m_title").text;

	/// <summary>
	/// Each callback records its title and event, so told shows the order of dismissals and
	/// actions.
	/// </summary>
	private static GenericTwoOptionPopup.GenericTwoOptionPopupData Popup(string title, List<string> told)
	{
		return new GenericTwoOptionPopup.GenericTwoOptionPopupData(title, "quit_body", "quit_yes", "quit_no",
			() => told.Add(title + " yes"), () => told.Add(title + " no")) { PopupDismissedCallback = p => told.Add(title + " dismissed") };
	}

	// Reuse of whole objects after their parent has gone is PlayTests' (the board's tiles).
	[Fact]
	public void ThePoolHandsAnObjectOutOnceHoweverOftenReturnedAndDestroysWhatItDidNotMake()
	{
		Scene scene = Start();
		GameObject prefab = Fields.Get<GameObject>(scene.CategorySelectScreen.GetComponent<CategoryGroupSpawner>(), "m_categoryGroupPrefab");
		PoolManager pool = PoolManager.Instance;
		GameObject header = pool.GetFromPool(prefab);
		// A second return must not put the header in the pool twice.
		pool.ReturnToPool(header);
		pool.ReturnToPool(header);
		Assert.False(header.activeSelf);

		Assert.Same(header, pool.GetFromPool(prefab));
		Assert.True(header.activeSelf);
		// The pool held the header once, so this call makes a new object.
		Assert.NotSame(header, pool.GetFromPool(prefab));

		// An object the pool did not make is destroyed on return, and it is gone only after a
		// frame. A destroyed object equals null only through UnityEngine.Object's ==, which is why
		// the check uses == rather than Assert.Null.
		GameObject stranger = new GameObject("Stranger");
		pool.ReturnToPool(stranger);
		EngineLoop.Frame();
		Assert.True(stranger == null);
	}

	[Fact]
	public void TheSaveFileIsEncryptedOnDiskAndAnOlderPlainSaveIsReadAndEncrypted()
	{
		Start();
		SaveDataManager.Instance.Save();
		string key = SaveDataManager.Instance.GetSaveDataModel().UniqueKey();
		string path = Path.Combine(m_data, "ProgressModel.json");
		// The encrypted save sits at the plain name plus an underscore. The key appears in neither
		// its UTF-8 nor its UTF-16 reading, yet the provider's SaveData read returns JSON that
		// holds it.
		byte[] disk = File.ReadAllBytes(path + "_");
		Assert.DoesNotContain(key, Encoding.UTF8.GetString(disk));
		Assert.DoesNotContain(key, Encoding.Unicode.GetString(disk));
		string json = FileSystem.Provider.ReadAllText(path, FileSystem.FileType.SaveData);
		Assert.Contains(key, json);

		// An older build's plain save in a new install's folder.
		string older = Path.Combine(m_data, "older");
		Directory.CreateDirectory(older);
		// Plain JSON under the name without the underscore must boot with the same key, and the
		// next Save writes it encrypted.
		File.WriteAllText(Path.Combine(older, "ProgressModel.json"), json);
		Start(older);
		Assert.Equal(key, SaveDataManager.Instance.GetSaveDataModel().UniqueKey());
		SaveDataManager.Instance.Save();
		Assert.DoesNotContain(key, Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(older, "ProgressModel.json_"))));
		Assert.Contains(key, FileSystem.Provider.ReadAllText(Path.Combine(older, "ProgressModel.json"), FileSystem.FileType.SaveData));
	}
}
