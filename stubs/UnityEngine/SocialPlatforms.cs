// Stand-in for UnityEngine.SocialPlatforms (Social, Game Center): a sign-in service that is not here, so sign-in never authenticates and every report fails.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface IScore
	{
		string leaderboardID { get; set; }
		long value { get; set; }
		string userID { get; }
		int rank { get; }
	}

	internal class LocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		public string userName
		{
			get { return ""; }
		}

		public string id
		{
			get { return "0"; }
		}

		public void Authenticate(Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static ILocalUser user = new LocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>
		/// Both UI calls do nothing here, where Unity opens the platform's achievements or
		/// leaderboard screen.
		/// </summary>
		public static void ShowAchievementsUI()
		{
		}

		public static void ShowLeaderboardUI()
		{
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		/// <summary>
		/// Both loads call back at once, inside the call, with an empty array, so no achievements
		/// or scores are ever read.
		/// </summary>
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
				callback(new IAchievement[0]);
		}

		public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			if (callback != null)
				callback(new IScore[0]);
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		public static void ResetAllAchievements(Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}
