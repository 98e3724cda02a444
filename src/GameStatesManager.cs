/// <summary>
/// Singleton holding one GameStates record with the ranking expiry value. Init must run first:
/// before it, the GameStates property returns null and ParseRankingExpireAt throws.
/// </summary>
public class GameStates
{
    public long rankingExpireAt;
}

public class GameStatesManager : Singleton<GameStatesManager>
{
    GameStates _gameStates;

    public GameStates GameStates
    {
        get { return _gameStates; }
    }

    public void Init()
    {
        _gameStates = new GameStates();
    }

    public void ParseRankingExpireAt(long value)
    {
        _gameStates.rankingExpireAt = value;
    }
}
