// Stand-in for HOTween's EaseType (Holoville.HOTween): the eases the game names.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInOutSine,
		EaseInExpo,
		EaseOutElastic,
		EaseInCirc
	}
}
