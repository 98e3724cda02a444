using System.Collections.Generic;

/// <summary>
/// Analytics: tutorial progress, screen changes, game events and errors. There is no analytics
/// service to send them to, so each one is written to the log and kept in events.
/// </summary>
public class Reporting : Singleton<Reporting>
{
	public List<string> events = new List<string>();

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
		string entry = category + " " + eventName + " " + payload;
		events.Add(entry);
		Log.Debug("Reporting: " + entry);
	}

	/// <summary>
	/// Log.Error calls this, so it keeps the message without logging it again.
	/// </summary>
	public void Error(string message)
	{
		events.Add("ERROR " + message);
	}
}
