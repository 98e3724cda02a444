// Stands in for the game server: the OAuth login, user thumbnails and the requests SessionManager makes,
// answered from state held in memory. Settings (command line --Name=value or environment): OAuthKey,
// OAuthSecret, EncryptionKey (every reply travels as "enc_body"; an empty value sends plain JSON),
// DataModelVersion, DataModelHash, DataModelUrl, StartCharacters (character ids a new user owns, the first six its team;
// by default the tutorial's team and lab character),
// StartLevels (the levels a new user has reached besides the first; a level id's map is its digits before the last four),
// GachaCharacters (the ids a gacha draws from, else StartCharacters),
// RankingPeriodSeconds, RankingGiftId; the defaults are the game's development settings.
// The game's own data (StreamingAssets/dataModel.sql, copied beside the server) gives the constants, curves,
// levels, shop and gifts the answers are computed from, as the client computes them from the same data.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Data.Sqlite;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
if (builder.Configuration["urls"] == null)
{
	builder.WebHost.UseUrls("http://127.0.0.1:8080");
}
WebApplication app = builder.Build();
IConfiguration config = app.Configuration;
config["OAuthKey"] ??= "development-app-key";
config["OAuthSecret"] ??= "development-app-secret";
config["EncryptionKey"] ??= "development-app-encryption";
config["RankingGiftId"] ??= "2";
World world = new World(config);

app.MapGet("/user/{id}/thumb", (string id) => Results.File(World.BlankPng, "image/png"));
app.MapGet("/notices/{id}/image", (string id) => Results.File(World.BlankPng, "image/png"));
app.MapGet("/pubnub/subscribe/{channel}", async (string channel, long since, HttpContext ctx) => Results.Text((await Relay.Subscribe(channel, since, ctx.RequestAborted)).ToJsonString(), "application/json"));
app.MapPost("/pubnub/publish/{channel}", async (string channel, HttpContext ctx) =>
{
	Relay.Publish(channel, await new StreamReader(ctx.Request.Body).ReadToEndAsync());
	return Results.Ok();
});
app.MapMethods("/{**path}", new[] { "GET", "POST", "PUT", "DELETE" }, async (HttpContext ctx, string path) =>
{
	string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
	Call call = new Call(ctx, "/" + path, body);
	JsonObject reply;
	lock (world)
	{
		reply = world.Answer(call);
	}
	if (reply == null)
	{
		return Results.NotFound();
	}
	reply["server_ts"] = World.Now();
	string text = reply.ToJsonString();
	if (!string.IsNullOrEmpty(config["EncryptionKey"]))
	{
		text = new JsonObject { ["enc_body"] = World.Encrypt(text, config["EncryptionKey"]) }.ToJsonString();
	}
	return Results.Text(text, "application/json");
});
app.Run();

class Call
{
	public HttpContext ctx;
	public string path;
	public string body;
	public Dictionary<string, string> form = new Dictionary<string, string>();

	public Call(HttpContext ctx, string path, string body)
	{
		this.ctx = ctx;
		this.path = path;
		this.body = body;
		foreach (var kv in QueryHelpers.ParseQuery(ctx.Request.QueryString.Value))
		{
			form[kv.Key] = kv.Value.ToString();
		}
		if (!body.TrimStart().StartsWith("{"))
		{
			foreach (var kv in QueryHelpers.ParseQuery(body))
			{
				form[kv.Key] = kv.Value.ToString();
			}
		}
	}

	public string this[string key] { get { return form.TryGetValue(key, out string v) ? v : null; } }
	public int Int(string key, int fallback) { return int.TryParse(this[key], out int v) ? v : fallback; }
	public string[] List(string key) { return string.IsNullOrEmpty(this[key]) ? new string[0] : this[key].Split(','); }
}

class UserCharacter
{
	public string id, characterId, userId;
	public int power = 1, level = 1;
	public long createdAt, updatedAt;
	public bool isNew = true;
}

class Gift
{
	public string id, giftId, fromUserId, fromUserName, description, achievementKey;
	public int count;
}

class Notice
{
	public string id, title, description, body;
	public long start, end;
	public int frecuency, order;
}

class User
{
	public string id, nickname, channelId;
	// coffee: the bought coffee; the free energy is full at energyRecoveryAt, one unit fewer for each energy
	// period still to run before it.
	public int mobageId, food = 1000, coffee, level = 1, xp, labSpace = 20;
	public long energyRecoveryAt;
	public bool tutorialDone, startedGame, online;
	public List<UserCharacter> inventory = new List<UserCharacter>();
	public List<string> team = new List<string>();
	public List<string> characterHistory = new List<string>();
	public Dictionary<string, Dictionary<string, int>> mapHistory = new Dictionary<string, Dictionary<string, int>>();
	public Dictionary<string, int> levelScores = new Dictionary<string, int>();
	public string mapId, levelId, lastWeekWinner;
	public JsonObject rankingReward;
	public HashSet<string> friends = new HashSet<string>();
	public List<string> friendRequests = new List<string>();
	public List<Gift> gifts = new List<Gift>();
	public Dictionary<string, long> giftSentAt = new Dictionary<string, long>();
	public Dictionary<string, string> stats = new Dictionary<string, string>();
	public HashSet<string> achievements = new HashSet<string>();
	public HashSet<string> narratives = new HashSet<string>();
	public Dictionary<string, int> items = new Dictionary<string, int>();
	public List<string> challengers = new List<string>();
	public int Score() { return levelScores.Values.Sum(); }
}

