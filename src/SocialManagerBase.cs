/*
 * Drives Facebook login, feed posts, app requests, profile and friends queries, and an Open Graph
 * like, through SocialApiAdapter and the Prime31 Facebook plugin, and reports outcomes through
 * callbacks. Most entry points store the caller's callback in actionSucess, start FacebookLogin,
 * then run a coroutine: FacebookAPI for dialogs, FacebookOpenGraph for graph requests. The
 * coroutine waits until the session connects or facebookLoginProcessingFinished is set. The plugin
 * events, wired by the subclass's ConfigureFacebook, turn the plugin's messages into
 * ResponseServerType values and pass them to SocialNetworkLoginSuccess or
 * SocialNetworkShareSuccess. A graph request that fails with an OAuthException reauthorizes and
 * retries up to maxRetries times.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Prime31;

public abstract class SocialManagerBase : MonoBehaviour
{
    /// <summary>
    /// Permission list passed to every login and reauthorization request made here.
    /// </summary>
    private string[] permissions = new string[] { "read_stream, read_friendlists", "email", "user_birthday" };

    //LIKE
    protected const string FACEBOOK_LIKE_URL_WEB = "me/og.likes?&object=http://samples.ogp.me/226075010839791&fb:explicitly_shared=true"; //post
    /// <summary>
    /// GetLikeToFacebook compares the url of each existing like with this value to find the like's
    /// id.
    /// </summary>
    protected const string FACEBOOK_LIKE_URL_GRAPH = "http://samples.ogp.me/226075010839791";//object

    /// <summary>
    /// Set once a login attempt ends, whatever the outcome, so the waiting loops in FacebookAPI and
    /// FacebookOpenGraph stop even when no session connects. FacebookLogin, PostToFacebook and the
    /// reauthorize path clear it before starting a new attempt.
    /// </summary>
    protected bool facebookLoginProcessingFinished;
    /// <summary>
    /// Result chosen by FacebookLoginFailed. When a coroutine finds no session after waiting, it
    /// copies this value into the result it reports.
    /// </summary>
    protected ResponseServerType responseServerType;
    /// <summary>
    /// Caps reauthorize-and-retry rounds per graph request. Retries count from 0, so at most three
    /// retries follow the first request.
    /// </summary>
    private int maxRetries = 3;


    /// <summary>
    /// Result callback for the post, request, friends and like operations. It holds a single
    /// callback, so starting another operation replaces the one still waiting.
    /// </summary>
    public Action<SocialDataModel> actionSucess;
    /// <summary>
    /// Handlers waiting for the next login outcome. The OAuth retry in FacebookOpenGraph adds to it
    /// with += before reauthorizing.
    /// </summary>
    public Action<ResponseServerType> loginSucess;
    public enum ResponseServerType
    {
        Success,
        Fail,
        Cancel,
        ErrorConnection,
        UserDeniedApp
    }

    private enum SocialNetwork
    {
        Facebook
    }

    protected abstract void ConfigureFacebook();
    #region LIFE CYCLE
    /// <summary>
    /// Overrides need to call base.Awake, because this is the only call to ConfigureFacebook and
    /// without it no plugin event reaches this class.
    /// </summary>
    protected virtual void Awake()
    {
        Debug.Log("SocialManager.Awake");
        ConfigureFacebook();
    }
    #endregion

    #region LOGIN EVENTS
    /// <summary>
    /// Invokes actionSucess and then clears it, so each stored callback gets one result. A later
    /// result with no new callback set is dropped.
    /// </summary>
    protected void SocialNetworkShareSuccess(SocialDataModel model)
    {
        Log.Debug("SocialManager.SocialNetworkShareSuccess actionSucess: ");
        if (actionSucess != null)
        {
            actionSucess(model);
        }
        actionSucess = null;
    }

    /// <summary>
    /// Called for every login outcome, failures included. The handlers are copied and cleared
    /// before they run, so a handler that subscribes again during the call is kept for the next
    /// login instead of being wiped.
    /// </summary>
    protected void SocialNetworkLoginSuccess(ResponseServerType type)
    {
        Log.Debug("SocialManager.SocialNetworkLoginSuccess loginSucess:" + type);
        facebookLoginProcessingFinished = true;
        Action<ResponseServerType> tmpLoginSuccess = loginSucess;
        loginSucess = null;
        if (tmpLoginSuccess != null)
        {
            tmpLoginSuccess(type);
        }
    }
    #endregion

    /// <summary>
    /// Appends a comma after every name: {"a","b"} gives "a,b,". A null array gives an empty
    /// string.
    /// </summary>
    protected string getUserInString(string[] users)
    {
        if (users == null)
        {
            return string.Empty;
        }
        string result = string.Empty;
        foreach (string user in users)
        {
            result = result + user + ",";
        }
        return result;
    }


    #region FACEBOOK EVENTS
	/// <summary>
	/// Signs out first, then maps the plugin's error text to a result. The exact denial message
	/// gives UserDeniedApp, and text containing refused, api.facebook.com or canceled gives Cancel.
	/// Anything else gives Fail. The checks run in this order, so the exact match wins over the
	/// substring tests.
	/// </summary>
	protected virtual void FacebookLoginFailed(string error)
    {
        Log.Debug("SocialManager.FacebookLoginFailed: " + error);
        SocialApiAdapter.instance.FacebookLogout();

        if (error.Equals("The user denied the app"))
        {
            responseServerType = ResponseServerType.UserDeniedApp;
        }
        else if (error.Contains("refused"))
        {
            responseServerType = ResponseServerType.Cancel;
        }
        else if (error.Contains("api.facebook.com"))
        {
            responseServerType = ResponseServerType.Cancel;
        }
        else if (error.Contains("canceled"))
        {
            responseServerType = ResponseServerType.Cancel;
        }
        else
        {
            responseServerType = ResponseServerType.Fail;
        }

        SocialNetworkLoginSuccess(responseServerType);
    }

    protected virtual void FacebookLoginSucceed()
    {
        Log.Debug("SocialManager.FacebookLoginSucceed");
        
        SocialNetworkLoginSuccess(ResponseServerType.Success);

       
    }

    /// <summary>
    /// A successful reauthorization is reported the same way as a fresh login, which is what lets
    /// the OAuth retry in FacebookOpenGraph continue.
    /// </summary>
    protected virtual void FacebookReauthorizeSucceed()
    {
        Log.Debug("SocialManager.FacebookReauthorizeSucceed");
        SocialNetworkLoginSuccess(ResponseServerType.Success);
    }

    /// <summary>
    /// Takes the login-failure path, including the sign-out and the mapping of the error text.
    /// </summary>
    protected virtual void FacebookReauthorizeFailed(string error)
    {
        Log.Debug("SocialManager.FacebookReauthorizeFailed");
        FacebookLoginFailed(error);
    }

    /// <summary>
    /// Text containing URL gives ErrorConnection, an empty string gives Cancel, and anything else
    /// gives Fail. The failure goes through the same share callback as a success.
    /// </summary>
    protected virtual void FacebookDialogFailed(string error)
    {
        Log.Debug(" SocialManager.FacebookDialogFailed: " + error);
        SocialDataModel model = new SocialDataModel();

        if (error.Contains("URL"))
        {
            model.type = ResponseServerType.ErrorConnection;
        }
        else if (error.Equals(string.Empty))
        {
            model.type = ResponseServerType.Cancel;
        }
        else
        {
            model.type = ResponseServerType.Fail;
        }
        SocialNetworkShareSuccess(model);

    }

    /// <summary>
    /// A message containing post_id= marks a published post. One containing request= marks an app
    /// request, whose recipients are parsed into an InviteFacebookDataModel. Any other non-empty
    /// message leaves type at the enum's first member, Success.
    /// </summary>
    protected virtual void FacebookDialogSucceed(string message)
    {
        Log.Debug(" SocialManager.FacebookDialogSucceed: " + message);
        SocialDataModel model = new SocialDataModel();
        if (message.Contains("post_id="))
        {
            model.type = ResponseServerType.Success;

        }
        else if (message.Contains("request="))//invitacion
        {
            InviteFacebookDataModel inviteModel = new InviteFacebookDataModel();
            inviteModel.type = ResponseServerType.Success;
            inviteModel.users = UsersFrom(message);
            model = inviteModel;
        }
        else if (message.Equals(string.Empty))
        {
            model.type = ResponseServerType.Cancel;
        }

        SocialNetworkShareSuccess(model);

    }

    /// <summary>
    /// Splits on every '=' and, from the third piece on, keeps each piece up to its first '&amp;'.
    /// Example: "request=123&amp;to[0]=111&amp;to[1]=222" splits into "request", "123&amp;to[0]",
    /// "111&amp;to[1]" and "222", which gives users 111 and 222.
    /// </summary>
    protected string[] UsersFrom(string message)
    {
        string[] arrayKeyValue = Regex.Split(message, "=");
        string[] users = new string[arrayKeyValue.Length - 2];
        for (int i = 2; i < arrayKeyValue.Length; i++)
        {
            users[i - 2] = Regex.Split(arrayKeyValue[i], "&")[0];
        }
        return users;
    }
    #endregion

    #region FACEBOOK HTTP


    /// <summary>
    /// Starts a login and polls at each fixed-update step until the session connects or the login
    /// attempt ends. The dialog opens only on a connected session. Otherwise the login result is
    /// reported as the share result, so the caller's callback still fires.
    /// </summary>
    protected IEnumerator FacebookAPI(string publishType, Dictionary<string, string> parameters)
    {
        Log.Debug(" SocialManager.FacebookApi");
        FacebookLogin();
        while (!SocialApiAdapter.instance.IsFacebookConnected()  && !facebookLoginProcessingFinished)
        {
            yield return new WaitForFixedUpdate();
        }
        Log.Debug(" SocialManager.FacebookAPI session is valid or facebookLoginProcessingFinished");
        if (SocialApiAdapter.instance.IsFacebookConnected())
        {
            SocialApiAdapter.instance.FacebookShowDialog(publishType, parameters);
        }
        else
        {
            SocialDataModel model = new SocialDataModel();
            model.type = responseServerType;
            SocialNetworkShareSuccess(model);
        }
    }

    #endregion

    #region FACEBOOK LIKE
    /// <summary>
    /// Clears the finished flag first so that waiting coroutines block on this attempt. With no
    /// stored token it asks for a fresh login. With a token it signs out and reauthorizes with the
    /// same permissions. An existing session reports Success at once, which also sets the finished
    /// flag.
    /// </summary>
    public void FacebookLogin()
    {
        Log.Debug("SocialManager.FacebookLogin");
        facebookLoginProcessingFinished = false;
        if (!SocialApiAdapter.instance.IsFacebookConnected())
        {
            Log.Debug("SocialManager.FacebookLogin: connecting");
            if (string.IsNullOrEmpty(SocialApiAdapter.instance.GetFacebookAccessToken()))
            {
                Log.Debug("SocialManager.FacebookLogin: connecting without token");
                SocialApiAdapter.instance.LoginWithPublishPermissions(permissions);
            }
            else
            {
                Log.Debug("SocialManager.FacebookLogin: connecting with token: " + SocialApiAdapter.instance.GetFacebookAccessToken());
                SocialApiAdapter.instance.FacebookLogout();
                SocialApiAdapter.instance.ReauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Everyone);

            }
        }
        else //ya tenemos token
        {
            Log.Debug("SocialManager.FacebookLogin: connected");
            SocialNetworkLoginSuccess(ResponseServerType.Success);
        }
    }

    /// <summary>
    /// Clears the finished flag before the coroutine starts so it can't pass on an earlier login's
    /// outcome.
    /// </summary>
    public virtual void PostToFacebook(Action<SocialDataModel> action)
    {
        Log.Debug("SocialManager.PostToFacebook");
        actionSucess = action;
        facebookLoginProcessingFinished = false;
        PostToFacebookWaitForLogin();
    }

	/// <summary>
	/// Packs the feed-dialog fields and hands them to FacebookAPI, which logs in and waits before
	/// showing the stream.publish dialog.
	/// </summary>
	protected virtual void PostToFacebookWaitForLogin(string link, string name, string picture, string caption, string description)
    {
        Log.Debug("SocialManager.PostToFacebookWaitForLogin");
        var parameters = new Dictionary<string, string>()
        {
           {"link", link},
           {"name", name},
           {"picture", picture},
           {"caption", caption},
           {"description", description}
        };

        StartCoroutine(FacebookAPI("stream.publish", parameters));
    }
    /// <summary>
    /// Default post: localized title and body text, with an empty caption.
    /// </summary>
    protected virtual void PostToFacebookWaitForLogin()
    {
		var messageFacebook = Localization.instance.Get("post_facebook_text");
		PostToFacebookWaitForLogin("http://www.mobilegame.example/", Localization.instance.Get("post_facebook_title"), "http://www.mobilegame.example/images/icon.png", string.Empty, messageFacebook);
    } 
    
    #endregion    

    #region FACEBOOK REQUEST
    /// <summary>
    /// The request dialog's outcome arrives through FacebookDialogSucceed or FacebookDialogFailed
    /// and then reaches action through actionSucess.
    /// </summary>
    public void RequestFacebook(string message, string title, string[] users, Action<SocialDataModel> action)
    {
        actionSucess = action;
        Log.Debug(" SocialManager.RequestFacebook");
        RequestFacebookWaitForLogin(message, title, users);
    }

    void RequestFacebookWaitForLogin(string message, string title, string[] users)
    {
        Log.Debug(" SocialManager.RequestFacebookWaitForLogin");
        Dictionary<string, string> parameters = new Dictionary<string, string>()
        {
            {"message", message},
            {"title", title}
        };
        // Without recipients the "to" field is left out, so the dialog lets the user pick them.
        if (users != null)
        {
            parameters.Add("to", UsersArrayToString(users));
        }
        StartCoroutine(FacebookAPI("apprequests", parameters));
    }

    #endregion

    /// <summary>
    /// Waits as FacebookAPI does, then sends the request with "&amp;access_token=" and the token
    /// appended. The url must therefore already carry a query part, such as "me?fields=id" or
    /// "me/og.likes?". If no session exists after waiting, the login result goes to actionSucess
    /// and callback never runs.
    /// </summary>
    protected IEnumerator FacebookOpenGraph(string url, HTTPVerb type, Action<string, object> callback, int retries = 0)
    {
        Log.Debug("SocialManager.FacebookOpenGraph");
        FacebookFriendsDataModel model = new FacebookFriendsDataModel();
        while (!SocialApiAdapter.instance.IsFacebookConnected() && !facebookLoginProcessingFinished)
        {
            yield return new WaitForSeconds(0);
        }
        Log.Debug("SocialManager.FacebookOpenGraph session is valid or facebookLoginProcessingFinished");
        if (SocialApiAdapter.instance.IsFacebookConnected())
        {
            Log.Debug("Facebook.instance.graphRequest: {0}", url + "&access_token=" + SocialApiAdapter.instance.GetFacebookAccessToken());
            Facebook.instance.graphRequest(url + "&access_token=" + SocialApiAdapter.instance.GetFacebookAccessToken(), type, delegate(string error, object answer)
            {
                Log.Debug("SocialManager.FacebookOpenGraph: Error response is {0}", error);
                Log.Debug("SocialManager.FacebookOpenGraph: Checking response");   
                // Retries 0, 1 and 2 may reauthorize; at retries 3 the error goes straight to
                // callback.
                if (NeedReauthorize(error, answer) && retries < maxRetries)
                {
                    Log.Debug("SocialManager.FacebookOpenGraph ReauthorizeWithPublishPermissions");
                    // One-time login handler. After a successful reauthorization it reruns the
                    // same request with retries + 1. Any other outcome hands the original error
                    // and answer to callback.
                    loginSucess += delegate(ResponseServerType serverResponse) 
                    {
                        if (serverResponse == ResponseServerType.Success)
                        {
                            StartCoroutine(FacebookOpenGraph(url,type,callback, retries + 1));
                        }
                        else
                        {
                            callback(error, answer);
                        }
                        
                    };
                    // Cleared so that coroutines waiting on a login don't mistake the earlier
                    // finished attempt for this reauthorization.
                    facebookLoginProcessingFinished = false;
                    SocialApiAdapter.instance.ReauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Everyone);
                }
                else
                {
                    callback(error, answer);
                }
                 

            });
        }
        else
        {
            model.type = responseServerType;
            SocialNetworkShareSuccess(model);
        }
    }

    /// <summary>
    /// A null answer needs reauthorization whenever any error text came back. Otherwise only an
    /// answer whose "error" entry has type OAuthException does, and every other answer returns
    /// false.
    /// </summary>
    protected bool NeedReauthorize(string error, object answer)
    {
        if (answer == null)
        {
            Log.Error("SocialManager.CheckOAuthException: answer is null");
            return !string.IsNullOrEmpty(error);
        }

        Log.Error("SocialManager.CheckOAuthException: " + answer);
        var dictAnswer = answer as Dictionary<string, object>;

        if (dictAnswer.ContainsKey("error"))
        {
            var dictError = dictAnswer["error"] as Dictionary<string, object>;
            if (dictError.ContainsKey("type"))
            {
                return dictError["type"].ToString() == "OAuthException";
            }
        }
        return false;
    }

    /// <summary>
    /// Always requests id plus the given fields: {"name","email"} gives "me?fields=id,name,email".
    /// The result goes only to action, not to actionSucess, and keeps the whole answer in
    /// infoDictionary.
    /// </summary>
    public void GetOwnFacebookInfo(string[] aditionalFields, Action<SocialDataModel> action)
    {
        Log.Debug("SocialManager.GetOwnFacebookId");
        FacebookLogin();

        string url = string.Empty;
        url = "?fields=id";
        if (aditionalFields != null)
        {
            foreach (string field in aditionalFields)
            {
                url = url + "," + field;
            }
        }
        StartCoroutine(FacebookOpenGraph("me" + url, HTTPVerb.GET, delegate (string error, object answer)
                {
                    SocialDataModel model = new SocialDataModel();

                    Debug.Log("me Graph Request finished.");
                    // Success needs both no error and a non-null answer. The answer's "id" becomes
                    // model.id.
                    if (error == null && answer != null)
                    {
                        Dictionary<string, object> actionResult = answer as Dictionary<string, object>;
                        Log.Debug("SocialManager.GetOwnFacebookInfo result: {0}", actionResult);
                        model.type = ResponseServerType.Success;

                        model.id = actionResult["id"].ToString();
                        model.infoDictionary = actionResult;
                        Log.Debug("SocialManager.GetOwnFacebookInfo: {0}", model.id);

                    }
                    else
                    {
                        Log.Debug("SocialManager.GetOwnFacebookInfo error: {0}", error);
                        model.type = ResponseServerType.Fail;
                    }
                    action(model);
                }));
    }

    /// <summary>
    /// Reads the friend list (id, name, installed, picture) from friends.data in the profile
    /// answer. Any error text is reported as ErrorConnection.
    /// </summary>
    public void GetFacebookFriends(Action<SocialDataModel> action)
    {
        Log.Debug("SocialManager.GetFacebookFriends");
        actionSucess = action;
        FacebookLogin();
		StartCoroutine(FacebookOpenGraph("me?fields=id,name,friends.fields(id,name,installed,picture)", HTTPVerb.GET, delegate(string error, object answer)
		        {
            FacebookFriendsDataModel model = new FacebookFriendsDataModel();

            if (error == null)
            {
                Hashtable dictAnswer = answer as Hashtable;
                Hashtable dict = dictAnswer["friends"] as Hashtable;
                
                model.type = ResponseServerType.Success;
                
                model.users = dict["data"] as ArrayList;
                Log.Warning(">>>>>>>friendsData: " + dict["data"]);
                
                // Called directly rather than through SocialNetworkShareSuccess, so actionSucess
                // stays set afterwards.
                actionSucess(model);

            }
            else
            {
                model.type = ResponseServerType.ErrorConnection;
                actionSucess(model);
            }
        }));
    }

    /// <summary>
    /// Base result handed to callbacks. The subclasses add invite recipients or friend entries.
    /// </summary>
    public class SocialDataModel
    {
        public string id;
        public ResponseServerType type;
        public Dictionary<string, object> infoDictionary;
    }

    public class InviteFacebookDataModel : SocialDataModel
    {
        //Informacion de quien fue invitado
        public string[] users;
    }

    public class FacebookFriendsDataModel : SocialDataModel
    {
        public ArrayList users;
    }

    /// <summary>
    /// Logs in, looks for an existing like and posts one only if none is found. When a like already
    /// exists, nothing further runs and action gets no result.
    /// </summary>
    public void LikeToFacebook(Action<SocialDataModel> action)
    {
        Log.Debug("SocialManager.LiketToFacebook");
        actionSucess = action;
        FacebookLogin();
        HandleLikeToFacebook(MakeLikeFacebook);
    }

    /// <summary>
    /// Posts the like. It counts as a success only when the answer holds an "id", which is returned
    /// in model.id.
    /// </summary>
    protected void MakeLikeFacebook()
    {		
        StartCoroutine(FacebookOpenGraph(FACEBOOK_LIKE_URL_WEB, HTTPVerb.POST, delegate (string error, object facebook_answer)
        {
			InviteFacebookDataModel model = new InviteFacebookDataModel();
			Hashtable answerFacebook =facebook_answer as Hashtable ;
            if (error == null)
            {
				bool result = (answerFacebook != null && answerFacebook.ContainsKey("id")) ? true : false;
				if (result)
				{
					model.type = ResponseServerType.Success;
					model.id = answerFacebook["id"] as string;
				}
				else
				{
					model.type = ResponseServerType.Fail;
				}
            }
            else
            {
				model.type = ResponseServerType.Fail;
            }
			actionSucess(model);			
        }));

    }

    /// <summary>
    /// Runs callback only when GetLikeToFacebook finds no like on the configured object.
    /// </summary>
    protected void HandleLikeToFacebook(Action callback)
    {
        GetLikeToFacebook(delegate(string id)
        {
            if (id == null)
            {
                callback();
            }
            else
            {
                //Ya hay like. no se hace nada
            }
        });
    }

    /// <summary>
    /// Lists the user's likes and passes callback the id of the one whose object url equals
    /// FACEBOOK_LIKE_URL_GRAPH, or null when none match. An error or an answer without "data"
    /// reports Fail through actionSucess, and callback isn't called.
    /// </summary>
    protected void GetLikeToFacebook(Action<string> callback)
    {
        Log.Debug("SocialManager.LiketToFacebook");
        string objetcLikeUrl =FACEBOOK_LIKE_URL_GRAPH;
        StartCoroutine(FacebookOpenGraph("me/og.likes?", HTTPVerb.GET, delegate (string error, object facebook_answer)
        {
            InviteFacebookDataModel model = new InviteFacebookDataModel();
			Hashtable answerFacebook = facebook_answer as Hashtable;
            if (error == null && answerFacebook.ContainsKey("data") && answerFacebook["data"] != null)
            {
				callback(IsFacebookConnection( objetcLikeUrl, answerFacebook["data"] as ArrayList) );
            }
            else
            {
                model.type = ResponseServerType.Fail;
                actionSucess(model);
            }

        }));
    }

    /// <summary>
    /// For each entry, follows data, then object, then url, and on the first exact url match
    /// returns that entry's top-level "id". Entries missing a level are skipped, and null means no
    /// match.
    /// </summary>
    protected string IsFacebookConnection(string obj, ArrayList data)
    {
        string url = string.Empty;
        for (int actualData = 0; actualData < data.Count; actualData++)
        {            
            Hashtable dictData = data[actualData] as Hashtable;
            if (dictData.ContainsKey(( "data")) && dictData["data"] != null)
            {
				Hashtable value = dictData[("data")] as Hashtable;
                if (value.ContainsKey(("object")) && value["object"] != null)
                {
					Hashtable valueObject = value[ ("object")] as Hashtable;
                    if (valueObject.ContainsKey(("url")) && valueObject["url"] != null)
                    {
						url = valueObject[ ("url")] as string;
                        if (url.Equals(obj))
                        {
							return dictData[ ("id")] as string;
                        }
                    }
                }
            }
        }
        return null;
    }

	/// <summary>
	/// Looks up the like's id, then deletes that like. When no like is found, Fail goes to
	/// actionSucess and no delete is sent.
	/// </summary>
	protected void RemoveFacebookConnectionOpenGraph(Action callback)
	{
        Log.Debug("SocialManager.RemoveFacebookConnectionOpenGraph");
		GetLikeToFacebook(delegate(string likeId)
		{
		if (likeId == null)
		{
			InviteFacebookDataModel noLikeModel = new InviteFacebookDataModel();
			noLikeModel.type = ResponseServerType.Fail;
			actionSucess(noLikeModel);
			return;
		}
		StartCoroutine(FacebookOpenGraph(likeId + "?", HTTPVerb.DELETE, delegate (string error, object facebook_answer)
		{
			InviteFacebookDataModel model = new InviteFacebookDataModel();
			// callback runs only when the existing like is deleted. Every other case reports
			// Fail through actionSucess.
			if (error == null)
			{
				bool result = (facebook_answer != null) ? true : false;
				if (result)
				{
                    model.id = likeId;
                    callback();
				}
				else
				{
					model.type = ResponseServerType.Fail;
                    actionSucess(model);                   
				}
            }
            else
            {
				model.type = ResponseServerType.Fail;
                    actionSucess(model);
            }
		}));            
		});
	}



    /// <summary>
    /// Same joining as getUserInString, used for the request's "to" field: {"1","2"} gives "1,2,".
    /// Unlike getUserInString it has no null check, and RequestFacebookWaitForLogin calls it only
    /// when users isn't null.
    /// </summary>
    public string UsersArrayToString(string []users)
    {
        string result = string.Empty;
        foreach (string user in users)
        {
            result = result + user + ",";
        }
        return result;
    }
}
