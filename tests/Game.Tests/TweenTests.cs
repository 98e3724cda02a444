using UnityEngine;
using Xunit;

public class TweenTests
{
	[Fact]
	public void ArrowMovesToItsEndThenStartsAgainFromTheStart()
	{
		Host.Reset();
		ArrowDraggingBehaviour arrow = Host.Create<ArrowDraggingBehaviour>();
		arrow.Init(new Vector3(0, 0, 0), new Vector3(14, 0, 0));

		// The 1.4 s move is linear: halfway at 0.7 s.
		Host.RunUntil(() => false, 0.7f);
		Xunit.Assert.InRange(arrow.transform.position.x, 6.5f, 7.5f);

		// When it ends, its completion puts the arrow back at the start, and the next frame moves it again.
		Xunit.Assert.True(Host.RunUntil(() => arrow.transform.position.x < 1f, 0.8f));
		Host.RunUntil(() => false, 0.7f);
		Xunit.Assert.InRange(arrow.transform.position.x, 6f, 7.5f);
	}

	[Fact]
	public void BigStarShrinksOntoTheStarThenRevealsIt()
	{
		Host.Reset();
		BigstarAnim bigStar = Host.Create<BigstarAnim>();
		bigStar.gameObject.AddComponent<MeshRenderer>();
		GameObject star = new GameObject("Star");
		star.AddComponent<Animation>();
		star.SetActive(false);
		bigStar.StartCoroutine(bigStar.AnimationCoroutine(star));
		Host.Step();
		Xunit.Assert.True(bigStar.transform.localScale.x > 1f);

		// The star shows once the 0.15 s shrink has ended at scale 1 (one loop: no way back).
		Xunit.Assert.True(Host.RunUntil(() => star.activeSelf, 0.3f));
		Xunit.Assert.Equal(1f, bigStar.transform.localScale.x, 3);
		Xunit.Assert.False(bigStar.renderer.enabled);
	}

	[Fact]
	public void FloatingDriftsDownThenFloatsUpAndDownForever()
	{
		Host.Reset();
		FloatingBehaviour floating = Host.Create<FloatingBehaviour>();
		Host.Step();
		floating.StartFloat();

		// Down 80 in 1.5 s, then each 3 s leg ends at the other extreme, loop after loop.
		float[] ends = { -80f, 80f, -80f, 80f, -80f };
		float[] legs = { 1.5f, 3f, 3f, 3f, 3f };
		for (int i = 0; i < ends.Length; i++)
		{
			Host.RunUntil(() => false, legs[i]);
			Xunit.Assert.InRange(floating.transform.localPosition.y, ends[i] - 5f, ends[i] + 5f);
		}
	}

	[Fact]
	public void BlackLayerWaitsForItsFadesAndHidesOnlyAfterTheFadeOut()
	{
		Host.Reset();
		BlackLayer layer = Host.Create<BlackLayer>();
		tk2dSprite sprite = layer.GetComponent<tk2dSprite>();
		bool shown = false;
		layer.StartCoroutine(Then(layer.ShowLayerCoroutine(), () => shown = true));
		Xunit.Assert.True(Host.RunUntil(() => shown, 1f));
		Xunit.Assert.Equal(0.75f, sprite.Alpha, 3);

		layer.StartCoroutine(layer.HideLayerCoroutine());
		Host.RunUntil(() => false, 0.25f);
		Xunit.Assert.True(layer.renderer.enabled);
		Xunit.Assert.True(Host.RunUntil(() => !layer.renderer.enabled, 0.5f));
		Xunit.Assert.Equal(0f, sprite.Alpha, 3);
	}

	[Fact]
	public void ThingiesLoadingGoesFromInToLoopToOutAsItsClipsAndFadesEnd()
	{
		Host.Reset();
		ThingiesLoadingBehaviour loading = Host.Create<ThingiesLoadingBehaviour>();
		tk2dSpineAnimation spine = loading.GetComponentInChildren<tk2dSpineAnimation>();
		tk2dSprite black = loading.GetComponentInChildren<tk2dSprite>();

		// The one-shot intro clip must end before the loop starts.
		Xunit.Assert.True(Host.RunUntil(() => loading.CurrentState == ThingiesLoadingBehaviour.State.Loading_Loop, 1.5f));
		Xunit.Assert.Equal(1f, black.Alpha, 3);

		loading.IsReady = true;
		Xunit.Assert.True(Host.RunUntil(() => loading.IsDone, 2.5f));
		Xunit.Assert.Equal("Loading_Out", spine.animationName);
		Xunit.Assert.Equal(0f, black.Alpha, 3);
	}

	static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action done)
	{
		yield return routine;
		done();
	}
}
