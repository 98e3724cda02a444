namespace Game.Tests
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using MobageTools;
	using UnityEngine;
	using Xunit;

	// Sign-in and Facebook through the game's code, against the server stand-in.
	public class SdkTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly GameServerProcess server;

		public SdkTests(GameServerProcess server)
		{
			this.server = server;
		}

		public void Dispose()
		{
			Host.Reset();
			MobageHelper.Instance.Logout();
		}

		static bool Frames(Func<bool> cond)
		{
			return GameServerProcess.Frames(cond);
		}

		// The session brings up the login scene and waits there until its guest button signs in.
		internal static UserProfile GuestLogin(GameServerProcess server, string device)
		{
			server.Boot(device);
			Host.RegisterLevel(SceneTransitionManager.Scene.LoginScene.ToString(), typeof(LoginController));
			SessionManager.instance.Init();

			LoginController login = null;
			Assert.True(Frames(() => (login = (LoginController)UnityEngine.Object.FindObjectOfType(typeof(LoginController))) != null));
			Host.Step();
			Assert.Equal(SessionManager.ConnectedState.Connecting, SessionManager.instance.connectedState);
			login.gameObject.SendMessage("SkipButton");
			Assert.True(Frames(() => SessionManager.instance.connectedState == SessionManager.ConnectedState.Connected));
			Assert.True(login == null);
			return UserProfileManager.instance.UserProfile;
		}

		// Facebook is never connected here: a post's login fails, and the post reports Fail to its caller.
		[Fact]
		public void FacebookPostWithoutASessionReportsFail()
		{
			Host.Reset();
			SocialManagerAndroid social = Host.Create<SocialManagerAndroid>();
			SocialManagerBase.SocialDataModel result = null;

			social.PostToFacebook((model) => result = model);

			Assert.True(Frames(() => result != null));
			Assert.Equal(SocialManagerBase.ResponseServerType.Fail, result.type);
		}
	}
}
