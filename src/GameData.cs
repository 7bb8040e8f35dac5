using UnityEngine;
using System.Collections.Generic;
using ZalviZo;
using System;
using Newtonsoft.Json;

public class GameData : Singleton<GameData>,  LoadableSystem
{
    public List<LocalNotificationWithEligibility> LocalNotificationRules
    {
        get;
        private set;
    }
	[SerializeField]
	private AllLevelData m_baseLevelData;

	[SerializeField]
	private BoardGroup m_tutorialBoards;

	[SerializeField]
	private WordLetterSettings m_letterSettings;

	private int m_appDataVersion = -1;
	private bool m_firstLoad = true;

	private List<AllLevelData> m_levelData = new List<AllLevelData>();
	private GameConfigDataIG m_inGameGameConfig = null;

	public bool IsLoaded()
	{
		return m_appDataVersion > -1;
	}

	public CategoryGroup[] GetBaseCategories()
	{
		return m_baseLevelData.GetAllCategories();
	}

	public List<CategoryGroup> GetAllCategoryGroups()
	{
		List<CategoryGroup> allCategories = new List<CategoryGroup>();
		foreach(AllLevelData data in m_levelData)
		{
			allCategories.AddRange(data.GetAllCategories());
		}
		return allCategories;
	}

	void Awake()
	{
		Singleton<SystemLoader>.Instance.RegisterLoadable(this, name);
	}

	public WordLetterSettings GetLetterSettings()
	{
		return m_letterSettings;
	}

	public LoadableSystem[] GetDependencies()
	{
		return new LoadableSystem[] { Singleton<AssetVersionCatalogue>.Instance };
	}

	public void StartLoad()
	{
		OnNewData();
		Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += OnNewData;
	}

	public BoardGroup GetTutorialBoards()
	{
		return m_tutorialBoards;
	}

	private void OnNewData()
	{
		List<AllLevelData> dataFromAssetBundle = Singleton<AssetVersionCatalogue>.Instance.LoadAllFromAssetBundles<AllLevelData>();
		Dictionary<int, AllLevelData> dataBySlotIndex = new Dictionary<int, AllLevelData>();
		dataBySlotIndex[0] = m_baseLevelData;
		foreach (AllLevelData data in dataFromAssetBundle)
		{
			dataBySlotIndex[data.GetSlotIndex()] = data; 
		}

		bool hasNewData = false;
		foreach (AllLevelData data in dataFromAssetBundle)
		{
			if(!m_levelData.Contains(data))
			{
				hasNewData = true;
			}
		}

		m_levelData.Clear();
		m_levelData.AddRange(dataBySlotIndex.Values);
		m_levelData.Sort((AllLevelData x, AllLevelData y) => {
			return Mathf.Clamp(x.GetSlotIndex() - y.GetSlotIndex(), -1, 1);
		});
		
		if (hasNewData)
		{
			if(m_firstLoad == true)
			{
				//don't do this on the first load, we may not even be in game yet, all is fine
				m_firstLoad = false;
            }
			else
			{
				Singleton<GameState>.Instance.OnNewLevelsDownloaded();
			}
		}
		m_firstLoad = false;

		DownloadableAsset appConfig = Singleton<AssetVersionCatalogue>.Instance.GetAssetFromName("AppConfig");
		if(appConfig != null && appConfig.FileVersion > m_appDataVersion)
		{
			m_inGameGameConfig = JsonConvert.DeserializeObject<GameConfigDataIG>(appConfig.GetText());
			Singleton<AppConfiguration>.Instance.LoadAppConfiguration(m_inGameGameConfig.m_gameConclusionData);		
			Singleton<IAPOffers>.Instance.SetUpFromJson(m_inGameGameConfig.m_storePurchaseTypes);
			Singleton<CurrencyManager>.Instance.SetUpFromJson(m_inGameGameConfig.m_currencyPurchases);
			LocalNotificationRules = m_inGameGameConfig.m_localNotifications;

			Singleton<DailyGiftManager>.Instance.Load(m_inGameGameConfig.m_dailyGiftStructure);
			Singleton<Achievements>.Instance.Initialise(m_inGameGameConfig.m_levelProgressAchievementData);

			PackCompleteRewardController.LoadRewardData(m_inGameGameConfig.m_packCompleteData);

			Singleton<CrossPromotionManager>.Instance.SetUp(m_inGameGameConfig.m_crossPromoData);

			#if UNITY_IOS
			ObvoTec.AdSupport.Initialize(m_inGameGameConfig.m_adConfigurationiOS);
			#else
			ObvoTec.AdSupport.Initialize(m_inGameGameConfig.m_adConfigurationAndroid);
			#endif
			Singleton<EventSaleManager>.Instance.SetUpWithData(m_inGameGameConfig.m_eventSaleData);

			
			m_appDataVersion = appConfig.FileVersion;
		}
	}

	public string GetAdPlacementID()
	{
		#if UNITY_IOS
		return Singleton<AppConfiguration>.Instance.GetConfigurationString("ACTIVE_AD_UNIT_IOS");
		#endif
		return Singleton<AppConfiguration>.Instance.GetConfigurationString("ACTIVE_AD_UNIT_ANDROID");
	}
}
