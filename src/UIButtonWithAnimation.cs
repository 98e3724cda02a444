/*
 * Button that plays an extra Animation from Start onwards and stops it as soon as a press is
 * processed, before the base press handling runs.
 */
using UnityEngine;
using System.Collections;

public class UIButtonWithAnimation: UIButton
{
    [SerializeField]
    private Animation _scaleUnityAnimation;

	public override void Start ()
	{
        base.Start();
        this._scaleUnityAnimation.Play();
	}

    public override void Update()
    {
        base.Update();
    }

    protected override IEnumerator ProcessButton(int finger)
    {
        this._scaleUnityAnimation.Stop();
        yield return StartCoroutine(base.ProcessButton(finger));
    }
}
