/*
 * A saved returning player is signed out of the SDK, then the title scene is loaded again from the
 * same folder. Pressing the Facebook button leaves the login scene up with the session still
 * connecting. The SDK button then connects as the same user and ends on the map with the menu
 * present.
 */
namespace Game.Tests
{
	using System.Diagnostics;
	using MobageTools;
	using UnityEngine;
	using Xunit;

	// The login scene from the start: a returning player whose device's SDK has signed out.
	public class LoginTests : Played
	{
		public LoginTests(GameServerProcess server) : base(server)
		{
		}

		[Fact]
		public void FacebookIsRefusedThenTheSdkSignInReachesTheProfileAndTheMap()
		{
			Saved();
			string id = UserProfileManager.instance.UserProfile.id;
			MobageHelper.Instance.Logout();
			// The engine is reset and the start registered again before the title scene loads, as
			// Board in GameTests does.
			Host.Reset();
			global::Start.Register();
			global::Start.Load(persistent, SceneTransitionManager.Scene.TitleScene.ToString());
			LoginController login = null;
			Assert.True(Frames(() => (login = (LoginController)Object.FindObjectOfType(typeof(LoginController))) != null));
			Host.Step();

			// Facebook never connects here: the scene stays, waiting for another way in.
			login.gameObject.SendMessage("FacebookLoginButton");
			// Frames run for one second of wall time, not a fixed number of frames.
			Stopwatch wait = Stopwatch.StartNew();
			while (wait.ElapsedMilliseconds < 1000)
				Host.Step();
			// A destroyed Unity object compares equal to null, so this shows the login scene was
			// not left.
			Assert.True(login != null);
			Assert.Equal(SessionManager.ConnectedState.Connecting, SessionManager.instance.connectedState);

			login.gameObject.SendMessage("MobageLoginButton");
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			Assert.Equal(id, UserProfileManager.instance.UserProfile.id);
			Assert.True(Frames(() => SceneTransitionManager.CurrentScene == SceneTransitionManager.Scene.MapScene && !SceneTransitionManager.transitionActive));
			Assert.True(BasicMenuController.Instantiated);
		}
	}
}
