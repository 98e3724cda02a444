using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Build and environment settings. The game server's address is a setting of this machine: the
/// GAME_SERVER_URL environment variable, else the first line of server.txt in StreamingAssets,
/// else the local default; ServerChanged replies may retarget it at run time.
/// </summary>
public static class AppConfig
{
	public enum EnvironmentType
	{
		Development,
		Production
	}

	public enum Platform
	{
		Android
	}

	public const string SERVER_SETTING_VARIABLE = "GAME_SERVER_URL";
	public const string SERVER_SETTING_FILE = "server.txt";
	public const string DEFAULT_SERVER = "http://127.0.0.1:8080";

	public static EnvironmentType currentEnvironmentType = EnvironmentType.Development;
	public static Platform platform = Platform.Android;

	public static string clientVersion = "1.0.0";
	public static string buildHash = "local";
	public static string buildDate = "2014-01-01";
	public static string ndkVersion = "1.0.0";

	public static string Server;
	public static bool environmentConfigReady = false;

	/// <summary>
	/// Where the first scene goes once the game is set up, and where Back ends.
	/// </summary>
	public static SceneTransitionManager.Scene defaultScene = SceneTransitionManager.Scene.MapScene;

	// Social/billing SDK
	public static string mobageEnvironment;
	public static string appId;
	public static string oauthKey;
	public static string oauthKeySecret;

	// Game server
	public static string encryptionKey;
	public static string publicKey;

	public static string headerOSVersion = "ngserver-os-version";
	public static string headerRequestId = "ngserver-request-id";
	public static string headerClientVersion = "ngserver-client-version";
	public static string headerNdkVersion = "ngserver-ndk-version";
	public static string headerHardwareType = "ngserver-hardware-type";
	public static string headerDeviceID = "ngserver-device-id";
	public static string headerConfigVersion = "ngserver-config-version";
	public static string headerConfigHash = "ngserver-config-hash";

	// Development switches; TutorialDialoguePopUpController ignores disableSkipTutorialButton in
	// Production.
	public static bool skipTutorial = false;
	public static bool disableSkipTutorialButton = false;
	public static bool disableGachaAnimation = false;

	/// <summary>
	/// Sets the values that depend on the environment.
	/// </summary>
	public static void InitEnvironment()
	{
		environmentConfigReady = false;
		switch (currentEnvironmentType)
		{
		case EnvironmentType.Production:
			mobageEnvironment = "production";
			break;
		default:
			mobageEnvironment = "sandbox";
			break;
		}
		appId = currentEnvironmentType.ToString().ToLower() + "-app";
		oauthKey = appId + "-key";
		oauthKeySecret = appId + "-secret";
		encryptionKey = appId + "-encryption";
		publicKey = string.Empty;
	}

	/// <summary>
	/// Reads the server setting, then raises environmentConfigReady. StreamingAssets is read
	/// through WWW, as on a device where it sits inside the package.
	/// </summary>
	public static void LoadCurrentEnvironment()
	{
		Server = Environment.GetEnvironmentVariable(SERVER_SETTING_VARIABLE);
		if (!string.IsNullOrEmpty(Server))
		{
			ServerSettingRead();
			return;
		}
		Singleton<WorkQueue>.instance.StartCoroutine(ReadServerSettingFile());
	}

	static IEnumerator ReadServerSettingFile()
	{
		WWW settingFile = new WWW(Application.streamingAssetsPath + "/" + SERVER_SETTING_FILE);
		yield return settingFile;
		if (settingFile.error == null)
		{
			Server = settingFile.text.Split('\n')[0].Trim();
		}
		ServerSettingRead();
	}

	static void ServerSettingRead()
	{
		if (string.IsNullOrEmpty(Server))
			Server = DEFAULT_SERVER;
		Log.Info("AppConfig: server " + Server);
		environmentConfigReady = true;
	}
}
