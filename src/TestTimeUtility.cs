using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Times the login steps: a "START" mark opens a step, a "READY" mark with the same name logs how
/// long it took.
/// </summary>
public static class TestTimeUtility
{
	static Dictionary<string, Stopwatch> _started = new Dictionary<string, Stopwatch>();

	public static void AddLoginRequest(string mark, string step)
	{
		if (mark == "START")
		{
			_started[step] = Stopwatch.StartNew();
			Log.Debug("TestTimeUtility: {0} {1}", mark, step);
		}
		else if (_started.ContainsKey(step))
		{
			Log.Debug("TestTimeUtility: {0} {1} took {2}ms", mark, step, _started[step].ElapsedMilliseconds);
			_started.Remove(step);
		}
	}
}
