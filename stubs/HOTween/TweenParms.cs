// Stand-in for HOTween's TweenParms (Holoville.HOTween): the property to move, its end value and the ease.
namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal string propName;
		internal object endValue;
		internal EaseType easeType;

		public TweenParms Prop(string propName, object endValue)
		{
			this.propName = propName;
			this.endValue = endValue;
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}
	}
}
