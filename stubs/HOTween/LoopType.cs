// Stand-in for HOTween's LoopType (Holoville.HOTween): the game only names Yoyo (every other loop plays backwards).
namespace Holoville.HOTween
{
	public enum LoopType
	{
		Yoyo
	}
}
