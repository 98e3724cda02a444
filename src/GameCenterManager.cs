/*
 * Wraps Unity's Social API for Game Center. It signs the local user in, opens the native
 * achievement and leaderboard screens, reports achievement progress and leaderboard scores, and
 * loads scores. Each successful sign-in, progress report or reset reloads the achievement list
 * from the service into _achievements, and ProcessLoadedAchievements is the only place that fills
 * it. The lookup helpers read only that cache. Until a load finishes, AddAchievementProgress and
 * the completion check in ReportAchievementProgress treat every achievement as unstarted and
 * incomplete.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GameCenterManager : Singleton<GameCenterManager>
{
    /// <summary>
    /// Last achievement list loaded from the service. It stays null until a load returns a
    /// non-empty list, and it is cleared again when a reset succeeds or a load returns nothing.
    /// </summary>
    private IAchievement[] _achievements;

    /// <summary>
    /// Starts sign-in only when no user is signed in, so calling it again after a successful
    /// sign-in does nothing.
    /// </summary>
    public void Init()
    {
        if (!IsUserAuthenticated())
        {
            Authenticate();
        }
    }

    public void Authenticate()
    {
        // The callback runs once the platform finishes. Success or failure reaches only the log
        // and the achievement reload, never the caller.
        Social.localUser.Authenticate(delegate(bool success)
        {
            if (success)
            {
                Log.Info("GameCenterManager. Authentication successful. Username: {0}. UserId: {1}. ", Social.localUser.userName, Social.localUser.id);

                // Every successful sign-in loads this cache from the service.
                LoadAchievements();
            }
            else
                Log.Error("GameCenterManager. Authentication failed.");
        });
    }

    public bool IsUserAuthenticated()
    {
        if (Social.localUser.authenticated)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing when no user is signed in, and no sign-in is started from here.
    /// </summary>
    public void ShowAchievementUI()
    {
        if (IsUserAuthenticated())
        {
            Social.ShowAchievementsUI();
        }
    }

    public void ShowLeaderboardUI()
    {
        if (IsUserAuthenticated())
        {
            Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Adds to the cached percentage: a cached 40 plus 25 reports 65. When the id isn't in the
    /// cache, either because nothing has loaded yet or because the id is unknown, the added amount
    /// is sent as the whole progress, so 25 reports 25.
    /// </summary>
    public bool AddAchievementProgress(string achievementID, float percentageToAdd)
    {
        var ach = GetAchievement(achievementID);

        if (ach != null)
        {
            return ReportAchievementProgress(achievementID, (float)ach.percentCompleted + percentageToAdd);
        }

        return ReportAchievementProgress(achievementID, percentageToAdd);
    }

    /// <summary>
    /// Sends nothing when the user is signed out (returns false) or when the cached entry is
    /// already completed (returns true). Otherwise it returns whatever the callback has stored in
    /// result by the time ReportProgress returns, and false if the callback hasn't run yet.
    /// </summary>
    public bool ReportAchievementProgress(string achievementID, float progressCompleted)
    {
        Log.Warning("GameCenterManager. ReportAchievementProgress. achievementID: "+achievementID + " ----- progressCompleted: "+progressCompleted);
        if (Social.localUser.authenticated)
        {

            if (!IsAchievementComplete(achievementID))
            {
				bool result = false;
                // Report progress
				Social.ReportProgress(achievementID, progressCompleted, delegate(bool report) {
					if (report) {
						result = true;
                        // Refreshes the cache so that later AddAchievementProgress calls and
                        // completion checks see the new percentage.
                        LoadAchievements();
						Log.Warning("Successfully reported progress");
					} else {
						result = false;
						Log.Warning("Failed to report progress");
					}
				});
				return result;
            }
            return true;
        }
        Log.Warning("ERROR: GameCenter user not authenticated");
        return false;
    }

    /// <summary>
    /// Resets progress for every achievement on the service. ResetAchievementsHandler then drops
    /// the cache and reloads it.
    /// </summary>
    public void ResetAchievements()
    {
        GameCenterPlatform.ResetAllAchievements(ResetAchievementsHandler);
    }

    private void LoadAchievements()
    {
        Social.LoadAchievements(ProcessLoadedAchievements);
    }


    #region Guide on manual authentication using the Game Center plugin

    /// <summary>
    /// Alternative sign-in callback that also reloads achievements and turns on the platform's
    /// default completion banner.
    /// </summary>
    public void ProcessAuthentication(bool success)
    {
        if (success)
        {
            LoadAchievements();

            // Show an achievement banner at the top of the screen
            GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);

        }
        else
        {
            Debug.Log(" Failed to authenticate");
        }
    }

    /// <summary>
    /// Drops the old cache before anything else, so an empty result leaves _achievements null
    /// rather than keeping stale entries.
    /// </summary>
    void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        if (_achievements != null)
        {
            _achievements = null;

        }
        if (achievements.Length == 0)
        {
            Debug.Log(" Error: no achievements found");
        }
        else
        {
            Debug.Log(" Got " + achievements.Length + " achievements");
            _achievements = achievements;
        }
    }
    #endregion

    /// <summary>
    /// Scans the cache in order. An id that isn't cached, or a cache that hasn't loaded, counts as
    /// incomplete.
    /// </summary>
    private bool IsAchievementComplete(string achievementID)
    {
        if (_achievements != null)
        {
            foreach (IAchievement _achievement in _achievements)
            {
                if (_achievement.id == achievementID && _achievement.completed)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first cached entry with this id, or null when the cache is null or doesn't
    /// contain it.
    /// </summary>
    private IAchievement GetAchievement(string achievementID)
    {
        if (_achievements != null)
        {
            foreach (IAchievement _achievement in _achievements)
            {
                if (_achievement.id == achievementID)
                {
                    return _achievement;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// After a successful reset, the old cache would still report completed entries, so it is
    /// cleared before the reload.
    /// </summary>
    void ResetAchievementsHandler(bool status)
    {
        if (status)
        {
            if (_achievements != null)
                _achievements = null;
            LoadAchievements();
        }
        else
            Debug.Log("Achievements reset failure!");
    }

    /// <summary>
    /// When signed out, the score isn't sent and cb is never called.
    /// </summary>
    public void ReportScore(Int64 score, string leaderboardId, Action<bool> cb)
    {
        if (IsUserAuthenticated())
        {
            Social.ReportScore(score, leaderboardId, cb);
        }
        else
        {
            Log.Debug("Error: No scores Reported");
        }
    }

    /// <summary>
    /// When signed out, nothing is requested and cb is never called.
    /// </summary>
    public void LoadScores(string leaderboardId, Action<IScore[]> cb)
    {
        if (IsUserAuthenticated())
        {
            Social.LoadScores(leaderboardId, cb);
        }
        else
        {
            Log.Debug("Error: No scores loaded");
        }
    }
}
