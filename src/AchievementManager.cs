using System.Collections.Generic;

/// <summary>
/// Achievements the player has just reached, waiting to be announced. ShowAchievements announces
/// the oldest with its notification popup; NotificationsPopUpManager calls it when the screen is
/// free, so they come one after another. No script here reports a reached achievement to it, so
/// the queue stays empty.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
	private Queue<KeyValuePair<string, string>> _pending = new Queue<KeyValuePair<string, string>>();

	public int Count
	{
		get { return _pending.Count; }
	}

	public void ShowAchievements()
	{
		if (_pending.Count == 0)
			return;
		KeyValuePair<string, string> achievement = _pending.Dequeue();
		PopupManager.ShowPopup(PopupDataModel.AchievementNotification(achievement.Key, achievement.Value, delegate { }), SceneTransitionManager.Scene.AchievementNotificationPopUpScene);
	}
}
