/*
 * Writes timestamped, thread-tagged messages to the Unity console, filtered by the LevelsEnabled
 * bit mask. Error messages also go to the Reporting singleton, with the current scene appended,
 * when a scene data manager exists.
 */
using System;
using System.Threading;
using UnityEngine;

public static class Log
{
	public enum Level
	{
		Debug = 0x01,
		Info = 0x02,
		Warning = 0x04,
		Error = 0x08,
	}

	public static Level ALL = Level.Debug | Level.Info | Level.Warning | Level.Error;
	public static Level LevelsEnabled = ALL;
	
	public static void Debug(string message, params object[] args)
	{
		Write(Level.Debug, message, args);
	}
	
	public static void Info(string message, params object[] args)
	{
		Write(Level.Info, message, args);
	}
	
	public static void Warning(string message, params object[] args)
	{
		Write(Level.Warning, message, args);
	}
	
	public static void Error(string message, params object[] args)
	{
		Write(Level.Error, message, args);
	}
	
	private static void Write(Level level, string message, object[] args)
	{
		// Levels are bit flags; a message passes only when its bit is set in the mask, e.g.
		// LevelsEnabled = Warning|Error (0x0C) and Debug (0x01) give 0, not 0x01, so it is
		// dropped.
		if ((level & LevelsEnabled) != level)
			return;

		// Formatting runs only when arguments are given, so a message containing braces but no
		// args is not parsed by string.Format.
		if (args != null && args.Length > 0)
			message = string.Format(message, args);

		// Unnamed threads are tagged by their managed thread id instead.
		string threadName = !string.IsNullOrEmpty(Thread.CurrentThread.Name) ? Thread.CurrentThread.Name : Thread.CurrentThread.ManagedThreadId.ToString();
		// The stamp holds only UTC seconds and milliseconds, e.g. "07,123".
		message = DateTime.UtcNow.ToString("ss,fff") + "  [" + level + "][" + threadName + "]  " + message;

		switch (level)
		{
		case Level.Debug:
			UnityEngine.Debug.Log(message);
			break;
			
		case Level.Info:
			UnityEngine.Debug.Log(message);
			break;
			
		case Level.Warning:
			UnityEngine.Debug.LogWarning(message);
			break;
			
		case Level.Error:
			UnityEngine.Debug.LogError(message);

			if (SceneTransitionManager.CurrentSceneDM != null)
			{
				Singleton<Reporting>.instance.Error(message + " : " + SceneTransitionManager.CurrentSceneDM._scene.ToString());
			}
			break;
		}
	}
}
