/// <summary>
/// Plain data holder for one round's outcome for both sides: scores, damage, food, round-win
/// counts, best scores and the battle and round verdicts. MatchManager's tutorial and dummy
/// generators fill it field by field.
/// </summary>
public class MatchRoundResult
{
    public string enemyId;
    public int playerScore;
    public int enemyScore;
    public int playerDamage;
    public int enemyDamage;
    public int enemyRoundWin;
    public int nextRound;
    public int playerRoundWin;
    public int enemyBestScore;
    public int playerLastFood;
    public int enemyLastFood;
    public int h2hPlayerWins;
    public int h2hEnemyWins;
    public MatchManager.BattleResult battleResult;
    public MatchManager.RoundResult roundResult;
    public int playerMatchPoints;
    public int playerBestScore;
    public int playerTotalFood;
    public bool isFriend;
    public MatchRoundResult()
    {
    }
}
