/*
 * Keeps one game-server session for the whole run and sends every game request through it.
 * LoginCoroutine moves through platform sign-in, a request token, a data-model check and the
 * login, and only then sets Connected and runs the callbacks that waited for it. Send builds each
 * request from the current _session and parses the reply into a typed response. On the way back it
 * renews the session, starts a new login when the session is lost, or fetches a newer data model.
 * A request made while _session is null is held until a login completes, so InitOnTutorial alone
 * lets no request reach the server. The static constructor registers the enum importers before any
 * reply is parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using MobageTools;
using UnityEngine;
using static ServerUtilities;

/// <summary>
/// Holds the game server session: logs in through the OAuth token pair (Init), or stays offline
/// during the tutorial (InitOnTutorial), then sends every game request with the session's headers
/// and hands each caller its parsed response.
/// </summary>
public class SessionManager : Singleton<SessionManager>
{
	/// <summary>
	/// Connecting is the only state in which Init does nothing. Tutorial is set only by
	/// InitOnTutorial.
	/// </summary>
	public enum ConnectedState
	{
		Disconnected,
		Connecting,
		Connected,
		Tutorial
	}

	/// <summary>
	/// Raised by ReconnectDataModel once a downloaded data model is connected, before that
	/// download's callback runs.
	/// </summary>
	public static event Action DataModelUpdate;

	public ConnectedState connectedState = ConnectedState.Disconnected;
	/// <summary>
	/// Holds the name of the StartupStep the login coroutine has reached. It ends at Done on
	/// success and keeps the failing step's name through a retry.
	/// </summary>
	public string LoadingText = string.Empty;

	/// <summary>
	/// Null until the token reply arrives, and null again after a logout. Any reply that carries a
	/// session replaces it.
	/// </summary>
	private Session _session;
	/// <summary>
	/// Callbacks gathered while not Connected. They run once, in the order they were added, when a
	/// login completes.
	/// </summary>
	private Action _onConnected;
	/// <summary>
	/// The ranking request in flight, kept so that a newer ranking request can cancel it.
	/// </summary>
	private NetworkQueue.Request _rankRequest;

	/// <summary>
	/// Runs once, before the class is first used, so the importers exist before any reply is
	/// mapped.
	/// </summary>
	static SessionManager()
	{
		RegisterEnum<FriendStatus>();
		RegisterEnum<StatType>();
		RegisterEnum<PurchaseType>();
		RegisterEnum<PurchaseModel>();
		RegisterEnum<NoticeManager.Actions>();
	}

	// Enum fields arrive as their names.
	private static void RegisterEnum<T>()
	{
		// Enum.Parse throws on a name the enum lacks. Inside Send that exception is caught and
		// becomes the response's error.
		JsonMapper.RegisterImporter<string, T>((name) => (T)Enum.Parse(typeof(T), name));
	}

	#region Connection

	public void Init()
	{
		// A login can be restarted from Connected or Tutorial, but not while one is already
		// running.
		if (connectedState != ConnectedState.Connecting)
		{
			StartCoroutine(LoginCoroutine());
		}
	}

	public void InitOnTutorial()
	{
		// No session is set, so every Send from here on waits until a later Init completes a
		// login.
		connectedState = ConnectedState.Tutorial;
	}

	/// <summary>
	/// Runs cb now when connected, otherwise once the login completes.
	/// </summary>
	public void ExecuteOnStateConnected(Action cb)
	{
		if (connectedState == ConnectedState.Connected)
		{
			cb();
			return;
		}
		// With +=, a callback added twice runs twice.
		_onConnected += cb;
	}

	// A logout (settings) leaves the session: the login starts again and brings up the login scene.
	private void Update()
	{
		// Checked every frame. Init then sees Disconnected and starts a new login, which brings up
		// the login scene.
		if (connectedState == ConnectedState.Connected && !MobageHelper.Instance.LoggedIn)
		{
			connectedState = ConnectedState.Disconnected;
			// Cleared so that requests made during the new login are held rather than sent with
			// the old session.
			_session = null;
			Init();
		}
	}

	private IEnumerator LoginCoroutine()
	{
		// Set first, so calls to Init make no second login until this one succeeds or hands off to
		// RetryLogin.
		connectedState = ConnectedState.Connecting;

		// The login scene offers the platform's sign-in and goes away once it is done.
		LoadingText = InitializationManager.StartupStep.MobageLogin.ToString();
		if (!MobageHelper.Instance.LoggedIn)
		{
			Application.LoadLevelAdditiveAsync(SceneTransitionManager.Scene.LoginScene.ToString());
		}
		while (!MobageHelper.Instance.LoggedIn)
		{
			yield return 0;
		}

		LoadingText = InitializationManager.StartupStep.RequestToken.ToString();
		RequestTokenResponse tokenResponse = null;
		NetworkQueue.instance.Enqueue(RequestTokenRequest((response) => tokenResponse = response));
		// Polled once a frame until the queue's callback fills the reply in.
		while (tokenResponse == null)
		{
			yield return 0;
		}
		if (tokenResponse.error != null)
		{
			// RetryLogin starts a fresh login coroutine itself, so this one ends here.
			yield return StartCoroutine(RetryLogin(tokenResponse.error));
			yield break;
		}
		// The data-model check and the login request both need this token session.
		_session = tokenResponse.session;

		LoadingText = InitializationManager.StartupStep.UpdateDataModel.ToString();
		bool updated = false;
		// When no download is needed, the callback runs at once, so the loop below never waits.
		UpdateDataModelFile(() => updated = true);
		while (!updated)
		{
			yield return 0;
		}

		// The platform SDK here offers no call that authorizes a request token, so the token is sent
		// back as its own verifier.
		LoadingText = InitializationManager.StartupStep.AuthorizeToken.ToString();
		string verifier = tokenResponse.requestToken;

		LoadingText = InitializationManager.StartupStep.Login.ToString();
		LoginResponse loginResponse = null;
		NetworkQueue.instance.Enqueue(LoginRequest(_session, verifier, (response) => loginResponse = response));
		while (loginResponse == null)
		{
			yield return 0;
		}
		if (loginResponse.error != null)
		{
			yield return StartCoroutine(RetryLogin(loginResponse.error));
			yield break;
		}
		// When the login reply carries no session, the token session stays in use.
		if (loginResponse.session != null)
		{
			_session = loginResponse.session;
		}

		LoadingText = InitializationManager.StartupStep.Done.ToString();
		connectedState = ConnectedState.Connected;
		// The list is cleared before it runs, so a later login does not call these again.
		// Callbacks added from now on run at once, because the state is already Connected.
		Action onConnected = _onConnected;
		_onConnected = null;
		if (onConnected != null)
		{
			onConnected();
		}
	}

	private IEnumerator RetryLogin(Error error)
	{
		Log.Warning("SessionManager: login failed, retrying: {0}", error.description);
		// Disconnected lets the Init below start over. Retries continue every 5 s with no limit.
		connectedState = ConnectedState.Disconnected;
		yield return new WaitForSeconds(5f);
		Init();
	}

	/// <summary>
	/// When the session names a data model other than the one loaded, downloads it from the
	/// session's url over the local file, connects to it again and raises DataModelUpdate.
	/// </summary>
	public void UpdateDataModelFile(Action cb)
	{
		// The download is skipped when there is no session or no url, or when both version and
		// hash match. A matching version with a different hash still downloads.
		if (_session == null || string.IsNullOrEmpty(_session.dataModelUrl) ||
			(_session.dataModelVersion == Singleton<InitializationManager>.instance.dataModelVersion &&
			_session.dataModelHash == Singleton<InitializationManager>.instance.dataModelHash))
		{
			cb();
			return;
		}
		NetworkQueue.Request req = new NetworkQueue.Request(_session.dataModelUrl, string.Empty, "GET");
		req.Callback((res) => {
			if (res.error != null)
			{
				Log.Error("SessionManager: data model download failed: " + res.error);
				// After a failed download cb still runs, so the login goes on with the data model
				// already loaded.
				cb();
				return;
			}
			// The file at DataModelFile's path is overwritten with the downloaded bytes before it
			// is connected again.
			System.IO.File.WriteAllBytes(Singleton<DataModelFile>.instance.GetPath(), res.bodyBytes);
			StartCoroutine(ReconnectDataModel(cb));
		});
		NetworkQueue.instance.Enqueue(req);
	}

	private IEnumerator ReconnectDataModel(Action cb)
	{
		yield return StartCoroutine(Singleton<InitializationManager>.instance.DataModelConnect());
		if (DataModelUpdate != null)
		{
			DataModelUpdate();
		}
		cb();
	}

	#endregion

	#region Requests

	/// <summary>
	/// Takes alternating keys and values. Only values are escaped; an odd count throws.
	/// Form("limit", 10, "filter", "a b") gives "limit=10&amp;filter=a%20b". A null value gives
	/// "filter=".
	/// </summary>
	private static string Form(params object[] pairs)
	{
		List<string> parts = new List<string>();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			parts.Add(pairs[i] + "=" + Uri.EscapeDataString(Convert.ToString(pairs[i + 1])));
		}
		return string.Join("&", parts.ToArray());
	}

	/// <summary>
	/// Sends a request with the session and parses its reply into T: the "result" fields, or
	/// error. A lost session logs in again; a newer data model is fetched. Requests made before
	/// the login (the tutorial runs offline) wait for it.
	/// </summary>
	private NetworkQueue.Request Send<T>(string path, string verb, string body, Action<T> cb) where T : BaseResponse, new()
	{
		// The held request goes out when the callbacks run after login. The caller gets null here
		// and never sees that request.
		if (_session == null)
		{
			ExecuteOnStateConnected(() => Send(path, verb, body, cb));
			return null;
		}
		NetworkQueue.Request req = new NetworkQueue.Request(AppConfig.Server, path, verb);
		req.VerifyServerCert(AppConfig.publicKey);
		req.body = body;
		AddCommonHeadersToRequest(req);
		AddSessionToRequest(_session, req);
		AddUniqueRequestId(_session, req);
		req.Callback((res) => {
			// ParseNetworkResponse fills in this object's session and error. It is kept as is when
			// json is null or mapping fails.
			T response = new T();
			ParseNetworkResponse(res, response, (json) => {
				if (json != null)
				{
					try
					{
						// The result is written back to JSON text and then mapped onto T. The
						// session read from the reply is carried over to the new object.
						T parsed = JsonMapper.ToObject<T>(json.ToJson());
						parsed.session = response.session;
						response = parsed;
					}
					catch (Exception e)
					{
						response.error = Error.Parse(e.Message);
					}
				}
				if (response.session != null)
				{
					// Every reply that carries a session renews it, error replies included.
					_session = response.session;
				}
				if (response.error != null)
				{
					Log.Warning("SessionManager: {0} failed: {1}", path, response.error.description);
					if (response.error.code == Error.Code.SessionExpired || response.error.code == Error.Code.InvalidSession)
					{
						// A new login starts; the caller still receives the error response below.
						connectedState = ConnectedState.Disconnected;
						Init();
					}
					else if (response.error.code == Error.Code.DataModelUpdateRequired)
					{
						// The download runs in the background with an empty callback. The failed
						// request is not sent again.
						UpdateDataModelFile(() => {});
					}
				}
				// Null for requests whose reply nobody reads: SetUserStat, ClearBadgeCounter and
				// AddNarrative.
				if (cb != null)
				{
					cb(response);
				}
			});
		});
		NetworkQueue.instance.Enqueue(req);
		// Returned so that GetResumedRank can cancel it.
		return req;
	}

	public void GetMyFriends(int limit, int page, string filter, Action<FriendResponse> cb)
	{
		Send("/friends?" + Form("limit", limit, "page", page, "filter", filter), "GET", null, cb);
	}

	public void SearchForFriends(int limit, int page, string text, Action<FriendResponse> cb)
	{
		Send("/friends/search?" + Form("limit", limit, "page", page, "text", text), "GET", null, cb);
	}

	public void GetResumedRank(string levelId, Action<FriendResponse> cb)
	{
		// Only one ranking request is tracked, and the newest replaces the one before it.
		CancelRankRequest();
		_rankRequest = Send("/ranking?" + Form("levelId", levelId), "GET", null, cb);
	}

	public void CancelRankRequest()
	{
		if (_rankRequest != null)
		{
			_rankRequest.cancelled = true;
			_rankRequest = null;
		}
	}

	public void CheckRankingRewards(Action<RankingFriendsResponse> cb)
	{
		Send("/ranking/rewards", "GET", null, cb);
	}

	public void GetAllFriendsForMap(string mapId, Action<FriendsOnMapResponse> cb)
	{
		Send("/map/friends?" + Form("mapId", mapId), "GET", null, cb);
	}

	public void GetUserStat(StatType type, Action<StatsResponse> cb)
	{
		Send("/stats/get?" + Form("type", type), "GET", null, cb);
	}

	public void SetUserStat(string type, string value)
	{
		// The type is given explicitly because a null callback leaves nothing to infer T from.
		Send<BaseResponse>("/stats/set", "POST", Form("type", type, "value", value), null);
	}

	public void GetMessages(int limit, int page, Action<FriendInboxResponse> cb)
	{
		Send("/messages?" + Form("limit", limit, "page", page), "GET", null, cb);
	}

	public void AddFriendRequest(string friendId, Action<BaseResponse> cb)
	{
		Send("/friends/request", "POST", Form("friendId", friendId), cb);
	}

	public void AcceptFriendRequest(string id, Action<BaseResponse> cb)
	{
		Send("/friends/accept", "POST", Form("id", id), cb);
	}

	public void DeclineFriendRequest(string id, Action<BaseResponse> cb)
	{
		Send("/friends/decline", "POST", Form("id", id), cb);
	}

	public void AcceptAllFriendRequests(Action<BaseResponse> cb)
	{
		// Same path as a single accept, but with an empty body and no id.
		Send("/friends/accept", "POST", string.Empty, cb);
	}

	public void SendGift(string friendId, string giftId, Action<BaseResponse> cb)
	{
		Send("/gifts/send", "POST", Form("friendId", friendId, "giftId", giftId), cb);
	}

	// The server grants a reached achievement's reward gift when the achievements are listed, so they are listed
	// first; a reward gift announces its achievement.
	public void GetMyGifts(Action<GiftResponse> cb)
	{
		// The achievements reply is not read. The gift request is sent when that reply arrives,
		// even a failed one. cb gets the gift reply whether or not it failed.
		ListUserAchievements((achievements) => Send<GiftResponse>("/gifts", "GET", null, (resp) => {
			if (resp.error == null)
			{
				AchievementManager.instance.Reached(resp.gifts.Values);
			}
			cb(resp);
		}));
	}

	public void ClaimGift(Action<GiftResponse> cb)
	{
		Send("/gifts/claim", "POST", string.Empty, cb);
	}

	public void ListUserAchievements(Action<AchievementResponse> cb)
	{
		Send("/achievements", "GET", null, cb);
	}

	public void ClearBadgeCounter()
	{
		Send<BaseResponse>("/badges/clear", "POST", string.Empty, null);
	}

	public void UpdateTeam(string[] characterIDs, string[] ownerIDs, Action<BaseResponse> cb)
	{
		// Ids are joined with commas before escaping, so ["a","b"] is sent as characterIds=a%2Cb.
		Send("/team", "POST", Form("characterIds", string.Join(",", characterIDs), "ownerIds", string.Join(",", ownerIDs)), cb);
	}

	public void PurchaseSellCharacter(string instanceId, Action<PurchaseResponse> cb)
	{
		Send("/characters/sell", "POST", Form("instanceId", instanceId), cb);
	}

	public void PurchaseItem(string itemId, int shopId, int currency, int price, Action<PurchaseResponse> cb)
	{
		Send("/shop/purchase", "POST", Form("itemId", itemId, "shopId", shopId, "currency", currency, "price", price), cb);
	}

	public void Evolve(string userCharacterId, Action<BaseResponse> cb)
	{
		Send("/characters/evolve", "POST", Form("userCharacterId", userCharacterId), cb);
	}

	public void BuySingleBooster(List<string> ids, Action<BaseResponse> cb)
	{
		Send("/boosters/buy", "POST", Form("ids", string.Join(",", ids.ToArray())), cb);
	}

	public void CheckStaminaBeforeBoss(int levelId, Action<BaseResponse> cb)
	{
		Send("/boss/stamina", "POST", Form("levelId", levelId), cb);
	}

	public void SendBossScore(string mapId, string levelId, int score, int food, int bossBonus, int timeLimit, float timeLeft, bool bossTasksDone, Action<BossResponse> cb)
	{
		// The bool goes out as "True" or "False", the text Convert.ToString gives it.
		Send("/boss/score", "POST", Form("mapId", mapId, "levelId", levelId, "score", score, "food", food, "bossBonus", bossBonus,
			"timeLimit", timeLimit, "timeLeft", timeLeft, "bossTasksDone", bossTasksDone), cb);
	}

	public void StartPvp(string mapId, string levelId, Action<PvpResponse> cb)
	{
		Send("/pvp/start", "POST", Form("mapId", mapId, "levelId", levelId), cb);
	}

	public void StartH2H(string matchReferenceId, Action<PvpResponse> cb)
	{
		Send("/h2h/start", "POST", Form("matchReferenceId", matchReferenceId), cb);
	}

	public void HeadToHeadRequest(string friendId, Action onOk)
	{
		// onOk runs only on success; a failure is only logged by Send.
		Send<BaseResponse>("/h2h/request", "POST", Form("friendId", friendId), (resp) => {
			if (resp.error == null)
			{
				onOk();
			}
		});
	}

	public void SentH2HAccept(string challengerId, Action<BaseResponse> cb)
	{
		Send("/h2h/accept", "POST", Form("challengerId", challengerId), cb);
	}

	public void SentH2HReject(string challengerId, Action<BaseResponse> cb)
	{
		Send("/h2h/reject", "POST", Form("challengerId", challengerId), cb);
	}

	public void SendPvpResult(string informationJson, Action<BaseResponse> cb)
	{
		// The JSON text is sent as the body exactly as given, without form encoding.
		Send("/pvp/result", "POST", informationJson, cb);
	}

	public void GetNotices(int limit, int page, Action<NoticeResponse> cb)
	{
		Send("/notices?" + Form("limit", limit, "page", page), "GET", null, cb);
	}

	public void GetNarratives(Action<NarrativeResponse> cb)
	{
		Send("/narratives", "GET", null, cb);
	}

	public void AddNarrative(string narrativeId)
	{
		Send<BaseResponse>("/narratives", "POST", Form("id", narrativeId), null);
	}

	public void TutorialCertifiable(Action<BaseResponse> cb)
	{
		Send("/tutorial/certifiable", "POST", string.Empty, cb);
	}

	public void TutorialDone(Action<BaseResponse> cb)
	{
		Send("/tutorial/done", "POST", string.Empty, cb);
	}

	#endregion
}
