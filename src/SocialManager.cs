/*
 * Android variant of the social manager. Its ConfigureFacebook, run from the base Awake,
 * initialises the Android Facebook plugin with request debugging on and subscribes the base
 * handlers to the plugin's login, reauthorization and dialog events. Every other override only
 * forwards to SocialManagerBase, where the behaviour lives. SocialManager adds nothing beyond its
 * singleton base.
 */
using UnityEngine;
using System;

public class SocialManager : Singleton<SocialManagerAndroid>
{
}

public class SocialManagerAndroid : SocialManagerBase
{
    protected override void Awake()
    {
        base.Awake();
    }

	#region CONFIGURE SOCIAL NETWORKS

    protected override void ConfigureFacebook()
    {
        FacebookManager.sessionOpenedEvent += FacebookLoginSucceed;
        FacebookAndroid.init(true);
        Facebook.instance.debugRequests = true;
        // FacebookReauthorizeFailed isn't overridden here, so reauthorization failures go straight
        // to the base handler, which treats them as login failures, sign-out included.
        FacebookManager.loginFailedEvent += FacebookLoginFailed;
        FacebookManager.reauthorizationSucceededEvent += FacebookReauthorizeSucceed;
        FacebookManager.reauthorizationFailedEvent += FacebookReauthorizeFailed;
        FacebookManager.dialogCompletedWithUrlEvent += FacebookDialogSucceed;
        FacebookManager.dialogFailedEvent += FacebookDialogFailed;
    }

    #endregion


    #region FACEBOOK EVENTS
    protected override void FacebookLoginFailed(string error)
    {
        base.FacebookLoginFailed(error);
    }

    protected override void FacebookDialogFailed(string error)
    {
        base.FacebookDialogFailed(error);
    }

    protected override void FacebookDialogSucceed(string message)
    {
        base.FacebookDialogSucceed(message);
    }

    protected override void FacebookLoginSucceed()
    {
        base.FacebookLoginSucceed();
    }

    protected override void FacebookReauthorizeSucceed()
    {
        base.FacebookReauthorizeSucceed();
    }
    #endregion

    #region SOCIAL NETWORK POST
    public override void PostToFacebook(Action<SocialDataModel> action)
    {
        base.PostToFacebook(action);
    }

    #endregion
}
