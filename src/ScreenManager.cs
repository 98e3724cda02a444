/// <summary>
/// Screen service, made once at boot and kept for the whole run. Nothing asks it for anything yet.
/// </summary>
public class ScreenManager : Singleton<ScreenManager>
{
}
