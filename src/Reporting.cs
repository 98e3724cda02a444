/// <summary>
/// Analytics: tutorial progress, screen changes, game events and errors. There is no analytics
/// service to send them to, so each one is written to the log.
/// </summary>
public class Reporting : Singleton<Reporting>
{
	public void TrackTutorialEvent(string step)
	{
		Report("TUTORIAL", "{\"step\":\"" + step + "\"}", "TUTORIAL", false);
	}

	public void TrackScreenTransition(string screen)
	{
		Report("SCREEN", "{\"screen\":\"" + screen + "\"}", "NAVIGATION", false);
	}

	/// <summary>
	/// Nothing is buffered, so flush changes nothing: every event is written at once.
	/// </summary>
	public void Report(string eventName, string payload, string category, bool flush)
	{
		Log.Debug("Reporting: " + category + " " + eventName + " " + payload);
	}

	/// <summary>
	/// Log.Error calls this with the scene appended; written at debug level, so it does not come
	/// back here.
	/// </summary>
	public void Error(string message)
	{
		Log.Debug("Reporting: ERROR " + message);
	}
}
