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
}
