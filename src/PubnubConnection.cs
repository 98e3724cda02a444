using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The realtime channel of PVP. Messages travel as {"t": type, "p": payload}. On the player's own channel (userChannelId)
/// the server tells: t 1 the match it has made (match_id and the opponent, a player or a bot), t 2 a round's result when
/// both scores are in, t 3 a head-to-head request (a MatchRequestPayload), t 6 / t 7 a head-to-head accepted (with its
/// matchReferenceId) or rejected. On the match's channel the players send t 5, an item used on the opponent; a player's
/// own messages come back there and are skipped by "from". The round score (t 4) goes to the server by request. The
/// service's client hands messages over on its own thread; they are read here on the main loop, in Update.
/// </summary>
public class PubnubConnection : Singleton<PubnubConnection>
{
	private const int MATCH = 1;
	private const int ROUND_RESULT = 2;
	private const int H2H_REQUEST = 3;
	private const int ITEM_USE = 5;
	private const int H2H_ACCEPT = 6;
	private const int H2H_REJECT = 7;

	public string playerId;
	public string userChannelId;
	public string matchId;

	private Pubnub _pubnub;
	private string _matchChannel;
	private readonly ConcurrentQueue<Action> _received = new ConcurrentQueue<Action>();

	public void StartConnections()
	{
		if (_pubnub == null)
		{
			_pubnub = new Pubnub(AppConfig.Server);
		}
	}

	public void SubscribeToPlayerChanel()
	{
		_pubnub.Subscribe(userChannelId, (message) => _received.Enqueue(() => OnPlayerMessage(message)));
	}

	/// <summary>
	/// Joins the channel of the match the server has named; until it has named one, its message joins it.
	/// </summary>
	public void SubscribeMatchChannel()
	{
		string channel = matchId;
		if (channel != null && channel != _matchChannel)
		{
			UnsubscribeFromMatchChannel();
			matchId = _matchChannel = channel;
			_pubnub.Subscribe(_matchChannel, (message) => _received.Enqueue(() => OnMatchMessage(message)));
		}
	}

	public void UnsubscribeFromMatchChannel()
	{
		if (_matchChannel != null)
		{
			_pubnub.Unsubscribe(_matchChannel);
			_matchChannel = null;
			matchId = null;
		}
	}

	public void PublishInformation(string informationJson)
	{
		_pubnub.Publish(matchId, informationJson);
	}

	private void Update()
	{
		Action read;
		while (_received.TryDequeue(out read))
		{
			read();
		}
	}

	private void OnDestroy()
	{
		if (_pubnub != null)
		{
			UnsubscribeFromMatchChannel();
			_pubnub.Unsubscribe(userChannelId);
		}
	}

	private void OnPlayerMessage(string message)
	{
		JsonData json = JsonMapper.ToObject(message);
		JsonData payload = json["p"];
		MatchManager match = Singleton<MatchManager>.instance;
		switch ((int)json["t"])
		{
		case MATCH:
			matchId = (string)payload["match_id"];
			SubscribeMatchChannel();
			ReadEnemy(payload["enemy"]);
			break;
		case ROUND_RESULT:
			// BattleController waits for inBattle to read the result; the round wins show on the next round's boards.
			match.matchRoundResult = JsonMapper.ToObject<MatchRoundResult>(payload.ToJson());
			match.playerRoundWin = match.matchRoundResult.playerRoundWin;
			match.enemyRoundWin = match.matchRoundResult.enemyRoundWin;
			match.state = MatchManager.State.inBattle;
			break;
		case H2H_REQUEST:
			// A new request from the player already held (their rematch, after the match) replaces the old entry.
			match.DeleteH2HChallenger((string)payload["playerFromId"]);
			match.AddH2HChallenger(JsonMapper.ToObject<MatchRequestPayload>(payload.ToJson()));
			break;
		case H2H_ACCEPT:
			// Both sides hear it: the challenger's request takes the match's reference, which StartH2H sends.
			match.GetChallengerRequestData((string)payload["playerFromId"]).matchReferenceId = (string)payload["matchReferenceId"];
			match.h2hState = MatchManager.H2HState.ReadyToMatch;
			break;
		case H2H_REJECT:
			match.h2hState = MatchManager.H2HState.RequestRejected;
			break;
		}
	}

	/// <summary>
	/// A player comes with their team; a bot is played here through OfflineBot, with the team and items of the level's
	/// enemy_party row, and is the opponent once that row is read.
	/// </summary>
	private void ReadEnemy(JsonData enemy)
	{
		MatchManager match = Singleton<MatchManager>.instance;
		if ((bool)enemy["bot"])
		{
			OfflineBot bot = new OfflineBot((string)enemy["name"], (int)enemy["health"]);
			int levelNo = CacheManager.gameLevelDM[match.SelectedLevelID].gameLevelNo;
			DataModelQueue.GetAll<BotDataModel>((bots) => {
				foreach (BotDataModel dm in bots.Values)
				{
					if (dm.gameLevel == levelNo)
					{
						bot.InitBotData(dm);
						match.matchEnemy = bot;
						return;
					}
				}
				Log.Error("PubnubConnection: no enemy_party row for level " + match.SelectedLevelID);
			});
			return;
		}
		MatchEnemy player = new MatchEnemy((string)enemy["id"], (string)enemy["name"], (int)enemy["health"], (string)enemy["channel_id"], (int)enemy["level"]);
		foreach (JsonData c in enemy["characters"])
		{
			EnemyCharacter character = new EnemyCharacter();
			character.id = (string)c["id"];
			character.power = (int)c["power"];
			character.SetCharactersDm((string)c["character_id"]);
			player.enemyCharacters.Add(character);
		}
		match.matchEnemy = player;
	}

	private void OnMatchMessage(string message)
	{
		JsonData json = JsonMapper.ToObject(message);
		JsonData payload = json["p"];
		if ((string)payload["from"] == playerId)
		{
			return;
		}

		switch ((int)json["t"])
		{
		case ITEM_USE:
			// The PVP puzzle picks it up from CurrentItem and plays it on the board.
			Singleton<MatchManager>.instance.CurrentItem = (PVPItemBase.ItemType)int.Parse((string)payload["item"]);
			break;
		}
	}
}
