using System;

/// <summary>
/// The server's clock and time conversions. Times are milliseconds since 1970 (UTC) unless a name
/// says otherwise.
/// </summary>
public static class TimeUtility
{
	const long MILISECONDS_PER_HOUR = 3600000L;
	const long MILISECONDS_PER_DAY = 86400000L;

	/// <summary>
	/// Server time minus local time, taken at the last SetServerTime; 0 until the server has
	/// answered, so ServerTs is the local clock till then.
	/// </summary>
	static long _serverOffset = 0;

	static long LocalTs
	{
		get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}

	public static long ServerTs
	{
		get { return LocalTs + _serverOffset; }
	}

	public static void SetServerTime(long serverTs)
	{
		_serverOffset = serverTs - LocalTs;
	}

	public static int GetLeftDays(long endTs, Utilities.RoundMethod roundMethod)
	{
		return Round((double)(endTs - ServerTs) / MILISECONDS_PER_DAY, roundMethod);
	}

	public static int GetLeftHours(long endTs, Utilities.RoundMethod roundMethod)
	{
		return Round((double)(endTs - ServerTs) / MILISECONDS_PER_HOUR, roundMethod);
	}

	static int Round(double value, Utilities.RoundMethod roundMethod)
	{
		switch (roundMethod)
		{
		case Utilities.RoundMethod.Floor:
			return (int)Math.Floor(value);
		case Utilities.RoundMethod.Ceiling:
			return (int)Math.Ceiling(value);
		default:
			return (int)Math.Round(value);
		}
	}

	public static long ConvertMilisecondsToSeconds(long miliseconds)
	{
		return miliseconds / 1000L;
	}

	public static long ConvertMinutesToSeconds(int minutes)
	{
		return minutes * 60L;
	}

	public static long ConvertMinutesToMiliseconds(int minutes)
	{
		return minutes * 60000L;
	}

	public static long ConvertHoursToMiliseconds(float hours)
	{
		return (long)(hours * MILISECONDS_PER_HOUR);
	}

	/// <summary>
	/// "m:ss" under an hour, "h:mm:ss" from an hour on; for example 75 gives "1:15".
	/// </summary>
	public static string ConvertSecondsToTextTime(long seconds)
	{
		long hours = seconds / 3600;
		long minutes = (seconds / 60) % 60;
		long secs = seconds % 60;
		if (hours > 0)
			return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
		return string.Format("{0}:{1:00}", minutes, secs);
	}

	/// <summary>
	/// Empty once the time has run out (zero or less).
	/// </summary>
	public static string ConvertMilisecondsToTextTime(long miliseconds)
	{
		if (miliseconds <= 0)
			return string.Empty;
		return ConvertSecondsToTextTime(ConvertMilisecondsToSeconds(miliseconds));
	}
}
