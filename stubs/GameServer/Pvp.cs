// Stands in for the game server's PVP matchmaking and referee, which speak to the players on the realtime service (Relay):
// two players searching on one level are paired (a player alone, after BotWaitSeconds, with a bot scoring within the
// level's enemy_party row), each is named to the other on their channel, and when both scores of a round are in each
// hears the round's result, won as the battle shows it (the score times the power of the side's two creatures of the
// round); two round wins end the match, worth the point_* constants, counted in the winner's WINS and opening a
// level's next level to its winner. A head-to-head request goes to the friend's channel with the
// reference of its match, the accept or reject to the challenger's, and the match starts once both have started it.
// Messages are {"t": type, "p": payload}: t 1 match, t 2 round result, t 3 request, t 6 accepted, t 7 rejected.
using System.Text.Json.Nodes;

partial class Match
{
	public bool open, h2h, bot;
	public HashSet<string> started = new HashSet<string>();
	public Dictionary<int, Dictionary<string, int[]>> rounds = new Dictionary<int, Dictionary<string, int[]>>();
	public Dictionary<string, int> wins = new Dictionary<string, int>(), food = new Dictionary<string, int>(), best = new Dictionary<string, int>();
}

partial class World
{
	const string BotId = "bot";
	// The power of each of the bot's creatures (OfflineBot.InitBotData).
	const int BotPower = 100;
	Dictionary<string, int> h2hWins = new Dictionary<string, int>();

	static void Tell(User to, int type, JsonObject payload)
	{
		Relay.Publish(to.channelId, new JsonObject { ["t"] = type, ["p"] = payload }.ToJsonString());
	}

	void Search(User me, string mapId, string levelId)
	{
		foreach (Match old in matches.Values.Where(m => m.open && m.players.Contains(me.id)).ToList())
		{
			matches.Remove(old.id);
		}
		Match m = matches.Values.FirstOrDefault(x => x.open && x.mapId == mapId && x.levelId == levelId);
		if (m != null)
		{
			m.players.Add(me.id);
			Begin(m);
			return;
		}
		m = new Match { id = NewId(), mapId = mapId, levelId = levelId, open = true };
		m.players.Add(me.id);
		matches[m.id] = m;
		Task.Delay(TimeSpan.FromSeconds(double.Parse(config["BotWaitSeconds"] ?? "3"))).ContinueWith(_ =>
		{
			lock (this)
			{
				if (m.open && matches.ContainsKey(m.id))
				{
					m.bot = true;
					m.players.Add(BotId);
					Begin(m);
				}
			}
		});
	}

	// Names each player's opponent on their channel: a player with their team, or a bot.
	void Begin(Match m)
	{
		m.open = false;
		foreach (User u in m.players.Select(Other).Where(u => u != null))
		{
			User o = Other(m.players.First(p => p != u.id));
			JsonObject enemy = new JsonObject { ["bot"] = o == null, ["name"] = o == null ? config["BotName"] ?? "Bot" : o.nickname, ["health"] = 100 };
			if (o != null)
			{
				enemy["id"] = o.id;
				enemy["channel_id"] = o.channelId;
				enemy["level"] = o.level;
				enemy["characters"] = new JsonArray(o.team.Select(id => users.Values.SelectMany(x => x.inventory).First(c => c.id == id)).Select(c => (JsonNode)new JsonObject { ["id"] = c.id, ["character_id"] = c.characterId, ["power"] = c.power }).ToArray());
			}
			Tell(u, 1, new JsonObject { ["match_id"] = m.id, ["enemy"] = enemy });
		}
	}

