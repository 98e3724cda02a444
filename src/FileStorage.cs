/// <summary>
/// Keeper of the battle materials, made once at boot and kept for the whole run. Nothing asks it
/// for anything yet.
/// </summary>
public class FileStorage : Singleton<FileStorage>
{
}
