/// <summary>
/// A player's or friend's picture loaded from its URL.
/// </summary>
public class Thumbnail : RemoteImageBehaviour
{
}
