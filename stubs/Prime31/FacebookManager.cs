// Stand-in for Prime31's Facebook plugin: the events its native side raises; here only the stand-in's failures raise them.
using System;

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<string> reauthorizationFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<string> dialogFailedEvent;

	internal static void RaiseLoginFailed(string error)
	{
		if (loginFailedEvent != null)
		{
			loginFailedEvent(error);
		}
	}

	internal static void RaiseReauthorizationFailed(string error)
	{
		if (reauthorizationFailedEvent != null)
		{
			reauthorizationFailedEvent(error);
		}
	}

	internal static void RaiseDialogFailed(string error)
	{
		if (dialogFailedEvent != null)
		{
			dialogFailedEvent(error);
		}
	}
}