	// A player's score of a round; the bot plays its side at once. Both in, each player hears the round's result.
	void RoundScore(User me, Match m, int round, int score, int food)
	{
		if (!m.rounds.ContainsKey(round))
		{
			m.rounds[round] = new Dictionary<string, int[]>();
		}
		Dictionary<string, int[]> scores = m.rounds[round];
		scores[me.id] = new[] { score, food };
		if (m.bot)
		{
			const string party = "SELECT {0} FROM enemy_party WHERE game_level = (SELECT game_level_no FROM game_level WHERE id = $0)";
			scores[BotId] = new[] { Random.Shared.Next(Data(string.Format(party, "score_min"), m.levelId), Data(string.Format(party, "score_max"), m.levelId) + 1), 0 };
		}
		if (scores.Count < 2 || m.players.Any(p => m.wins.ContainsKey(p) && m.wins[p] == 2))
		{
			return;
		}
		// The battle's strength of each side (BattleController.ConfigureMatchData): the score times the power of the
		// side's two team members of the round (UserProfileManager.GetCharacterOfRound). A tie goes to the player who
		// searched first.
		Dictionary<string, int> damage = m.players.ToDictionary(p => p, p => scores[p][0] * (p == BotId ? 2 * BotPower : Power(users[p].team.Skip(2 * (round % 3)).Take(2))));
		string winner = damage[m.players[0]] >= damage[m.players[1]] ? m.players[0] : m.players[1];
		foreach (string p in m.players)
		{
			m.wins[p] = (m.wins.TryGetValue(p, out int w) ? w : 0) + (p == winner ? 1 : 0);
			m.food[p] = (m.food.TryGetValue(p, out int f) ? f : 0) + scores[p][1];
			m.best[p] = Math.Max(m.best.TryGetValue(p, out int b) ? b : 0, scores[p][0]);
		}
		bool over = m.wins[winner] == 2;
		string loser = m.players.First(p => p != winner);
		if (over && m.h2h)
		{
			h2hWins[winner + "/" + loser] = (h2hWins.TryGetValue(winner + "/" + loser, out int n) ? n : 0) + 1;
		}
		if (over && Other(winner) != null)
		{
			User u = Other(winner);
			u.stats["WINS"] = (Stat(u, "WINS") + 1).ToString();
			if (m.levelId != null)
			{
				Open(u, m.levelId);
			}
		}
		foreach (User u in m.players.Select(Other).Where(u => u != null))
		{
			string o = m.players.First(p => p != u.id);
			bool won = u.id == winner;
			string points = won ? (m.wins[o] == 0 ? "point_perfect_win" : "point_win") : (m.wins[u.id] == 0 ? "point_perfect_lose" : "point_lose");
			Tell(u, 2, new JsonObject
			{
				["match_id"] = m.id, ["enemyId"] = o, ["isFriend"] = u.friends.Contains(o),
				["playerScore"] = scores[u.id][0], ["enemyScore"] = scores[o][0], ["playerDamage"] = damage[u.id], ["enemyDamage"] = damage[o],
				["playerLastFood"] = scores[u.id][1], ["enemyLastFood"] = scores[o][1], ["playerTotalFood"] = m.food[u.id],
				["playerBestScore"] = m.best[u.id], ["enemyBestScore"] = m.best[o],
				["playerRoundWin"] = m.wins[u.id], ["enemyRoundWin"] = m.wins[o], ["nextRound"] = over ? -1 : round + 1,
				["roundResult"] = won ? 0 : 1, ["battleResult"] = !over ? 0 : won ? 1 : 2, ["playerMatchPoints"] = over ? Data("SELECT value FROM CONSTANT WHERE key = $0", points) : 0,
				["h2hPlayerWins"] = h2hWins.TryGetValue(u.id + "/" + o, out int pw) ? pw : 0, ["h2hEnemyWins"] = h2hWins.TryGetValue(o + "/" + u.id, out int ew) ? ew : 0
			});
		}
	}

	// The challenge's match, made with the request: the challenger first, then the friend.
	Match Challenge(string challengerId, string friendId)
	{
		return matches.Values.FirstOrDefault(m => m.h2h && m.players[0] == challengerId && m.players[1] == friendId && m.started.Count == 0);
	}

	void Request(User me, User f)
	{
		Match m = Challenge(me.id, f.id);
		if (m == null)
		{
			m = new Match { id = NewId(), h2h = true };
			m.players.Add(me.id);
			m.players.Add(f.id);
			matches[m.id] = m;
		}
		Tell(f, 3, new JsonObject { ["playerFromId"] = me.id, ["playerFromNickName"] = me.nickname, ["matchReferenceId"] = m.id });
	}

	// Both hear an accept, each with the other's id; a reject goes to the challenger.
	JsonObject AnswerChallenge(User me, User challenger, bool accept)
	{
		Match m = Challenge(challenger.id, me.id);
		if (!accept)
		{
			matches.Remove(m.id);
			Tell(challenger, 7, new JsonObject { ["playerFromId"] = me.id });
			return Ok(null);
		}
		Tell(challenger, 6, new JsonObject { ["playerFromId"] = me.id, ["matchReferenceId"] = m.id });
		Tell(me, 6, new JsonObject { ["playerFromId"] = challenger.id, ["matchReferenceId"] = m.id });
		return Ok(new JsonObject { ["matchReferenceId"] = m.id });
	}

	void StartH2H(User me, Match m)
	{
		m.started.Add(me.id);
		if (m.started.Count == 2)
		{
			Begin(m);
		}
	}
}
