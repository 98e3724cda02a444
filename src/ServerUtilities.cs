/*
 * Defines the typed containers for server replies, plus the shared code that builds requests and
 * turns raw replies into those containers. A request is built with common headers, optional
 * session headers and a request id. Its callback then passes the network reply to
 * ParseNetworkResponse or ParseRequestTokenResponse. Those parse the body on WorkQueue, decrypting
 * an enc_body field when present, rebuild a Session from the Set-Cookie header and version fields,
 * and map a false success flag to an Error code. A failure is reported by setting response.error
 * and calling the callback with null, while a success passes JSON on. The static requestId counter
 * is shared by every request id made here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;
using LitJson;

public class ServerUtilities
{
	/// <summary>
	/// Session state taken from a reply by SessionFromResponse and sent back on later requests by
	/// AddSessionToRequest and AddUniqueRequestId.
	/// </summary>
	public class Session
	{
		public string sessionCookie;
		/// <summary>
		/// At most the first 25 characters of the cookie's text after its first '='; it serves as
		/// the request id prefix.
		/// </summary>
		public string sessionCookieUID;
		/// <summary>
		/// Sent back as a string header, so version 12 goes out as "12".
		/// </summary>
		public int dataModelVersion;
		public string dataModelHash;
		/// <summary>
		/// Set only when the reply carries current_url; otherwise it stays null.
		/// </summary>
		public string dataModelUrl;

		public long serverTime;
		/// <summary>
		/// Both this and serverTime come from fields that must be present for a Session to be built
		/// at all.
		/// </summary>
		public long rankingExpireAt;
	}

	#region Error

	/// <summary>
	/// Result of a failed call. A caller checks code first, then reads message (the server URL for
	/// ServerChanged, the text for Maintenance) or payload (the popup config for
	/// BinaryUpdateRequired).
	/// </summary>
	public class Error
	{
		public enum Code
		{
			None,
			Parse,
			Exception,
			Communication,
			API,
			DataModelUpdateRequired,
			BinaryUpdateRequired,
			SessionExpired,
			Maintenance,
			ServerChanged,
			InvalidSession,
			MobagePushNotificationNotActive,
			MobagePushLimitReached,
			OutOfSync
		}

		public Code code;
		public string message;
		private string _description;
		public object payload;

		/// <summary>
		/// Chosen when the third argument is a string or omitted, so message stays null unless
		/// given.
		/// </summary>
		public Error(Code code, string description, string msg = null)
		{
			this.code = code;
			_description = description;
			this.message = msg;
		}

		/// <summary>
		/// Chosen when the third argument is a non-string object, as with the BinaryUpdateRequired
		/// popup config; message then stays null.
		/// </summary>
		public Error(Code code, string description, object payload)
		{
			this.code = code;
			_description = description;
			this.payload = payload;
		}

		/// <summary>
		/// Prefixes the code name. Code.Parse with "Missing required field: success" gives "Parse:
		/// Missing required field: success", and an empty or null description leaves just "Parse:
		/// ".
		/// </summary>
		public string description { get { return code + ": " + _description; } }
		public override string ToString() { return description; }
		public static Error Parse(string description, string message = null) { return new Error(Code.Parse, description, message); }
		/// <summary>
		/// Keeps the whole exception text, stack trace included, as the description.
		/// </summary>
		public static Error Exception(Exception e) { return new Error(Code.Exception, e.ToString()); }
		public static Error Communication(string message) { return new Error(Code.Communication, message); }
		public static Error DataModelUpdateRequired() { return new Error(Code.DataModelUpdateRequired, string.Empty); }
		public static Error OutOfSync () { return new Error(Code.OutOfSync, string.Empty); }
		public static Error MobagePushNotificationNotActive () { return new Error(Code.MobagePushNotificationNotActive, string.Empty); }
		public static Error MobagePushLimitReached() { return new Error(Code.MobagePushLimitReached, string.Empty); }
	}

	#endregion

	#region BaseResponse

	/// <summary>
	/// Base of every typed response. Parsing sets error only on failure, and session is null
	/// whenever SessionFromResponse found a required field missing.
	/// </summary>
	public class BaseResponse
	{
		public Error error = null;
		public Session session = null;
	}

	#endregion

	#region Response

	public class Response : BaseResponse
	{
	}

	#endregion

    #region Achievement Response

    /// <summary>
    /// Per-achievement progress entry; the parameterless constructor leaves complete false and both
    /// counters at zero.
    /// </summary>
    public class achievementStats
    {
        public string key;
        public string gameStatKey;
        public bool complete;
        public int progress;
        public int outOf;

        public achievementStats() { }
        public achievementStats(string key, string gameStatKey)
        {
            this.key = key;
            this.gameStatKey = gameStatKey;
        }
    }
    public class AchievementResponse : BaseResponse
    {
        public List<achievementStats> achievementsStats;
    }

    #endregion

    #region BossResponse

    public class BossResponse: BaseResponse
    {
        public bool isFirstTime;
        public string characterId;
        public string userCharacterId;
        public string nextLevelMapId;
        public string nextLevelId;
        public string currentLevelMapId;
        public string currentLevelId;

        public List<RewardDataModel> LevelUpRewards;
    }

    #endregion

    #region RewardDataModel
    public class RewardDataModel: BaseDataModel
    {
        public int type;
        public int quantity;
        public string itemId;
    }

    #endregion

    #region FriendResponse

    /// <summary>
    /// FriendDataModel defaults to OFFLINE, the first member.
    /// </summary>
    public enum FriendStatus
    {
		OFFLINE,
		ONLINE,
		PLAYING
    }

    public class FriendDataModel: BaseDataModel
    {
        public string nickname;
        public int rank;
        public int score;
        public bool pendingFriend;
		public FriendStatus status = FriendStatus.OFFLINE;
		public long coffeeTimeout;
		public bool lastWeekWinner;
        // custom data. Not from server
        public bool isLastPageElement;
    }

    public class FriendResponse : BaseResponse
    {
        public string filter;

        public int page;
        public int limit;
        public int pageCount;
        public bool isLastPage;
        public Dictionary<string, FriendDataModel> friends;
    }

    #endregion

    #region FbFriendResponse

    public class FbFriendDataModel: BaseDataModel
    {
        public string name;
        public string picSquare;
    }

    public class FbFriendResponse : BaseResponse
    {
        public int page;
        public int limit;

        public string userId;
        public int pageCount;
        public bool isLastPage;

        public Dictionary<string, FbFriendDataModel> friends;
    }

    #endregion

    #region FriendsOnMapResponse

    public class FriendBasicInfoDM : BaseDataModel
    {
        public string friendId;
        public string nickname;
        public int score;
        public int rank;
        public FriendStatus status;
    }

    public class LevelFriendsDM : BaseDataModel
    {
        public string LevelID;
        public List<FriendBasicInfoDM> levelFriends;
        public List<string> idsList;
    }

    public class FriendsOnMapResponse : BaseResponse
    {
        public Dictionary<string, LevelFriendsDM> MapFriends;
    }

    #endregion

    #region RankingFriendsResponse
    public class RankingFriendsResponse : BaseResponse
    {
        public string  giftId;
        public Dictionary<string, FriendBasicInfoDM> RankingFriends;
    }
    #endregion
    #region GiftResponse

    public class GiftResponse : BaseResponse
    {
        public Dictionary<string, GiftsDataModel> gifts;
    }

    public class GiftsDataModel : BaseDataModel
    {
        public string fromUserId;
        public string fromUserName;
        public string description;
        public string achievementKey;
        public string _id;
        public int count;
    }
    #endregion

    #region FriendInboxResponse

    public class FriendInboxResponse : BaseResponse
    {
        public int page;
        public int limit;
        public int pageCount;
        public bool isLastPage;
        public Dictionary<string, FriendRequestDataModel> friendRequests;
    }


    public class FriendRequestDataModel: BaseDataModel
    {
        public string nickname;
    }

    #endregion

    #region RequestTokenResponse

    public class RequestTokenResponse : BaseResponse
    {
        public string requestToken;
    }

    #endregion

    #region LoginResponse

    /// <summary>
    /// Adds no fields: a successful login shows as a non-null session with a null error.
    /// </summary>
    public class LoginResponse : Response
    {
    }

    #endregion

    #region NarrativeResponse

    public class NarrativeResponse : BaseResponse
    {
        public List<string> narratives;
    }

    #endregion

    #region NoticeResponse

    public class NoticeResponse : BaseResponse
    {
        public int page;
        public int limit;
        public int pageCount;
        public bool isLastPage;

        public List<NoticeManager.NoticeDataModel> notices;
    }

    #endregion

    #region PvpResponse

    public class PvpResponse : BaseResponse
    {
        public Dictionary<string, int> itemQuantity;
    }

    #endregion

    #region InitMobagePurchaseResponse
    public class InitMobagePurchaseResponse : BaseResponse
    {
        public JsonData json;
        public string _id;
        public string transactionId;
    }

    #endregion


    #region PurchaseResponse
    public enum PurchaseType
    {
        update,
        create,
        remove
    }

    public enum PurchaseModel
    {
        Item,
        User,
        UserCharacter
    }

    public class PurchaseResponse : BaseResponse
    {
        public JsonData json;

        public string _id;
        public PurchaseType Type;
        public PurchaseModel Model;

        public Dictionary<string, PurchaseCreateDataModel> Create;
        public Dictionary<string, PurchaseUpdateDataModel> Update;
        public Dictionary<string, PurchaseRemoveDataModel> Remove;
    }


    public class PurchaseCreateDataModel: BaseDataModel
    {
        public string docID;
        public string userId;
        public string instanceId;
        public string characterId;
        public string name;
        public string description;
        public int level;
        public int type;
        public int price;
        public int rarity;
        public int power;
        public int xp;
        public string skill1id;
        public string skill2id;
        public string skill3id;
        public long createdAt;
        public long updatedAt;

        public string itemId;
    }

    public class PurchaseRemoveDataModel: BaseDataModel
    {
        public string docID;
        public string instanceId;

        public int quantity;
    }

    public class PurchaseUpdateDataModel: BaseDataModel
    {
        public string docID;
        public int Foodresouces;
        public int Moneyresouces;
        public string characterId;
        public string characterInventory;

        public Dictionary<string, ItemUpdateDataModel> Items;
    }

    public class ItemUpdateDataModel: BaseDataModel
    {
        public string itemId;
        public int itemQuantity;
    }

    #endregion

    #region StatsResponse
    public enum StatType
    {
        CHARACTERS_PROCESSED,
        COMPLETED_TUTORIAL,
        INVITED_FB_FRIENDS,
        FOOD_PURCHASED,
        REGISTERED,
        TEAM_CHANGES,
        TOTAL_FRIENDS
    }

    public class StatsResponse : BaseResponse
    {
        public StatType type;
        public LitJson.JsonData value;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Shared counter behind AddUniqueRequestId. Interlocked.Increment runs before the value is
    /// used, so the first id suffix is 2.
    /// </summary>
    static int requestId = 1;

    public delegate void RequestTokenCallback(RequestTokenResponse response);

    public delegate void LoginCallback(LoginResponse response);

    #endregion

    /// <summary>
    /// Fills response from a raw reply and calls cb once: with the result object on success, or
    /// with null after setting response.error. Setting firstTime makes the data model file update
    /// run before any of the success or failure handling.
    /// </summary>
    public static void ParseNetworkResponse(NetworkQueue.Response networkResponse, BaseResponse response, System.Action<JsonData> cb, bool firstTime = false)
    {
        // A transport failure is reported without reading the body, and cb runs synchronously here
        // rather than from WorkQueue.
        if (networkResponse.error != null) {
            response.error = Error.Communication(networkResponse.error);
            cb(null);
            return;
        }

        // The first delegate parses the body; if the top level holds enc_body, it decrypts that
        // string with AppConfig.encryptionKey and parses the plaintext instead. The second
        // delegate receives its return value or error.
        WorkQueue.Do(() => {
            JsonData responseJson = JsonMapper.ToObject(networkResponse.bodyString);
            if(responseJson.Contains("enc_body")) {
                string encBody = (string) responseJson["enc_body"];
                string decryptedBody = Encryption.Decrypt(encBody, AppConfig.encryptionKey);
                return JsonMapper.ToObject(decryptedBody);
            }
            return responseJson;
        }, (asyncResponse) => {
            // A parse or decrypt failure becomes a Parse error carrying that error text.
            if (asyncResponse.error != null) {
                response.error = Error.Parse(asyncResponse.error);
                cb(null);
                return;
            }

            JsonData json = asyncResponse.retVal as JsonData;
            // The server clock is synced before success is checked, so failed replies update it
            // too; a cast failure is only logged and handling goes on.
            if (json.Contains("server_ts")) {
                try {
                    long serverTS = (long)json["server_ts"];
                    TimeUtility.SetServerTime(serverTS);
                }
                catch (Exception e) {
                    Log.Error("Cannot parse TS: " + e);
                }
            }

            // success is the one field every reply must carry; without it nothing else is read.
            if (!json.Contains("success")) {
                response.error = Error.Parse("Missing required field: success");
                cb(null);
                return;
            }

            // May be null; the steps below that need a session check for that.
            response.session = SessionFromResponse(networkResponse, json);

            // Holds all remaining handling so that it can run after the data model update when
            // firstTime is set.
            Action onDataModelUpdateComplete = () => {
				// Applied before success is checked, so a failed reply carrying this field also
				// reaches GameStatesManager.
				if(json.Contains("ranking_expire_at")) {
					GameStatesManager.instance.ParseRankingExpireAt((long)json["ranking_expire_at"]);
				}

                bool success = (bool)json["success"];
                if (!success)
                {
                    JsonData reason = json.ContainsAndNotNull("reason") ? json["reason"] : null;
                    // A missing or null "reason" leaves this null and becomes a Parse error.
                    if (reason != null)
                    {
                        // The reason object must hold a code, and its text picks the branch below.
                        string reasonCode = reason["code"].ToString();
                        if (reasonCode == "DataModelUpdateRequired")
                        {
                            response.error = Error.DataModelUpdateRequired();
                            // A data model update needs the new version and hash from the session,
                            // so without one the error is turned into a Parse error.
                            if (response.session == null)
                            {
                                response.error = Error.Parse("Got UpdateDataModel error, but no session data on response");
                            }
                        }
                        else if (reasonCode == "BinaryUpdateRequired")
                        {
                            string title;
                            string description;
                            string buttonTitle;
                            string updateUrl;
                            title = (string)reason["title"];
                            description = (string)reason["message"];
                            buttonTitle = (string)reason["buttonTitle"];
                            updateUrl = (string)reason["updateUrl"];
                            // All four strings must be non-empty; one empty or missing field gives
                            // a Parse error, and no popup config is built.
                            if (!String.IsNullOrEmpty(title) && !String.IsNullOrEmpty(description) &&
                                !String.IsNullOrEmpty(buttonTitle) && !String.IsNullOrEmpty(updateUrl))
                            {
                                response.error = new Error(Error.Code.BinaryUpdateRequired, null, new PopupDataModel.BinaryUpdateRequiredConfig(title, description, buttonTitle, updateUrl));
                            }
                            else
                            {
                                response.error = Error.Parse("Got BinaryUpdateRequired error, but it was missing fields");
                            }
                        }
                        else if (reasonCode == "Maintenance")
                        {
                            // A missing message becomes empty text, used as both the description
                            // and the message.
                            string maintenanceMessage = reason.Contains("message") ? (string)reason["message"] : null;
							if(maintenanceMessage == null) {
								maintenanceMessage = string.Empty;
							}
                            response.error = new Error(Error.Code.Maintenance, maintenanceMessage, maintenanceMessage);
                        }
                        else if (reasonCode == "SessionExpired")
                        {
                            response.error = new Error(Error.Code.SessionExpired, string.Empty, string.Empty);
                        }
                        else if (reasonCode == "ServerChanged")
                        {
                            string newServer = (string)reason["serverUrl"];
                            // The new server URL is stored in message, which the request builders
                            // assign to AppConfig.Server before sending again.
                            response.error = new Error(Error.Code.ServerChanged, newServer, newServer);
                        }
                        else if (reasonCode == "InvalidSession")
                        {
                            response.error = new Error(Error.Code.InvalidSession, string.Empty, string.Empty);
                        }
                        else
                        {
							// Other codes go through ParseUtility.ParseEnum. A non-null result is
							// cast to Error.Code and used with the reason's message as
							// description, while a null result becomes a Parse error naming the
							// code.
							object reasonEnumVal = ParseUtility.ParseEnum(typeof(Error.Code), reasonCode);
							if(reasonEnumVal != null) {
								response.error = new Error((Error.Code)reasonEnumVal, (string)reason["message"]);
							} else {
	                            response.error = Error.Parse("Reason code not known. Code: " + reasonCode);
							}
                        }
                    }
                    else
                    {
                        response.error = Error.Parse("Missing required field: reason");
                    }
                    // Every failure branch above ends here, so cb sees null exactly once.
                    cb(null);
                }
                else
                {
                    // A successful reply must still carry a non-null result.
                    if (!json.ContainsAndNotNull("result"))
                    {
                        response.error = Error.Parse("Missing required field: result");
                        cb(null);
                        return;
                    }

                    JsonData result = json["result"];
                    Action onComplete = () => {
                        cb(result);
                    };
                    // When a user object is present, the profile update finishes first and
                    // cb(result) runs from its completion.
                    if (json.ContainsAndNotNull("user"))
                    {
                        UserProfileManager.instance.UpdateUserProfile(json["user"], onComplete);
                    }
                    else {
                        onComplete();
                    }
                }
            };

            // UpdateDataModelFile is given the closure as its completion, so the reason and result
            // are inspected only when it calls back.
            if (firstTime) {
                SessionManager.instance.UpdateDataModelFile(onDataModelUpdateComplete);
            } else {
                onDataModelUpdateComplete();
            }
        });
    }

    /// <summary>
    /// Adds client and device identification headers to each request built here; it sets no session
    /// or id header.
    /// </summary>
    public static void AddCommonHeadersToRequest(NetworkQueue.Request request) {
        request.headers[AppConfig.headerClientVersion] = AppConfig.clientVersion;
        request.headers[AppConfig.headerNdkVersion] = AppConfig.ndkVersion;
        request.headers[AppConfig.headerHardwareType] = SystemInfo.deviceModel;
        request.headers[AppConfig.headerDeviceID] = SystemInfo.deviceUniqueIdentifier;
        request.headers[AppConfig.headerOSVersion] = SystemInfo.operatingSystem;
        request.headers[AppConfig.headerOSVersion] = SystemInfo.operatingSystem;
        // This header name is fixed text rather than an AppConfig constant.
        request.headers["ngserver-platform"] = AppConfig.platform.ToString();
    }

    /// <summary>
    /// Gives each request a distinct id: the session's cookie UID, or without a session a random
    /// integer from 0 to 1073741823, followed by the next counter value. For UID "abc" with the
    /// counter at 41, the header becomes "abc42".
    /// </summary>
    public static void AddUniqueRequestId(Session session, NetworkQueue.Request request) {
        if (request.headers.ContainsKey(AppConfig.headerRequestId)) {
            // already had one! Let's keep it...
            return;
        }
        string prefix;
        if (session != null) {
            prefix = session.sessionCookieUID;
        } else {
            prefix = UnityEngine.Random.Range(0, 1073741824).ToString();
        }
        // Interlocked keeps the counter unique even when requests are built on several threads;
        // the number is appended as text, not added.
        prefix += Interlocked.Increment(ref requestId);
        request.headers[AppConfig.headerRequestId] = prefix;
    }

    /// <summary>
    /// session must be non-null. The method sends back the cookie and the data model version and
    /// hash the client currently holds.
    /// </summary>
    public static void AddSessionToRequest(Session session, NetworkQueue.Request request) {
        request.headers["Cookie"] = session.sessionCookie;
        request.headers[AppConfig.headerConfigVersion] = session.dataModelVersion + "";
        request.headers[AppConfig.headerConfigHash] = session.dataModelHash;
    }

    /// <summary>
    /// Builds a Session only when the reply has a Set-Cookie header and the current_version,
    /// current_hash, server_ts and ranking_expire_at fields; any one of them missing gives null.
    /// </summary>
    private static Session SessionFromResponse(NetworkQueue.Response response, LitJson.JsonData json)
    {
        if (!response.headers.ContainsKey("Set-Cookie") ||
            !json.Contains("current_version") ||
            !json.Contains("current_hash") ||
            !json.Contains("server_ts") ||
			!json.Contains("ranking_expire_at"))
        {
            return null;
        }

        Session session = new Session();
        session.sessionCookie = response.headers["Set-Cookie"];
        // Takes the text between the first and second '=', so "sid=abc; Path=/" yields "abc;
        // Path".
        session.sessionCookieUID = session.sessionCookie.Split(new char[] {'='})[1];
        // Caps the UID at 25 characters; shorter values are kept whole.
        session.sessionCookieUID = session.sessionCookieUID.Substring(0, Mathf.Min(session.sessionCookieUID.Length, 25));

        session.dataModelVersion = (int)json["current_version"];
        session.dataModelHash = (string)json["current_hash"];
        session.serverTime = (long)json["server_ts"];
		session.rankingExpireAt = (long)json["ranking_expire_at"];
        // current_url is optional, unlike the fields checked above.
        if(json.Contains("current_url")) {
            session.dataModelUrl = (string)json["current_url"];
        }

        return session;
    }

    /// <summary>
    /// Builds, without sending, the token step of login. It is an OAuth-signed GET with an empty
    /// token and token secret and VerifyServerCert given AppConfig.publicKey, carrying the common
    /// headers but no session or request id.
    /// </summary>
    public static NetworkQueue.Request RequestTokenRequest(RequestTokenCallback cb)
    {
        NetworkQueue.Request req = new NetworkQueue.Request(
            AppConfig.Server,
            "/OAuth/request_temp_token",
            "GET"
        );
        req.OAuth(AppConfig.oauthKey, AppConfig.oauthKeySecret, string.Empty, string.Empty);
        req.VerifyServerCert(AppConfig.publicKey);

        AddCommonHeadersToRequest(req);

        // The reply goes through ParseRequestTokenResponse, which has no firstTime step and
        // updates no user profile.
        req.Callback((res) => {
            RequestTokenResponse response = new RequestTokenResponse();
            ParseRequestTokenResponse(res, response, (json) => {
                if (json == null) {
                    // For BinaryUpdateRequired and Maintenance, only a popup is shown and cb is
                    // not called.
                    if (response.error.code == Error.Code.BinaryUpdateRequired)
                    {
                        PopupManager.ShowPopup(PopupDataModel.BinaryUpdateRequired(response.error.payload as PopupDataModel.BinaryUpdateRequiredConfig));
                    }
                    else if (response.error.code == Error.Code.Maintenance)
                    {
                        PopupManager.ShowPopup(PopupDataModel.Maintenance(LocalizationManager.instance.Get("ui_popup_body_maintenance")));
                    }
                    else if (response.error.code == Error.Code.ServerChanged)
                    {
                        Log.Warning("Server changed login response {0}", response.error.message);
                        // Switches the global server, cancels this request and enqueues a fresh
                        // one built against the new server; cb runs only when that new request
                        // finishes.
                        AppConfig.Server = response.error.message;
                        req.cancelled = true;
                        NetworkQueue.instance.Enqueue(RequestTokenRequest(cb));
                    }
                    else
                    {
                        cb(response);
                    }
                    return;
                }

                // A token reply without session data fails even though success was true.
                if (response.session == null)
                {
                    response.error = Error.Parse("No session data on response");
                    cb(response);
                    return;
                }

                if (!json.Contains("oauth_token"))
                {
                    response.error = Error.Parse("Missing oauth_token");
                    cb(response);
                    return;
                }

                // On success, response carries both session and requestToken, with error still
                // null.
                response.requestToken = (string)json["oauth_token"];

                cb(response);
            });
        });

        return req;
    }

    /// <summary>
    /// Shares the decrypt, success and reason handling of ParseNetworkResponse, but skips the
    /// server clock, ranking and user profile steps. It leaves SessionExpired and InvalidSession to
    /// the ParseEnum branch, and on success it passes the whole reply rather than its result field.
    /// </summary>
    public static void ParseRequestTokenResponse(NetworkQueue.Response networkResponse, BaseResponse response, System.Action<JsonData> cb)
    {
        if (networkResponse.error != null) {
            response.error = Error.Communication(networkResponse.error);
            cb(null);
            return;
        }

        WorkQueue.Do(() => {
            JsonData responseJson = JsonMapper.ToObject(networkResponse.bodyString);
            if(responseJson.Contains("enc_body")) {
                string encBody = (string) responseJson["enc_body"];
                string decryptedBody = Encryption.Decrypt(encBody, AppConfig.encryptionKey);
                return JsonMapper.ToObject(decryptedBody);
            }
            return responseJson;
        }, (asyncResponse) => {
            if (asyncResponse.error != null) {
                response.error = Error.Parse(asyncResponse.error);
                cb(null);
                return;
            }

            JsonData json = asyncResponse.retVal as JsonData;
            if (!json.Contains("success")) {
                response.error = Error.Parse("Missing required field: success");
                cb(null);
                return;
            }

            response.session = SessionFromResponse(networkResponse, json);

            bool success = (bool)json["success"];
            if (!success)
            {
                if (json.ContainsAndNotNull("reason"))
                {
                    JsonData reason = json["reason"];
                    string reasonCode = reason["code"].ToString();
                    if (reasonCode == "DataModelUpdateRequired")
                    {
                        response.error = Error.DataModelUpdateRequired();
                        if (response.session == null)
                        {
                            response.error = Error.Parse("Got UpdateDataModel error, but no session data on response");
                        }
                    }
                    else if (reasonCode == "BinaryUpdateRequired")
                    {
                        string title;
                        string description;
                        string buttonTitle;
                        string updateUrl;
                        title = (string)reason["title"];
                        description = (string)reason["message"];
                        buttonTitle = (string)reason["buttonTitle"];
                        updateUrl = (string)reason["updateUrl"];
                        if (!String.IsNullOrEmpty(title) && !String.IsNullOrEmpty(description) &&
                            !String.IsNullOrEmpty(buttonTitle) && !String.IsNullOrEmpty(updateUrl))
                        {
                            response.error = new Error(Error.Code.BinaryUpdateRequired, null, new PopupDataModel.BinaryUpdateRequiredConfig(title, description, buttonTitle, updateUrl));
                        }
                        else
                        {
                            response.error = Error.Parse("Got BinaryUpdateRequired error, but it was missing fields");
                        }
                    }
                    else if (reasonCode == "Maintenance")
                    {
                        string maintenanceMessage = (string)reason["message"];
						// A null message becomes empty text, used as both the description and the
						// message.
						if(maintenanceMessage == null) {
							maintenanceMessage = string.Empty;
						}
                        response.error = new Error(Error.Code.Maintenance, maintenanceMessage, maintenanceMessage);
                    }
                    else if (reasonCode == "ServerChanged")
                    {
                        string newServer = (string)reason["serverUrl"];
                        response.error = new Error(Error.Code.ServerChanged, newServer, newServer);
                    }
                    else
                    {
						object reasonEnumVal = ParseUtility.ParseEnum(typeof(Error.Code), reasonCode);
                        if(reasonEnumVal != null) {
                            response.error = new Error((Error.Code)reasonEnumVal, (string)reason["message"]);
						} else {
                            response.error = Error.Parse("Reason code not known. Code: " + reasonCode);
						}
                    }
                }
                else
                {
                    response.error = Error.Parse("Missing required field: reason");
                }
                cb(null);
            }
            else
            {
                // The full top-level object is passed on, so the caller reads oauth_token from it
                // directly.
                cb(json);
            }
        });
    }

    /// <summary>
    /// Builds, without sending, the login call that trades the verifier from the token step for a
    /// session. It sends the common and session headers, so session must be non-null, and the body
    /// joins the social access token and the verifier as form fields.
    /// </summary>
    public static NetworkQueue.Request LoginRequest(Session session, string oauthVerifier, LoginCallback cb)
    {
        NetworkQueue.Request req = new NetworkQueue.Request(
            AppConfig.Server,
            "/OAuth/req_token",
            "GET"
        );
        req.VerifyServerCert(AppConfig.publicKey);
        req.body = "facebookToken=" + SocialApiAdapter.instance.GetFacebookAccessToken() + "&oauth_verifier=" + oauthVerifier;
        AddCommonHeadersToRequest(req);
        AddSessionToRequest(session, req);
		// Passing null makes the id prefix random instead of the session's cookie UID.
		AddUniqueRequestId(null, req);

        req.Callback((res) => {
            ServerUtilities.LoginResponse response = new ServerUtilities.LoginResponse();
            // Passing true makes the data model file update run before the reply is judged.
            ParseNetworkResponse(res, response, (json) => {
                if (json == null) {
                    if (response.error.code == Error.Code.BinaryUpdateRequired)
                    {
                        PopupManager.ShowPopup(PopupDataModel.BinaryUpdateRequired(response.error.payload as PopupDataModel.BinaryUpdateRequiredConfig));
                    }
                    else if (response.error.code == Error.Code.Maintenance)
                    {
                        PopupManager.ShowPopup(PopupDataModel.Maintenance(LocalizationManager.instance.Get("ui_popup_body_maintenance")));
                    }
                    else if (response.error.code == Error.Code.ServerChanged)
                    {
                        Log.Warning("Server changed login response {0}", response.error.message);
                        AppConfig.Server = response.error.message;
                        req.cancelled = true;
                        // The retry reuses the same session, verifier and cb.
                        NetworkQueue.instance.Enqueue(LoginRequest(session, oauthVerifier, cb));
                    }
                    else
                    {
                        cb(response);
                    }
                    return;
                }

                // Only the session and error reach the caller; the result JSON is not copied onto
                // the LoginResponse.
                cb(response);
            }, true);
        });

        return req;
    }
}