partial class Match
{
	public string id, mapId, levelId;
	public List<string> players = new List<string>();
}

partial class World
{
	public static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNgYGBgAAAABQABh6FO1AAAAABJRU5ErkJggg==");
	const long CoffeeTimeout = 24L * 3600 * 1000;
	long rankingPeriod;

	IConfiguration config;
	Dictionary<string, string> sessionTokens = new Dictionary<string, string>();
	Dictionary<string, string> sessionUsers = new Dictionary<string, string>();
	Dictionary<string, User> users = new Dictionary<string, User>();
	Dictionary<string, string> usersByLogin = new Dictionary<string, string>();
	List<Notice> notices = new List<Notice>();
	Dictionary<string, Match> matches = new Dictionary<string, Match>();
	long rankingExpireAt;
	int nextId = 1;
	SqliteConnection data;
	int energyUnits;
	long energyPeriod;

	public World(IConfiguration config)
	{
		this.config = config;
		data = new SqliteConnection("Data Source=:memory:");
		data.Open();
		using (SqliteCommand load = data.CreateCommand())
		{
			load.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "dataModel.sql"));
			load.ExecuteNonQuery();
		}
		energyUnits = Data("SELECT VALUE FROM CONSTANT WHERE KEY = 'energy_units'");
		energyPeriod = Data("SELECT VALUE FROM CONSTANT WHERE KEY = 'energy_time'") * 60000L;
		rankingPeriod = long.Parse(config["RankingPeriodSeconds"] ?? "604800") * 1000;
		rankingExpireAt = Now() + rankingPeriod;
		foreach (IConfigurationSection n in config.GetSection("Notices").GetChildren())
		{
			notices.Add(new Notice { id = NewId(), title = n["title"], description = n["description"], body = n["body"], start = Now(), end = Now() + 30L * 24 * 3600 * 1000, frecuency = -1, order = notices.Count });
		}
	}

	public static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	string NewId() { return (nextId++).ToString("x24"); }

	// The first column of the first row the query finds in the game's data ($0, $1 ... are args), 0 when none.
	int Data(string sql, params object[] args)
	{
		using (SqliteCommand query = data.CreateCommand())
		{
			query.CommandText = sql;
			for (int i = 0; i < args.Length; i++)
			{
				query.Parameters.AddWithValue("$" + i, args[i]);
			}
			return Convert.ToInt32(query.ExecuteScalar());
		}
	}

	// The free energy as the client counts it (UserProfileManager.CalculateEnergyRecharges).
	int Energy(User u)
	{
		long left = Math.Max(u.energyRecoveryAt - Now(), 0);
		return Math.Max(energyUnits - (int)((left + energyPeriod - 1) / energyPeriod), 0);
	}

	// What the game shows for recycling a creature (InventoryController.ShowRecyclePopUp).
	int SaleValue(UserCharacter c)
	{
		return c.power * Data("SELECT VALUE FROM CONSTANT WHERE KEY = 'recycle_growth_per_power'") + Data("SELECT VALUE FROM CONSTANT WHERE KEY = 'recycle_base_return'");
	}

	public static string Encrypt(string text, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
			byte[] iv = RandomNumberGenerator.GetBytes(16);
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
			return Convert.ToBase64String(iv.Concat(cipher).ToArray());
		}
	}

	static JsonObject Fail(string code, string message)
	{
		return new JsonObject { ["success"] = false, ["reason"] = new JsonObject { ["code"] = code, ["message"] = message } };
	}

	JsonObject Ok(JsonNode result, User user = null)
	{
		JsonObject reply = new JsonObject { ["success"] = true, ["result"] = result ?? new JsonObject() };
		if (user != null)
		{
			reply["user"] = UserJson(user);
		}
		return reply;
	}

	JsonObject WithSession(JsonObject reply, Call call, string sid)
	{
		call.ctx.Response.Headers["Set-Cookie"] = "sid=" + sid + "; Path=/";
		reply["current_version"] = int.Parse(config["DataModelVersion"] ?? "0");
		reply["current_hash"] = config["DataModelHash"] ?? "";
		if (!string.IsNullOrEmpty(config["DataModelUrl"]))
		{
			reply["current_url"] = config["DataModelUrl"];
		}
		reply["ranking_expire_at"] = rankingExpireAt;
		return reply;
	}

	JsonObject UserJson(User u)
	{
		JsonArray inventory = new JsonArray();
		foreach (UserCharacter c in u.inventory)
		{
			inventory.Add(new JsonObject { ["_id"] = c.id, ["power"] = c.power, ["level"] = c.level, ["created_at"] = c.createdAt, ["updated_at"] = c.updatedAt, ["is_new"] = c.isNew, ["current_value"] = SaleValue(c), ["user_id"] = c.userId, ["character_id"] = c.characterId });
		}
		JsonArray history = new JsonArray();
		foreach (var map in u.mapHistory)
		{
			JsonArray levels = new JsonArray();
			foreach (var level in map.Value)
			{
				levels.Add(new JsonObject { ["id"] = level.Key, ["score"] = level.Value });
			}
			history.Add(new JsonObject { ["id"] = map.Key, ["levels"] = levels });
		}
		JsonObject json = new JsonObject
		{
			["_id"] = u.id, ["nickname"] = u.nickname, ["mobage_id"] = u.mobageId, ["is_tutorial_done"] = u.tutorialDone,
			["has_started_game"] = u.startedGame, ["in_game_resource"] = u.food, ["total_coffee"] = Energy(u) + u.coffee,
			["current_energy_units"] = Energy(u), ["energy_recovery_at"] = u.energyRecoveryAt, ["player_level"] = u.level,
			["channel_id"] = u.channelId, ["inventory_lab_space"] = u.labSpace, ["stats"] = new JsonObject { ["xp"] = u.xp },
			["character_inventory"] = inventory, ["character_team"] = new JsonArray(u.team.Select(t => (JsonNode)t).ToArray()),
			["character_history"] = new JsonArray(u.characterHistory.Select(t => (JsonNode)t).ToArray()), ["map_level_history"] = history
		};
		if (u.mapId != null)
		{
			json["map_level_state"] = new JsonObject { ["map_id"] = u.mapId, ["level_id"] = u.levelId };
		}
		return json;
	}

	User NewUser(string login)
	{
		User u = new User { id = NewId(), mobageId = 10000 + users.Count, channelId = "user_" + nextId, energyRecoveryAt = Now() };
		u.nickname = "Player" + u.mobageId;
		// On the first level, where the tutorial's own profile starts (UserProfileManager.GenerateTutorialMapLevelHistory).
		u.mapHistory["1"] = new Dictionary<string, int> { ["10101"] = 0 };
		foreach (string levelId in (config["StartLevels"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			string mapId = levelId.Substring(0, levelId.Length - 4);
			if (!u.mapHistory.ContainsKey(mapId))
			{
				u.mapHistory[mapId] = new Dictionary<string, int>();
			}
			u.mapHistory[mapId][levelId] = 0;
		}
		u.mapId = "1";
		u.levelId = "10101";
		foreach (string characterId in (config["StartCharacters"] ?? TutorialCharacters()).Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			UserCharacter c = AddCharacter(u, characterId);
			// The team's six places (the inventory's team positions, an enemy party's six); the rest wait in the inventory.
			if (u.team.Count < 6)
			{
				u.team.Add(c.id);
			}
		}
		users[u.id] = u;
		usersByLogin[login] = u.id;
		return u;
	}

	// With no setting, a new user owns what the tutorial gave the player: its team of six (INITIAL_CHARACTER) and the
	// lab's character (INITIAL_CHARACTER_IN_LAB), as "id,id,...".
	string TutorialCharacters()
	{
		using (SqliteCommand query = data.CreateCommand())
		{
			query.CommandText = "SELECT group_concat(value) FROM (SELECT value FROM TUTORIAL_KEY_VALUE WHERE key IN ('INITIAL_CHARACTER', 'INITIAL_CHARACTER_IN_LAB') ORDER BY key)";
			return Regex.Replace((string)query.ExecuteScalar(), @"[{}]|\d+:", "");
		}
	}

	bool CheckOAuth(Call call)
	{
		string header = call.ctx.Request.Headers["Authorization"].ToString();
		if (!header.StartsWith("OAuth "))
		{
			return false;
		}
		SortedDictionary<string, string> p = new SortedDictionary<string, string>(StringComparer.Ordinal);
		foreach (string part in header.Substring(6).Split(','))
		{
			string[] kv = part.Trim().Split('=', 2);
			p[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1].Trim('"'));
		}
		if (!p.TryGetValue("oauth_signature", out string signature) || p["oauth_consumer_key"] != config["OAuthKey"])
		{
			return false;
		}
		p.Remove("oauth_signature");
		foreach (var kv in QueryHelpers.ParseQuery(call.ctx.Request.QueryString.Value))
		{
			p[kv.Key] = kv.Value.ToString();
		}
		string url = call.ctx.Request.Scheme + "://" + call.ctx.Request.Host.Value.ToLowerInvariant() + call.ctx.Request.Path;
		string parameters = string.Join("&", p.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
		string baseString = call.ctx.Request.Method + "&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(parameters);
		string key = Uri.EscapeDataString(config["OAuthSecret"] ?? "") + "&";
		using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
		{
			return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))) == signature;
		}
	}

	/// <summary>
	/// When the ranking week is over, each player's friends ranking is settled: its leader is last
	/// week's winner, and a leader with friends gets the top three as a reward and the RankingGiftId gift.
	/// </summary>
	void CloseRankingWeek()
	{
		if (Now() <= rankingExpireAt)
		{
			return;
		}
		rankingExpireAt = Now() + rankingPeriod;
		foreach (User u in users.Values)
		{
			List<User> ranked = Ranked(u, true);
			u.lastWeekWinner = ranked[0].id;
			if (ranked[0] == u && ranked.Count > 1)
			{
				u.rankingReward = new JsonObject();
				for (int i = 0; i < Math.Min(3, ranked.Count); i++)
				{
					u.rankingReward[ranked[i].id] = new JsonObject { ["friendId"] = ranked[i].id, ["nickname"] = ranked[i].nickname, ["score"] = ranked[i].Score(), ["rank"] = i + 1, ["status"] = ranked[i].online ? "ONLINE" : "OFFLINE" };
				}
				// The reward the popup shows reaches the leader's gifts, as an achievement's reward does.
				u.gifts.Add(new Gift { id = NewId(), giftId = config["RankingGiftId"], count = 1 });
			}
		}
	}

	public JsonObject Answer(Call call)
	{
		CloseRankingWeek();
		string sid = call.ctx.Request.Cookies["sid"];
		if (call.path == "/OAuth/request_temp_token")
		{
			if (!CheckOAuth(call))
			{
				return Fail("InvalidSession", "OAuth signature does not match");
			}
			sid = Guid.NewGuid().ToString("N");
			string token = Guid.NewGuid().ToString("N");
			sessionTokens[sid] = token;
			return WithSession(new JsonObject { ["success"] = true, ["oauth_token"] = token }, call, sid);
		}
		if (call.path == "/OAuth/req_token")
		{
			if (sid == null || !sessionTokens.ContainsKey(sid))
			{
				return Fail("SessionExpired", "No request token for this session");
			}
			string verifier = call["oauth_verifier"];
			if (string.IsNullOrEmpty(verifier))
			{
				return Fail("InvalidSession", "Missing oauth_verifier");
			}
			string device = call.ctx.Request.Headers["ngserver-device-id"].ToString();
			string login = device != "" ? device : verifier;
			User u = usersByLogin.TryGetValue(login, out string known) ? users[known] : NewUser(login);
			u.online = true;
			sessionUsers[sid] = u.id;
			return WithSession(Ok(new JsonObject(), u), call, sid);
		}
		if (sid == null || !sessionUsers.ContainsKey(sid))
		{
			return Fail("SessionExpired", "Not logged in");
		}
		return Request(users[sessionUsers[sid]], call);
	}

	User Other(string id)
	{
		return id != null && users.TryGetValue(id, out User u) ? u : null;
	}

	static IEnumerable<T> Page<T>(List<T> all, Call call, JsonObject result)
	{
		int limit = call.Int("limit", 0);
		int page = Math.Max(call.Int("page", 1), 1);
		int pageCount = limit > 0 ? Math.Max((all.Count + limit - 1) / limit, 1) : 1;
		result["page"] = page;
		result["limit"] = limit;
		result["pageCount"] = pageCount;
		result["isLastPage"] = page >= pageCount;
		return limit > 0 ? all.Skip((page - 1) * limit).Take(limit) : all;
	}

	JsonObject FriendJson(User me, User f, int rank)
	{
		long sent = me.giftSentAt.TryGetValue(f.id, out long at) ? at + CoffeeTimeout : 0;
		return new JsonObject
		{
			["id"] = f.id, ["nickname"] = f.nickname, ["rank"] = rank, ["score"] = f.Score(),
			["pendingFriend"] = f.friendRequests.Contains(me.id), ["status"] = f.online ? "ONLINE" : "OFFLINE",
			["coffeeTimeout"] = sent, ["lastWeekWinner"] = me.lastWeekWinner == f.id
		};
	}

	JsonObject FriendList(User me, List<User> list, Call call, string filter)
	{
		JsonObject result = new JsonObject { ["filter"] = filter };
		JsonObject friends = new JsonObject();
		foreach (User f in Page(list, call, result))
		{
			friends[f.id] = FriendJson(me, f, list.IndexOf(f) + 1);
		}
		result["friends"] = friends;
		return Ok(result);
	}

	List<User> Ranked(User me, bool withMe)
	{
		return users.Values.Where(u => me.friends.Contains(u.id) || (withMe && u == me)).OrderByDescending(u => u.Score()).ToList();
	}

	JsonObject Request(User me, Call call)
	{
		string[] parts = call.path.Trim('/').Split('/');
		switch (call.path)
		{
			case "/friends":
				return FriendList(me, Ranked(me, false), call, call["filter"] ?? "");
			case "/friends/search":
			{
				string text = (call["text"] ?? "").ToLowerInvariant();
				List<User> found = users.Values.Where(u => u != me && u.nickname.ToLowerInvariant().Contains(text)).OrderBy(u => u.nickname).ToList();
				return FriendList(me, found, call, text);
			}
			case "/friends/request":
			{
				User f = Other(call["friendId"]);
				if (f == null || f == me)
				{
					return Fail("API", "No such user");
				}
				if (!f.friendRequests.Contains(me.id) && !f.friends.Contains(me.id))
				{
					f.friendRequests.Add(me.id);
				}
				return Ok(null);
			}
			case "/friends/accept":
			case "/friends/decline":
			{
				List<string> ids = call["id"] == null ? new List<string>(me.friendRequests) : new List<string> { call["id"] };
				foreach (string id in ids)
				{
					if (!me.friendRequests.Remove(id))
					{
						return Fail("API", "No friend request from " + id);
					}
					if (call.path == "/friends/accept" && Other(id) != null)
					{
						me.friends.Add(id);
						Other(id).friends.Add(me.id);
					}
				}
				return Ok(null);
			}
			case "/messages":
			{
				JsonObject result = new JsonObject();
				JsonObject requests = new JsonObject();
				foreach (string id in Page(me.friendRequests, call, result))
				{
					requests[id] = new JsonObject { ["id"] = id, ["nickname"] = Other(id)?.nickname };
				}
				result["friendRequests"] = requests;
				return Ok(result);
			}
			case "/gifts/send":
			{
				User f = Other(call["friendId"]);
				if (f == null || !me.friends.Contains(f.id))
				{
					return Fail("API", "Not a friend");
				}
				if (me.giftSentAt.TryGetValue(f.id, out long at) && at + CoffeeTimeout > Now())
				{
					return Fail("API", "Gift already sent");
				}
				me.giftSentAt[f.id] = Now();
				f.gifts.Add(new Gift { id = NewId(), giftId = call["giftId"], fromUserId = me.id, fromUserName = me.nickname, description = null, achievementKey = null, count = 1 });
				return Ok(null);
			}
			case "/gifts":
			case "/gifts/claim":
			{
				JsonObject gifts = new JsonObject();
				foreach (Gift g in me.gifts)
				{
					gifts[g.id] = new JsonObject { ["id"] = g.giftId, ["_id"] = g.id, ["fromUserId"] = g.fromUserId, ["fromUserName"] = g.fromUserName, ["description"] = g.description, ["achievementKey"] = g.achievementKey, ["count"] = g.count };
				}
				if (call.path == "/gifts")
				{
					return Ok(new JsonObject { ["gifts"] = gifts });
				}
				foreach (Gift g in me.gifts)
				{
					// Coffee and food gifts (GiftDataModel.GiftType 3, 4) add their value to the player's coffee and food.
					int type = Data("SELECT type FROM gift WHERE id = $0", g.giftId);
					int amount = Data("SELECT value FROM gift WHERE id = $0", g.giftId) * g.count;
					if (type == 3)
					{
						me.coffee += amount;
					}
					else if (type == 4)
					{
						me.food += amount;
					}
					else if (type == 7)
					{
						// A character gift (GiftDataModel.GiftType.Character): its character (object_id), as the gacha adds one.
						string characterId = Data("SELECT object_id FROM gift WHERE id = $0", g.giftId).ToString();
						for (int i = 0; i < amount; i++)
						{
							AddCharacter(me, characterId);
						}
					}
					else
					{
						// Held by the item the gift holds (its object_id), as the match start's item counts name them.
						string item = Data("SELECT object_id FROM gift WHERE id = $0", g.giftId).ToString();
						me.items[item] = (me.items.TryGetValue(item, out int n) ? n : 0) + g.count;
					}
				}
				me.gifts.Clear();
				return Ok(new JsonObject { ["gifts"] = gifts }, me);
			}
			case "/stats/get":
			{
				string type = call["type"];
				return Ok(new JsonObject { ["type"] = type, ["value"] = Stat(me, type).ToString() });
			}
			case "/stats/set":
				me.stats[call["type"]] = call["value"];
				return Ok(null);
			case "/achievements":
			{
				JsonArray list = new JsonArray();
				// The game's achievements: its stat compared with the row's value (GREATERTHAN it, or EQUALS it).
				using (SqliteCommand query = data.CreateCommand())
				{
					query.CommandText = "SELECT key, game_stat_key, operation, comparison, gift_id FROM achievement";
					using (SqliteDataReader a = query.ExecuteReader())
					{
						while (a.Read())
						{
							string key = a.GetString(0), stat = a.GetString(1);
							int progress = Stat(me, stat);
							int outOf = int.Parse(a.GetString(3)) + (a.GetString(2) == "GREATERTHAN" ? 1 : 0);
							// Reached for the first time: its reward gift (the achievement's gift_id) is granted.
							if (progress >= outOf && me.achievements.Add(key))
							{
								me.gifts.Add(new Gift { id = NewId(), giftId = a.GetInt32(4).ToString(), achievementKey = key, count = 1 });
							}
							list.Add(new JsonObject { ["key"] = key, ["gameStatKey"] = stat, ["complete"] = progress >= outOf, ["progress"] = Math.Min(progress, outOf), ["outOf"] = outOf });
						}
					}
				}
				return Ok(new JsonObject { ["achievementsStats"] = list });
			}
			case "/badges/clear":
				foreach (UserCharacter c in me.inventory)
				{
					c.isNew = false;
				}
				return Ok(null);
			case "/team":
			{
				string[] ids = call.List("characterIds");
				string[] owners = call.List("ownerIds");
				for (int i = 0; i < ids.Length; i++)
				{
					string owner = i < owners.Length && owners[i] != "" ? owners[i] : me.id;
					if (owner == me.id && !me.inventory.Any(c => c.id == ids[i]))
					{
						return Fail("API", "Character not in inventory: " + ids[i]);
					}
				}
				me.team = ids.ToList();
				me.stats["TEAM_CHANGES"] = ((me.stats.TryGetValue("TEAM_CHANGES", out string n) ? int.Parse(n) : 0) + 1).ToString();
				return Ok(null, me);
			}
			case "/characters/sell":
			{
				UserCharacter c = me.inventory.FirstOrDefault(x => x.id == call["instanceId"]);
				if (c == null)
				{
					return Fail("API", "Character not in inventory");
				}
				me.inventory.Remove(c);
				me.team.Remove(c.id);
				int gain = SaleValue(c);
				me.food += gain;
				// The seller's gain, without the profile: the client adds it to its own count and shows it.
				string docId = NewId();
				JsonObject result = new JsonObject
				{
					["_id"] = docId, ["Type"] = "remove", ["Model"] = "UserCharacter",
					["Update"] = new JsonObject { [me.id] = new JsonObject { ["docID"] = me.id, ["Foodresouces"] = gain, ["Moneyresouces"] = 0, ["characterId"] = c.characterId, ["characterInventory"] = c.id, ["Items"] = new JsonObject() } },
					["Remove"] = new JsonObject { [c.id] = new JsonObject { ["docID"] = c.id, ["instanceId"] = c.id, ["quantity"] = 1 } },
					["Create"] = new JsonObject()
				};
				return Ok(result);
			}
			case "/shop/purchase":
			{
				string itemId = call["itemId"];
				int price = call.Int("price", 0);
				// Currency 4 is the game's food; crystals were already debited by the platform's billing.
				if (call["currency"] == "4")
				{
					if (me.food < price)
					{
						return Fail("API", "Not enough food");
					}
					me.food -= price;
				}
				JsonObject result = new JsonObject { ["_id"] = NewId(), ["Create"] = new JsonObject(), ["Update"] = new JsonObject(), ["Remove"] = new JsonObject() };
				if (itemId == "gacha" || itemId == "character")
				{
					string[] pool = (config["GachaCharacters"] ?? config["StartCharacters"] ?? TutorialCharacters()).Split(',', StringSplitOptions.RemoveEmptyEntries);
					UserCharacter c = AddCharacter(me, pool[Random.Shared.Next(pool.Length)]);
					result["Type"] = "create";
					result["Model"] = "UserCharacter";
					result["Create"][c.id] = new JsonObject { ["docID"] = c.id, ["userId"] = me.id, ["instanceId"] = c.id, ["characterId"] = c.characterId, ["level"] = c.level, ["power"] = c.power, ["price"] = SaleValue(c), ["createdAt"] = c.createdAt, ["updatedAt"] = c.updatedAt };
					return Ok(result, me);
				}
				// Food and coffee come in the shop entry's amount.
				if (itemId == "food")
				{
					me.food += Data("SELECT num FROM shop WHERE id = $0", call.Int("shopId", 0));
				}
				else if (itemId == "stamina")
				{
					me.coffee += Data("SELECT num FROM shop WHERE id = $0", call.Int("shopId", 0));
				}
				else if (itemId != "crystal")
				{
					// Held by the shop entry's item id, as the match start's item counts name them.
					string id = Data("SELECT item_id FROM shop WHERE id = $0", call.Int("shopId", 0)).ToString();
					me.items[id] = (me.items.TryGetValue(id, out int n) ? n : 0) + 1;
				}
				result["Type"] = "update";
				result["Model"] = "User";
				result["Update"][me.id] = new JsonObject { ["docID"] = me.id, ["Foodresouces"] = me.food, ["Moneyresouces"] = 0, ["Items"] = new JsonObject() };
				return Ok(result, me);
			}
			case "/characters/evolve":
			{
				UserCharacter c = me.inventory.FirstOrDefault(x => x.id == call["userCharacterId"]);
				if (c == null)
				{
					return Fail("API", "Character not in inventory");
				}
				// Feeding costs the next level's exp on the character's curve, refused when food is short, as the
				// client's check (TeamCreatureBehaviour.BallonButtonFeedCoroutine) does.
				int cost = Data("SELECT exp FROM character_level WHERE curve = (SELECT key_growth_curve FROM character WHERE id = $0) AND level = $1", c.characterId, c.level + 1);
				if (me.food < cost)
				{
					return Fail("API", "Not enough food");
				}
				me.food -= cost;
				c.level++;
				// The power the feed popup shows next (UserCharacter.GetNextPower): from the base power toward max_power by
				// the level's growth over the growth at max_level.
				c.power = Data("SELECT c.power + CAST(g.value AS INTEGER) * (c.max_power - c.power) / c.max_level FROM character c JOIN character_growth_curve g ON g.curve = c.key_growth_curve AND g.level = $1 WHERE c.id = $0", c.characterId, c.level);
				c.updatedAt = Now();
				return Ok(null, me);
			}
			case "/boosters/buy":
			{
				string[] ids = call.List("ids");
				// The shop's price of each boost item, as the boost popup shows and checks it (BOOST_SELECT_SQL).
				int price = ids.Sum(id => Data("SELECT shop.price FROM item, shop WHERE item.id = shop.item_id AND shop.num = 1 AND item.type = 2 AND item.id = $0", id));
				if (me.food < price)
				{
					return Fail("API", "Not enough food");
				}
				me.food -= price;
				foreach (string id in ids)
				{
					me.items[id] = (me.items.TryGetValue(id, out int n) ? n : 0) + 1;
				}
				return Ok(null, me);
			}
			case "/boss/stamina":
			case "/pvp/start":
			{
				if (Energy(me) + me.coffee <= 0)
				{
					return Fail("API", "Not enough stamina");
				}
				// A spent energy unit comes back one energy period after the last one due.
				if (Energy(me) > 0)
				{
					me.energyRecoveryAt = Math.Max(me.energyRecoveryAt, Now()) + energyPeriod;
				}
				else
				{
					me.coffee--;
				}
				if (call.path == "/boss/stamina")
				{
					return Ok(null, me);
				}
				Search(me, call["mapId"], call["levelId"]);
				return Ok(UseItems(me), me);
			}
			case "/h2h/request":
			{
				User f = Other(call["friendId"]);
				if (f == null || !me.friends.Contains(f.id))
				{
					return Fail("API", "Not a friend");
				}
				if (!f.challengers.Contains(me.id))
				{
					f.challengers.Add(me.id);
				}
				Request(me, f);
				return Ok(null);
			}
			case "/h2h/accept":
			case "/h2h/reject":
			{
				string challenger = call["challengerId"];
				if (!me.challengers.Remove(challenger))
				{
					return Fail("API", "No challenge from " + challenger);
				}
				return AnswerChallenge(me, Other(challenger), call.path == "/h2h/accept");
			}
			case "/h2h/start":
			{
				if (!matches.TryGetValue(call["matchReferenceId"] ?? "", out Match m) || !m.players.Contains(me.id))
				{
					return Fail("API", "No such match");
				}
				StartH2H(me, m);
				return Ok(UseItems(me), me);
			}
			case "/pvp/result":
			{
				JsonNode info = JsonNode.Parse(call.body);
				JsonNode p = info["p"];
				foreach (string id in p["used_items"].AsArray().Select(i => (string)i).Where(me.items.ContainsKey))
				{
					me.items[id] = Math.Max(me.items[id] - 1, 0);
				}
				if (matches.TryGetValue((string)p["match_id"] ?? "", out Match m))
				{
					if (m.levelId != null)
					{
						RecordLevel(me, m.mapId, m.levelId, 0);
					}
					RoundScore(me, m, (int)p["round"], (int)p["score"], (int)p["food"]);
				}
				me.food += (int)p["food"];
				return Ok(null, me);
			}
			case "/boss/score":
			{
				string mapId = call["mapId"], levelId = call["levelId"];
				// The battle score the client shows (PuzzleGameComponent.BattleScore): the puzzle score times the power of
				// the round's two team members, plus the boss bonus; the history keeps the stars it reached, as the client
				// reads them (SelectBossBoostPopUpController, BossResultsPopupController); a boss whose tasks are not done (the
				// client's Lose, WordBossComponent's word not spelled) keeps no stars.
				int score = call.Int("score", 0) * Power(me.team.Take(2)) + call.Int("bossBonus", 0);
				int stars = call["bossTasksDone"] != bool.TrueString ? 0 : Data("SELECT (score_threshold1 <= $1) + (score_threshold2 <= $1) + (score_threshold3 <= $1) FROM puzzle_level WHERE id = (SELECT puzzle_level_id FROM game_level WHERE id = $0)", levelId, score);
				bool firstTime = RecordLevel(me, mapId, levelId, stars);
				// A boss passed (its first star reached) opens the next level.
				string[] next = stars > 0 ? Open(me, levelId) : null;
				me.levelScores[levelId] = Math.Max(score, me.levelScores.TryGetValue(levelId, out int best) ? best : 0);
				me.food += call.Int("food", 0);
				me.xp += score;
				JsonObject result = new JsonObject
				{
					["isFirstTime"] = firstTime, ["characterId"] = null, ["userCharacterId"] = null,
					["currentLevelMapId"] = mapId, ["currentLevelId"] = levelId, ["nextLevelMapId"] = next?[0],
					["nextLevelId"] = next?[1], ["LevelUpRewards"] = new JsonArray()
				};
				return Ok(result, me);
			}
			case "/ranking":
			{
				// A level's ranking orders and shows each player's best score on that level.
				string levelId = call["levelId"] ?? "";
				Func<User, int> levelScore = u => u.levelScores[levelId];
				List<User> ranked = Ranked(me, true).Where(u => u.levelScores.ContainsKey(levelId)).OrderByDescending(levelScore).ToList();
				JsonObject reply = FriendList(me, ranked, call, call["levelId"]);
				foreach (var f in (JsonObject)reply["result"]["friends"])
				{
					f.Value["score"] = levelScore(users[f.Key]);
				}
				return reply;
			}
			case "/ranking/rewards":
			{
				JsonObject ranking = me.rankingReward ?? new JsonObject();
				me.rankingReward = null;
				return Ok(new JsonObject { ["giftId"] = ranking.Count > 0 ? config["RankingGiftId"] : null, ["RankingFriends"] = ranking });
			}
			case "/map/friends":
			{
				JsonObject levels = new JsonObject();
				foreach (User f in Ranked(me, false))
				{
					if (f.mapHistory.TryGetValue(call["mapId"] ?? "", out Dictionary<string, int> history) && f.levelId != null && history.ContainsKey(f.levelId))
					{
						if (!levels.ContainsKey(f.levelId))
						{
							levels[f.levelId] = new JsonObject { ["LevelID"] = f.levelId, ["levelFriends"] = new JsonArray(), ["idsList"] = new JsonArray() };
						}
						((JsonArray)levels[f.levelId]["levelFriends"]).Add(new JsonObject { ["friendId"] = f.id, ["nickname"] = f.nickname, ["score"] = history[f.levelId], ["rank"] = 0, ["status"] = f.online ? "ONLINE" : "OFFLINE" });
						((JsonArray)levels[f.levelId]["idsList"]).Add(f.id);
					}
				}
				return Ok(new JsonObject { ["MapFriends"] = levels });
			}
			case "/notices":
			{
				JsonObject result = new JsonObject();
				JsonArray list = new JsonArray();
				foreach (Notice n in Page(notices.Where(x => x.start <= Now() && x.end > Now()).ToList(), call, result))
				{
					list.Add(new JsonObject { ["id"] = n.id, ["title"] = n.title, ["description"] = n.description, ["body"] = n.body ?? call.ctx.Request.Scheme + "://" + call.ctx.Request.Host + "/notices/" + n.id + "/image", ["start"] = n.start, ["end"] = n.end, ["action"] = "None", ["frecuency"] = n.frecuency, ["order"] = n.order, ["showCountdown"] = false });
				}
				result["notices"] = list;
				return Ok(result);
			}
			case "/narratives":
				if (call["id"] != null)
				{
					me.narratives.Add(call["id"]);
				}
				return Ok(new JsonObject { ["narratives"] = new JsonArray(me.narratives.Select(n => (JsonNode)n).ToArray()) });
			case "/tutorial/certifiable":
			case "/tutorial/done":
				me.tutorialDone = true;
				me.stats["COMPLETED_TUTORIAL"] = "1";
				return Ok(null, me);
		}
		return null;
	}

	// Records a played level in the map history, keeping its best score.
	static bool RecordLevel(User me, string mapId, string levelId, int score)
	{
		if (!me.mapHistory.ContainsKey(mapId))
		{
			me.mapHistory[mapId] = new Dictionary<string, int>();
		}
		bool firstTime = !me.mapHistory[mapId].ContainsKey(levelId);
		me.mapHistory[mapId][levelId] = Math.Max(score, firstTime ? 0 : me.mapHistory[mapId][levelId]);
		me.startedGame = true;
		return firstTime;
	}

	// Opens the level's next_game_level_id (on its zone's map) in the history; a level opened for the first time is the
	// player's reached level. Its map and id, or null at the last level.
	string[] Open(User me, string levelId)
	{
		string next = Data("SELECT CAST(next_game_level_id AS INTEGER) FROM game_level WHERE id = $0", levelId).ToString();
		if (next == "0")
		{
			return null;
		}
		string mapId = Data("SELECT map_id FROM zone WHERE id = (SELECT zone_id FROM game_level WHERE id = $0)", next).ToString();
		if (RecordLevel(me, mapId, next, 0))
		{
			me.mapId = mapId;
			me.levelId = next;
		}
		return new[] { mapId, next };
	}

	// A new character of the user's, in the inventory and the collection's history (the gacha's draw, a character gift).
	UserCharacter AddCharacter(User me, string characterId)
	{
		UserCharacter c = new UserCharacter { id = NewId(), characterId = characterId, userId = me.id, createdAt = Now(), updatedAt = Now() };
		c.power = Data("SELECT power FROM character WHERE id = $0", c.characterId);
		me.inventory.Add(c);
		if (!me.characterHistory.Contains(c.characterId))
		{
			me.characterHistory.Add(c.characterId);
		}
		return c;
	}

	// The power of these team members; a team may hold a friend's creature, so each is looked up in every inventory.
	int Power(IEnumerable<string> team)
	{
		return team.Sum(id => users.Values.SelectMany(u => u.inventory).Where(c => c.id == id).Sum(c => c.power));
	}

	// A stat as /stats/get and the achievements read it: the friends counted, the rest as the client set them (or
	// the server counted them).
	static int Stat(User me, string type)
	{
		return type == "TOTAL_FRIENDS" ? me.friends.Count : int.TryParse(me.stats.TryGetValue(type ?? "", out string v) ? v : "0", out int n) ? n : 0;
	}

	// The match start's item counts, after it takes the boosters bought for it (item type 2, BuySingleBooster's); a PVP
	// item is spent as a round's score says it was used (/pvp/result's used_items). The counts are the PVP items', the
	// ones the profile holds (UserProfile()); the boosters are not among them.
	JsonObject UseItems(User me)
	{
		JsonObject quantities = new JsonObject();
		foreach (string id in me.items.Keys.ToList())
		{
			if (Data("SELECT type FROM item WHERE id = $0", id) == 2)
			{
				me.items[id] = Math.Max(me.items[id] - 1, 0);
			}
			else
			{
				quantities[id] = me.items[id];
			}
		}
		return new JsonObject { ["itemQuantity"] = quantities };
	}
}
