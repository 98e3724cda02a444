// The start: does what Unity does before and around the game's scripts, and no more. It points the paths and
// the server setting at this machine (launching the game server's stand-in when nothing answers there),
// registers each scene's controller for its level name, loads the title scene and steps frames until the
// router has taken the player on, or the time limit passes.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;

public static class Start
{
	public static int Main(string[] args)
	{
		string persistent = Path.GetFullPath(args.Length > 0 ? args[0] : "run");
		float limit = args.Length > 1 ? float.Parse(args[1]) : 60f;
		Directory.CreateDirectory(persistent);
		Application.persistentDataPath = persistent;
		Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		Uri server = new Uri(Environment.GetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE) ?? AppConfig.DEFAULT_SERVER);
		Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, server.ToString().TrimEnd('/'));
		Process serverProcess = Answers(server) ? null : LaunchServer(server);

		foreach (string scene in Enum.GetNames(typeof(SceneTransitionManager.Scene)))
		{
			Type controller = ControllerOf(scene);
			if (controller != null)
				Host.RegisterLevel(scene, controller);
		}
		// The one level whose controller's name differs: SearchFriendsPopUpScene is held by SearchFriendPopUpController.
		Host.RegisterLevel(SceneTransitionManager.Scene.SearchFriendsPopUpScene.ToString(), typeof(SearchFriendPopUpController));
		Host.RealTime = true;
		Application.LoadLevel(SceneTransitionManager.Scene.TitleScene.ToString());

		SceneTransitionManager.Scene[] notYet = { SceneTransitionManager.Scene.Default, SceneTransitionManager.Scene.TitleScene, SceneTransitionManager.Scene._NULL };
		bool done = Host.RunUntil(() => Application.quitRequested || Singleton<InitializationManager>.instance.CurrentState == InitializationManager.State.OnlineReady
			&& !notYet.Contains(SceneTransitionManager.CurrentScene) && !SceneTransitionManager.transitionActive, limit);
		Console.WriteLine(done
			? "start: online; the router went to " + SceneTransitionManager.CurrentScene + " (" + Application.loadedLevelName + ")"
			: "start: stopped after " + limit + " s in " + Application.loadedLevelName + ", state " + Singleton<InitializationManager>.instance.CurrentState);
		if (serverProcess != null)
			serverProcess.Kill();
		return done ? 0 : 1;
	}

	// The scene's controller, by the level's name: ShopPopUpScene is held by ShopPopUpController, and so on.
	static Type ControllerOf(string scene)
	{
		string name = (scene.EndsWith("Scene") ? scene.Substring(0, scene.Length - 5) : scene) + "Controller";
		return typeof(SceneTransitionManager).Assembly.GetTypes().FirstOrDefault(t =>
			string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase) && typeof(Component).IsAssignableFrom(t));
	}

	static bool Answers(Uri server)
	{
		try
		{
			new TcpClient(server.Host, server.Port).Dispose();
			return true;
		}
		catch (SocketException)
		{
			return false;
		}
	}

	static Process LaunchServer(Uri server)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "GameServer.dll --urls " + server.GetLeftPart(UriPartial.Authority));
		info.WorkingDirectory = AppContext.BaseDirectory;
		info.RedirectStandardOutput = true;
		Process process = Process.Start(info);
		process.BeginOutputReadLine();
		Stopwatch clock = Stopwatch.StartNew();
		while (!Answers(server) && clock.ElapsedMilliseconds < 20000)
			System.Threading.Thread.Sleep(100);
		Console.WriteLine("start: game server stand-in on " + server.GetLeftPart(UriPartial.Authority));
		return process;
	}
}
