// Stand-in for Prime31's Facebook graph client: Facebook is never connected here, so every graph request answers with an error.
using System;

public class Facebook
{
	private static Facebook _instance;

	public static Facebook instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Facebook();
			}
			return _instance;
		}
	}

	public bool debugRequests;

	public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
	{
		completionHandler(FacebookAndroid.NotConnected, null);
	}
}
