// Stand-in for TouchKit's manager object (TouchKitManager): reads the engine's touches each frame and feeds its gesture recognisers.
using System.Collections.Generic;
using UnityEngine;

public class TouchKitManager : MonoBehaviour
{
	public static int maxTouchesToProcess = 2;

	static TouchKitManager _instance;

	public bool TouchEnabled;

	readonly List<TKPanRecognizer> recognizers = new List<TKPanRecognizer>();

	public static TouchKitManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("TouchKitManager");
				DontDestroyOnLoad(go);
				go.AddComponent<TouchKitManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public void Init()
	{
		TouchEnabled = true;
	}

	/// <summary>
	/// Accepts only pan recognisers, where TouchKit takes any kind of gesture recogniser.
	/// </summary>
	public void addGestureRecognizer(TKPanRecognizer recognizer)
	{
		recognizers.Add(recognizer);
	}

	public void removeAllGestureRecognizers()
	{
		recognizers.Clear();
	}

	void Update()
	{
		if (!TouchEnabled)
		{
			return;
		}
		List<Touch> touches = new List<Touch>();
		for (int i = 0; i < Input.touchCount && i < maxTouchesToProcess; i++)
		{
			touches.Add(Input.GetTouch(i));
		}
		foreach (TKPanRecognizer recognizer in recognizers.ToArray())
		{
			recognizer.Process(touches);
		}
	}
}
