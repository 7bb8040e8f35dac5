// The scene-wide systems: loaders, save data, configuration, managers the boot and the screens reach.
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// The save file's encryption key and salt (hex), this build's own.
		public const string SaveKeyHex = "d32e5e359d3a50f5e8121689dd8bbc8657d4e7f37d01d89da05faf50a5ea7d42";
		public const string SaveSaltHex = "e678208284b6871d20a3267805c05fea";

		// Assets in src/Resources the scene refers to.
		public const string LevelDataAsset = "BaseLevelData";
		public const string LetterSettingsAsset = "WordLetterSettings";

		public const int VersionMajor = 1;
		public const int VersionMinor = 0;

		// The build profile the options choose: a release build for the store, the debug menu on with --debug.
		public BuildProfile Profile()
		{
			BuildProfile profile = new BuildProfile();
			profile.m_profileName = (Options.Store == "amazon" ? "Amazon" : "GooglePlay") + (Options.Debug ? "Debug" : "Release");
			profile.m_androidAppStore = Options.Store == "amazon" ? BuildProfile.AndroidAppStoreType.AmazonAppStore : BuildProfile.AndroidAppStoreType.GooglePlay;
			profile.m_debugMenu = Options.Debug;
			return profile;
		}

		private void BuildSystems(GameObject root)
		{
			BuildProfile profile = Profile();
			Obj("BuildConfig", root).Add<BuildConfig>(("m_selectedBuildProfile", profile), ("m_allAvailableBuildProfiles", new[] { profile }));
			Obj("VersionNumber", root).Add<VersionNumber>(("m_versionNumber", VersionMajor), ("m_versionNumberMinor", VersionMinor));
			// The phone has this build installed; the backend client reports its version name.
			AndroidJavaObject.versionName = VersionUtils.GetVersionString(VersionMajor, VersionMinor);
			Obj("DebugLogDelegator", root).Add<DebugLogDelegator>();
			Obj("DebugPanel", root).Add<DebugPanel>(("m_buttonSize", new Vector2(200f, 80f)));
			Obj("SystemLoader", root).Add<SystemLoader>();
			Obj("SetFrameRate", root).Add<SetFrameRate>();
			Obj("WingroveRoot", root).Add<WingroveAudio.WingroveRoot>();

			GameObject files = Obj("FileSystem", root);
			StandardEncryptionFileSystem encrypted = files.Add<StandardEncryptionFileSystem>(("m_key", SaveKeyHex), ("m_salt", SaveSaltHex));
			StandardFileSystem plain = files.Add<StandardFileSystem>();
			files.Add<FileSystem>(("m_providers", new FileSystemProvider[] { encrypted, plain }));

			GameObject spitfire = Obj("Spitfire", root);
			spitfire.Add<SpitfireGameObject>(("applicationName", "WordFill"), ("server", SpitfireGameObject.Server.Production), ("applicationKey", "wordfill-android"));

			Obj("AssetVersionCatalogue", root).Add<AssetVersionCatalogue>(("m_gameID", "wordfill"), ("m_builtInAssets", new[] {
				BuiltIn("AppConfig", "AppConfig"),
				BuiltIn("LanguageData", "LanguageData"),
				BuiltIn("LanguageData_fr", "LanguageData_fr"),
			}));
			Obj("GameData", root).Add<GameData>(
				("m_baseLevelData", Resources.Load<AllLevelData>(LevelDataAsset)),
				("m_letterSettings", Resources.Load<WordLetterSettings>(LetterSettingsAsset)));
			Obj("SaveDataManager", root).Add<SaveDataManager>();
			LanguagePackSelection.LanguageTypeSelection english = Language("us", "en", SystemLanguage.English);
			Obj("LanguagePackSelection", root).Add<LanguagePackSelection>(
				("m_languages", new[] { english, Language("fr", "fr", SystemLanguage.French) }),
				("m_defaultLanguage", english));
			Obj("ThemeManager", root).Add<ThemeManager>(("m_builtInCollection", Resources.Load<ThemeCollection>(ThemesAsset)));
			Obj("AudioMuteController", root).Add<AudioMuteController>();
			BuildChipsetTest(Obj("GFXChipsetDetection", root));

			Obj("LanguageProvider", root).Add<LanguageProvider>();
			Obj("AppConfiguration", root).Add<AppConfiguration>();
			Obj("PoolManager", root).Add<PoolManager>();
			Obj("ResourcesTextureCache", root).Add<ResourcesTextureCache>();
			Obj("InterruptionManager", root).Add<InterruptionManager>();
			Obj("NewSessionDetector", root).Add<NewSessionDetector>();
			Obj("GameState", root).Add<GameState>();
			// What a played level reports to after it is complete; the rating prompt is with the settings.
			Obj("ShowNotificationOnboarding", root).Add<ShowNotificationOnboarding>();
			Obj("GooglePlayServicesManager", root).Add<GooglePlayServicesManager>();

			// The consumers GameData hands the AppConfig sections to.
			Obj("PurchaseHooks", root).Add<PurchaseHooks>();
			BuildStore(Obj("IAPOffers", root));
			Obj("CurrencyManager", root).Add<CurrencyManager>(("m_hardCurrencyPopup", HardCurrencyPopupPrefab()));
			Obj("DailyGiftManager", root).Add<DailyGiftManager>(("m_dailyGiftPopup", DailyGiftPopupPrefab()),
				("m_namedTextDailyGiftTitle", "daily_gift_ready_title"), ("m_namedTextDailyGiftOffsetBy12Title", "daily_gift_ready_title"),
				("m_namedTextDailyGiftBody", "daily_gift_ready_body"), ("m_namedTextDailyGiftOffsetBy12Body", "daily_gift_ready_body"));
			Obj("Achievements", root).Add<Achievements>();
			Obj("CrossPromotionManager", root).Add<CrossPromotionManager>(("m_crossPromoDelayConfigString", "CROSS_PROMO_DELAY_MINUTES"));
			Obj("IAPAttribution", root).Add<IAPAttribution>(("m_onFirstPurchaseReference", "first_purchase"), ("m_onPurchaseReference", "purchase"));
			BuildConnectionErrorBanner(Obj("ConnectionErrorMessageBanner", root));
			Obj("EventSaleManager", root).Add<EventSaleManager>(("m_eventPopupsToShow", SalePopupPrefabs()), ("m_minTimeConfigKey", "EVENT_SALE_MIN_MINUTES_BETWEEN"));
			BuildSessions(root);
			BuildSettingsSystems(root);
			BuildSocialSystems(root);
			BuildAds(Obj("Ads", root));
			BuildGifts();
			BuildAnalytics(root);
		}

		private static AssetVersionCatalogue.BuiltInAsset BuiltIn(string identifier, string resource)
		{
			return new AssetVersionCatalogue.BuiltInAsset { m_identifier = identifier, m_asset = Resources.Load<TextAsset>(resource), m_versionNumber = 1 };
		}

		// A language: the unique id saved as the choice, and the code its levels and texts are found by.
		private static LanguagePackSelection.LanguageTypeSelection Language(string id, string code, SystemLanguage system)
		{
			return new LanguagePackSelection.LanguageTypeSelection
			{
				m_uniqueIdentifier = id,
				m_gameLanguageCode = code,
				m_textLanguageCode = code,
				m_fromSystemLanguage = system,
				m_extendedLanguageCode = "",
				m_availableInRelease = true,
			};
		}

		// The store providers the build carries; IAPOffers uses the first one the platform and build
		// profile support. Only the web build carries Facebook's, which waits for a Facebook login.
		private void BuildStore(GameObject go)
		{
			List<IAPOfferProvider> providers = new List<IAPOfferProvider>();
			providers.Add(go.Add<IAPOfferProvider_GooglePlay>(("m_androidKey", "wordfill-google-play-key")));
			providers.Add(go.Add<IAPOfferProvider_Amazon>());
			if (Options.Platform == "webgl")
			{
				providers.Add(go.Add<IAPOfferProvider_Facebook>(
					("m_failureTextUnverified", "payment_unverified"), ("m_failureTextUnknownError", "payment_unknown_error"),
					("m_failureTextWaitForUpdate", "payment_wait_for_update")));
			}
			go.Add<IAPOffers>(("m_providers", providers), ("m_purchaseInProgressPrefab", PurchaseInProgressPrefab()));
		}

		// SetLOD reads the colour a camera draws into a render texture; this phone draws it right.
		private static void BuildChipsetTest(GameObject go)
		{
			GameObject test = Obj("ChipsetTest", go);
			RenderTexture target = new RenderTexture(256, 256, 0) { name = "ChipsetTest" };
			test.Add<Camera>(("backgroundColor", new Color(1f, 0f, 0f, 1f)), ("targetTexture", target));
			go.Add<SetLOD>(("m_renderTexture", target), ("m_hierarchyToDisableOnComplete", test));
		}
	}
}
