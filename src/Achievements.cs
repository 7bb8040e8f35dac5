using System.Collections.Generic;
using ZalviZo;

// Unlocks the level milestone achievements. A milestone counts as reported only once Google Play
// accepts it, so one reached while signed out is reported at a later level completion.
public class Achievements : Singleton<Achievements>
{
	private List<LevelProgressAchievementData> m_levelProgressAchievements = new List<LevelProgressAchievementData>();
	private HashSet<string> m_reportedAchievements = new HashSet<string>();

	public void Initialise(List<LevelProgressAchievementData> levelProgressAchievements)
	{
		m_levelProgressAchievements = levelProgressAchievements;
	}

	public void ReportLevelCompleted()
	{
		int levelsCompleted = SaveDataManager.Instance.GetSaveDataModel().GetNumberOfLevelsCompleted();

		foreach(LevelProgressAchievementData data in m_levelProgressAchievements)
		{
			if(levelsCompleted >= data.m_levelsCompleted && !m_reportedAchievements.Contains(data.m_achievementId))
			{
				string achievementId = data.m_achievementId;
				Singleton<GooglePlayServicesManager>.Instance.ReportAchievementComplete(achievementId, (bool success) =>
				{
					if(success)
					{
						m_reportedAchievements.Add(achievementId);
					}
				});
			}
		}
	}
}
