/*
 * Each test resets Host, creates a game component, runs frames with Step or RunUntil, then checks
 * positions, flags or files. Set writes a field by reflection, public or not, so a test can
 * configure a component before its first Step.
 */
namespace Game.Tests
{
	using System.Collections.Generic;
	using System.Reflection;
	using UnityEngine;
	using Xunit;

	// The game's scripts run on the engine stand-in: objects made, moved and destroyed over frames.
	public class UnityTests
	{
		static void Set(object target, string field, object value)
		{
			// The field must exist on the runtime type: GetField returns null for an unknown name,
			// and the call then throws.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		[Fact]
		public void FuryRaysScrollUpAndWrapToTheBottom()
		{
			Host.Reset();
			UIFuryBackground fury = Host.Create<UIFuryBackground>();
			Set(fury, "_furyRaysClonesTotal", 3);
			Host.Step();
			Transform container = ((GameObject)typeof(UIFuryBackground).GetField("_furyContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fury)).transform;
			List<Transform> clones = new List<Transform>();
			foreach (Transform clone in container)
				clones.Add(clone);
			Assert.Equal(3, clones.Count);
			Transform top = clones[2];
			Assert.Equal(1100f, top.localPosition.y, 2);

			fury.Show(true);
			Host.Step();
			// One Step raises the top clone by 2000/30, about 66.67, from 1100 to about 1166.67.
			Assert.Equal(1100f + 2000f / 30f, top.localPosition.y, 2);
			Host.RunUntil(() => top.localPosition.y < 0f, 1f);
			// Once it passes the top, the clone wraps to −1100, the bottom of the stack.
			Assert.Equal(-1100f, top.localPosition.y, 2);
			// The bottom clone climbed 17 frames' worth by then: 17 × 2000/30 ≈ 1133.3 above
			// −1100.
			Assert.Equal(17 * 2000f / 30f, clones[0].localPosition.y + 1100f, 1);
		}

		[Fact]
		public void ReleasingSKeyShakesForDecayingFrames()
		{
			Host.Reset();
			Shake shake = Host.Create<Shake>();
			Set(shake, "_initialIntensity", 0.5f);
			shake._decay = 0.05f;
			shake.transform.position = new Vector3(3f, 4f, 0f);
			Host.Step();
			Host.SetKey(KeyCode.S, true);
			Host.Step();
			Host.SetKey(KeyCode.S, false);
			Host.Step();
			// The release frame itself leaves the position at (3, 4, 0).
			Assert.Equal(new Vector3(3f, 4f, 0f), shake.transform.position);

			int moved = 0;
			for (int i = 0; i < 12; i++)
			{
				Vector3 before = shake.transform.position;
				Host.Step();
				if (shake.transform.position != before)
					moved++;
				Assert.InRange(shake.transform.position.x, 2.5f, 3.5f);
			}
			// With intensity 0.5 and decay 0.05, the test expects movement in 9 or 10 of the 12
			// frames, always within 0.5 of x = 3.
			Assert.InRange(moved, 9, 10);
		}

		[Fact]
		public void InputBlockIsReleasedOneFrameAfterStop()
		{
			Host.Reset();
			// UIBlocker is static, so blocking may survive Host.Reset; this loop clears it first.
			while (UIBlocker.IsBlockingInput())
			{
				UIBlocker.StopBlockingInput();
				Host.Step();
			}
			UIBlocker.StartBlockingInput();
			UIBlocker.StopBlockingInput();
			// Stop takes effect only on the next frame, so input is still blocked here.
			Assert.True(UIBlocker.IsBlockingInput());
			Host.Step();
			Assert.False(UIBlocker.IsBlockingInput());
		}

		[Fact]
		public void TallScreenGetsBarsTopAndBottomOverABlackBoxingCamera()
		{
			Host.Reset();
			Screen.width = 1080;
			Screen.height = 1920;
			Camera cam = Host.Create<AspectRatioEnforcer>().GetComponent<Camera>();
			Host.Step();
			Screen.width = 640;
			Screen.height = 960;
			// The target is 1080/1920 = 0.5625, so 0.5625 / (640/960) = 0.84375 of the height,
			// centred with y = (1 − 0.84375)/2 = 0.078125.
			Assert.Equal(0.84375f, cam.rect.height, 4);
			Assert.Equal(0.078125f, cam.rect.y, 4);
			Assert.Contains(Object.FindObjectsOfType(typeof(Camera)), c => ((Camera)c).depth == -100f && ((Camera)c).cullingMask == 0);
		}

		[Fact]
		public void UnbundleCopiesAFileUrlAndReportsAMissingOne()
		{
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(dir);
			string from = System.IO.Path.Combine(dir, "a.db"), to = System.IO.Path.Combine(dir, "b.db");
			System.IO.File.WriteAllBytes(from, new byte[] { 1, 2, 3 });

			// Null means the copy succeeded; the missing source below returns an error and writes
			// no file.
			Assert.Null(UnbundleUtility.UnbundleBlocking("file://" + from, to));
			Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(to));
			Assert.NotNull(UnbundleUtility.UnbundleBlocking("file://" + from + ".missing", to + "2"));
			Assert.False(System.IO.File.Exists(to + "2"));
			System.IO.Directory.Delete(dir, true);
		}

		[Fact]
		public void ABorderComingOnScreenStopsTheMapDragAtTheViewEdge()
		{
			Host.Reset();
			Camera cam = new GameObject("cam").AddComponent<Camera>();
			cam.transform.position = new Vector3(0f, 0f, -10f);
			MapManager map = Host.Create<MapManager>();
			map.MapCamera = cam;
			map.InitGame(true);
			GameObject border = new GameObject("left border");
			border.AddComponent<MeshRenderer>();
			border.transform.parent = map.transform;
			border.transform.position = new Vector3(-5f, 0f, 0f);
			EdgeVisibleBehaviour edge = border.AddComponent<EdgeVisibleBehaviour>();
			edge._borderSide = EdgeVisibleBehaviour.BorderSide.LeftBorder;
			edge.Init(map);
			Host.Step();

			map.SetMapPosition(new Vector2(1f, 0f));
			Host.Step();
			// Moving the map by 1 carries its child border from −5 to −4.
			Assert.Equal(-4f, border.transform.position.x, 3);
			map.SetMapPosition(new Vector2(1f, 0f));
			Host.Step();
			map.SetMapPosition(new Vector2(5f, 0f));
			// The border then stops at the view's left edge instead of going further.
			Assert.Equal(cam.ScreenToWorldPoint(Vector3.zero).x, border.transform.position.x, 3);
		}
	}
}
