using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a full-screen movie: StartVideo calls back when the picture starts and when it has run
/// for the movie's length. The movie art is not in the project, so nothing is drawn.
/// </summary>
public class UIMovieTexture : MonoBehaviour
{
	[SerializeField]
	private float _length;

	public bool readyToPlay;

	private void Start()
	{
		readyToPlay = true;
	}

	public void StartVideo(Action onStart, Action onEnd)
	{
		StartCoroutine(PlayCoroutine(onStart, onEnd));
	}

	private IEnumerator PlayCoroutine(Action onStart, Action onEnd)
	{
		onStart();
		yield return new WaitForSeconds(_length);
		onEnd();
	}
}
