/*
 * Plain data record for an achievement: per-platform identifiers and point values, a stat key, a
 * category and a gift id, added to the inherited comparison rule.
 */
using UnityEngine;

public class AchievementDataModel : ComparationDataModel
{
    public enum achievementType
    {
        Tutorial = 1,
        FirstSteps = 2,
        Navigation = 3,
        Social = 4,
        EarlyGame = 5,
        MidGame = 6,
        LateGame = 7,
        ReallyLateGame = 8
    }

    public string gameCenterId;
    public string gameStatKey;
    public int fbPoints;
    public int iosPoints;
    public int googlePoints;
    public achievementType type;

    public string giftId;
}
