/// <summary>
/// Keeper of the battle materials, made once at boot and kept for the whole run; no script asks
/// anything of it.
/// </summary>
public class FileStorage : Singleton<FileStorage>
{
}
