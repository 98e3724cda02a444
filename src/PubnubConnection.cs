using LitJson;

/// <summary>
/// The realtime channel of PVP. Each player listens on their own channel (userChannelId), where the server names the
/// match it has made (match_id), and during a match on the match's channel, where the players' messages travel as
/// {"t": type, "p": payload}: t 4 the round score, t 5 an item used on the opponent. A player's own messages come back
/// on the match channel and are skipped by "from".
/// </summary>
public class PubnubConnection : Singleton<PubnubConnection>
{
	private const int ROUND_SCORE = 4;
	private const int ITEM_USE = 5;

	public string playerId;
	public string userChannelId;
	public string matchId;

	private Pubnub _pubnub;
	private string _matchChannel;

	public void StartConnections()
	{
		if (_pubnub == null)
		{
			_pubnub = new Pubnub();
		}
	}

	public void SubscribeToPlayerChanel()
	{
		_pubnub.Subscribe(userChannelId, OnPlayerMessage);
	}

	public void SubscribeMatchChannel()
	{
		_matchChannel = matchId;
		_pubnub.Subscribe(_matchChannel, OnMatchMessage);
	}

	public void UnsubscribeFromMatchChannel()
	{
		if (_matchChannel != null)
		{
			_pubnub.Unsubscribe(_matchChannel);
			_matchChannel = null;
		}
	}

	public void PublishInformation(string informationJson)
	{
		_pubnub.Publish(matchId, informationJson);
	}

	private void OnPlayerMessage(string message)
	{
		JsonData payload = JsonMapper.ToObject(message)["p"];
		if (payload.Contains("match_id"))
		{
			matchId = (string)payload["match_id"];
		}
	}

	private void OnMatchMessage(string message)
	{
		JsonData json = JsonMapper.ToObject(message);
		JsonData payload = json["p"];
		string from = (string)payload["from"];
		if (from == playerId)
		{
			return;
		}

		MatchManager match = Singleton<MatchManager>.instance;
		switch ((int)json["t"])
		{
		case ROUND_SCORE:
			// The opponent's side of the round; the round's outcome is the server's to tell.
			if (match.matchRoundResult == null)
			{
				match.matchRoundResult = new MatchRoundResult();
			}
			match.matchRoundResult.enemyId = from;
			match.matchRoundResult.enemyScore = (int)payload["score"];
			match.matchRoundResult.enemyLastFood = (int)payload["food"];
			break;
		case ITEM_USE:
			// The PVP puzzle picks it up from CurrentItem and plays it on the board.
			match.CurrentItem = (PVPItemBase.ItemType)int.Parse((string)payload["item"]);
			break;
		}
	}
}
