using System.Collections.Generic;

public class GameLevelHistory
{
	public string id;
	public int score;
	public bool isPerfect;
	
	public GameLevelDataModel gameLevelDM;
	
	public GameLevelHistory(string _id, int _score, bool _isPerfect)
	{
		id = _id;
		score = _score;
		isPerfect = _isPerfect;

		// add the gamelevel data model if model exist
		if(CacheManager.gameLevelDM.ContainsKey(_id))
			gameLevelDM = CacheManager.gameLevelDM[_id];
		else
			gameLevelDM = null;
	}
}

public class MapHistory
{
	public string id;
	
	public MapDataModel mapDM;
	public bool isMapNotSupported;
	public Dictionary<string, GameLevelHistory> gameLevelHistory;
	
	public MapHistory(string _id, List<GameLevelHistory> _listGameLevelHistory)
	{
		id = _id;

		// add the mapdm if exist
		if(CacheManager.mapDM.ContainsKey(_id))
			mapDM = CacheManager.mapDM[_id];
		else
			mapDM = null;
		
		// this is to check if the client doesnt have the new game level files
		if(int.Parse(_id) > CacheManager.constantsDM.lastMapId)
			isMapNotSupported = true;
		
		// add the game history model to dictionary
		gameLevelHistory = new Dictionary<string, GameLevelHistory>();
		// On duplicate level ids the first entry is kept and later ones are ignored.
		foreach(GameLevelHistory gameHistory in _listGameLevelHistory)
		{
			if(!gameLevelHistory.ContainsKey(gameHistory.id))
				gameLevelHistory.Add(gameHistory.id, gameHistory);
		}
	}
}
