// The start: does what Unity does before and around the game's scripts, and no more. It points the paths and
// the server setting at this machine (launching the game server's stand-in when nothing answers there),
// registers each scene's controller for its level name, loads the title scene (or the level given third) and
// steps frames until the router has taken the player on, or the time limit passes.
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
		string level = args.Length > 2 ? args[2] : SceneTransitionManager.Scene.TitleScene.ToString();

		Uri server = new Uri(Environment.GetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE) ?? AppConfig.DEFAULT_SERVER);
		Environment.SetEnvironmentVariable(AppConfig.SERVER_SETTING_VARIABLE, server.ToString().TrimEnd('/'));
		Process serverProcess = Answers(server) ? null : LaunchServer(server);

		Register();
		Host.RealTime = true;
		Load(persistent, level);

		// From the title scene the router takes the player on; another first level is up once its scene says it is ready.
		SceneTransitionManager.Scene[] notYet = { SceneTransitionManager.Scene.Default, SceneTransitionManager.Scene.TitleScene, SceneTransitionManager.Scene._NULL };
		bool title = level == SceneTransitionManager.Scene.TitleScene.ToString();
		bool done = Host.RunUntil(() => Application.quitRequested || Singleton<InitializationManager>.instance.CurrentState == InitializationManager.State.OnlineReady
			&& (title ? !notYet.Contains(SceneTransitionManager.CurrentScene) : SceneTransitionManager.readyToTransitionIn) && !SceneTransitionManager.transitionActive, limit);
		Console.WriteLine(done
			? (title ? "start: online; the router went to " + SceneTransitionManager.CurrentScene : "start: online") + " (" + Application.loadedLevelName + ")"
			: "start: stopped after " + limit + " s in " + Application.loadedLevelName + ", state " + Singleton<InitializationManager>.instance.CurrentState);
		if (serverProcess != null)
			serverProcess.Kill();
		return done ? 0 : 1;
	}

	// Each scene's controller registered for its level's name, and the table of what a few prefabs and scenes hold.
	// CreaturesDebugScene has no Scene entry: nothing in the game opens it, a developer plays it as the first level.
	public static void Register()
	{
		foreach (string scene in Enum.GetNames(typeof(SceneTransitionManager.Scene)))
		{
			Type controller = ControllerOf(scene);
			if (controller != null)
				Host.RegisterLevel(scene, controller);
		}
		Host.RegisterLevel("CreaturesDebugScene", typeof(CreaturesDebugController));
		// The one level whose controller's name differs: SearchFriendsPopUpScene is held by SearchFriendPopUpController.
		Host.RegisterLevel(SceneTransitionManager.Scene.SearchFriendsPopUpScene.ToString(), typeof(SearchFriendPopUpController));
		Host.Contents = SceneContents.Of;
	}

	// The paths pointed at this machine (the persistent folder made when missing) and the folder's device id, then the
	// first level loaded.
	public static void Load(string persistent, string level)
	{
		Directory.CreateDirectory(persistent);
		Application.persistentDataPath = persistent;
		SystemInfo.deviceUniqueIdentifier = Device(persistent);
		Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		Application.LoadLevel(level);
	}

	// The folder is the device: its id is made on the first run and kept in the folder, as a device keeps its own.
	public static string Device(string persistent)
	{
		string file = Path.Combine(persistent, "device-id");
		if (!File.Exists(file))
		{
			Directory.CreateDirectory(persistent);
			File.WriteAllText(file, Guid.NewGuid().ToString("N"));
		}
		return File.ReadAllText(file);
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
