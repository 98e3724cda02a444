using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boss score bar from min to max, with one star per threshold that lights up, with its sound,
/// once the score reaches it.
/// </summary>
public class UIStarsBar : MonoBehaviour
{
	private static string[] _starSounds = new string[] { ResourcesPath.SfxAchieveStar1, ResourcesPath.SfxAchieveStar2, ResourcesPath.SfxAchieveStar3 };

	[SerializeField]
	private UIBar _bar;

	[SerializeField]
	private List<GameObject> _stars;

	private int _min;

	private List<int> _thresholds;

	private int _starsLit;

	public void Init(int min, int max, List<int> thresholds)
	{
		_min = min;
		_thresholds = thresholds;
		_starsLit = 0;
		_bar.TotalBarValue = max - min;
		_bar.SetValue(0);
		for (int i = 0; i < _stars.Count; i++)
		{
			_stars[i].SetActive(false);
		}
	}

	public void SetScore(int score)
	{
		_bar.SetValue(score - _min);
		while (_starsLit < _thresholds.Count && score >= _thresholds[_starsLit])
		{
			if (_starsLit < _stars.Count)
			{
				_stars[_starsLit].SetActive(true);
			}
			AudioClip clip = (AudioClip)Resources.Load(_starSounds[_starsLit], typeof(AudioClip));
			Singleton<AudioManager>.instance.PlaySfx(clip);
			_starsLit++;
		}
	}
}
