/// <summary>
/// Screen service, made once at boot and kept for the whole run; no script asks anything of it.
/// </summary>
public class ScreenManager : Singleton<ScreenManager>
{
}
