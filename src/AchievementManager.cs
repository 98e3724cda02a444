using System.Collections.Generic;

/// <summary>
/// Achievements the player has just reached, waiting to be announced. ShowAchievements announces
/// the oldest with its notification popup; NotificationsPopUpManager calls it when the screen is
/// free, so they come one after another. The server grants a reached achievement's reward gift;
/// the session hands each gift list here (Reached).
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
	private Queue<KeyValuePair<string, string>> _pending = new Queue<KeyValuePair<string, string>>();
	private HashSet<string> _announced = new HashSet<string>();

	public int Count
	{
		get { return _pending.Count; }
	}

	/// <summary>
	/// A reward gift (one with an achievement key) not seen before in this play announces its
	/// achievement and reports it complete to Game Center.
	/// </summary>
	public void Reached(IEnumerable<ServerUtilities.GiftsDataModel> gifts)
	{
		foreach (ServerUtilities.GiftsDataModel gift in gifts)
		{
			if (gift.achievementKey != null && _announced.Add(gift._id))
			{
				AchievementDataModel achievement = CacheManager.achievementDm[gift.achievementKey];
				Singleton<GameCenterManager>.instance.ReportAchievementProgress(achievement.gameCenterId, 100f);
				_pending.Enqueue(new KeyValuePair<string, string>(achievement.name, achievement.description));
			}
		}
	}

	public void ShowAchievements()
	{
		if (_pending.Count == 0)
			return;
		KeyValuePair<string, string> achievement = _pending.Dequeue();
		PopupManager.ShowPopup(PopupDataModel.AchievementNotification(achievement.Key, achievement.Value, delegate { }), SceneTransitionManager.Scene.AchievementNotificationPopUpScene);
	}
}
