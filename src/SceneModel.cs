/// <summary>
/// One entry of the scene history: the scene and the entry that was current before it (what Back
/// returns to).
/// </summary>
public class SceneModel
{
	public SceneTransitionManager.Scene _scene;
	public SceneModel _previous;
}
