using UnityEngine;
using Xunit;

// The game's scripts on the 2D Toolkit and NGUI stand-ins: labels, buttons and lists.
public class Tk2dNguiTests
{
	[Fact]
	public void DialogueTypesItsMessageIntoTheLabelOneLetterAFrame()
	{
		Host.Reset();
		DialogueController dialogue = Host.Create<DialogueController>();
		tk2dTextMesh label = dialogue.GetComponentInChildren<tk2dTextMesh>();

		dialogue.ConfigureSecretaryDialogue("Hi");
		dialogue.Init();
		Host.Step();
		Xunit.Assert.Equal("H", label.text);

		Xunit.Assert.True(Host.RunUntil(() => !dialogue.AnimRunning, 1f));
		Xunit.Assert.Equal("Hi", label.text);
	}

	[Fact]
	public void ListScrollsWithTheDragAndSpringsBackInsideItsRows()
	{
		Host.Reset();
		GameObject root = new GameObject("root");
		Transform row = new GameObject("row").transform;
		row.gameObject.AddComponent<BoxCollider>().size = new Vector3(600, 100, 1);
		row.gameObject.AddComponent<UIDragCamera>();
		row.localPosition = new Vector3(0, 5000, 0);

		// 30 rows of 100 below y = 0; the camera sees 960 units (one per screen pixel), rows 0 to 9 at first.
		GameObject listObject = new GameObject("list");
		listObject.SetActive(false);
		listObject.transform.parent = root.transform;
		listObject.transform.localPosition = new Vector3(0, -480, -10);
		ScrollableList list = listObject.AddComponent<ScrollableList>();
		listObject.AddComponent<UICamera>();
		list.camera.orthographicSize = 480;
		list.orientation = ScrollableList.Orientation.Vertical;
		list.rootForBounds = root.transform;
		list.rowPrefab = row;
		list.rowSize = 100;
		listObject.SetActive(true);
		Host.Step();
		list.ReloadData(30);

		// A finger drags row 8 up by 600 pixels, then 1800 more, past the end of the list.
		Touch(TouchPhase.Began, 100);
		Touch(TouchPhase.Moved, 700);
		Xunit.Assert.Equal(-1080f, list.GetPosition(), 2);
		Touch(TouchPhase.Moved, 2500);
		Touch(TouchPhase.Ended, 2500);
		Host.SetTouches();

		// Released, it springs back until the last row's bottom meets the camera's: rows 20 to 29 are shown.
		Xunit.Assert.True(Host.RunUntil(() => Mathf.Abs(list.GetPosition() + 2520f) < 0.01f, 3f));
		Xunit.Assert.Equal(-2050f, list.GetRowInstances()[0].localPosition.y, 2);
	}

	[Fact]
	public void TappedButtonRunsItsHandlersAfterThePress()
	{
		Host.Reset();
		Camera camera = new GameObject("camera").AddComponent<Camera>();
		camera.orthographicSize = 480;
		camera.transform.position = new Vector3(0, 0, -10);
		UIButton button = Host.Create<UIButton>();
		((BoxCollider)button.collider).size = new Vector3(200, 100, 1);
		button.viewCamera = camera;
		tk2dButton pressed = null;
		button.ButtonPressedEvent += source => pressed = source;
		Host.Step();

		// A finger goes down and up on the middle of the screen, over the button.
		Touch(TouchPhase.Began, 480);
		Touch(TouchPhase.Ended, 480);
		Host.SetTouches();

		Xunit.Assert.True(Host.RunUntil(() => pressed != null, 1f));
		Xunit.Assert.Same(button, pressed);
		Xunit.Assert.True(button.animation.isPlaying);
	}

	[Fact]
	public void ExplosionGoesBackToItsPoolWhenItsClipEnds()
	{
		Host.Reset();
		ExplosionFx explosion = Host.Create<ExplosionFx>();
		tk2dSpriteAnimator animator = explosion.GetComponentInChildren<tk2dSpriteAnimator>();
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = "PuzzleExplosion_Line", fps = 30 };
		clip.frames = new tk2dSpriteAnimationFrame[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() };
		animator.Library = new GameObject("library").AddComponent<tk2dSpriteAnimation>();
		animator.Library.clips = new tk2dSpriteAnimationClip[] { clip };
		GameObjectPool pool = new GameObject("pool").AddComponent<GameObjectPool>();

		// Six frames at 30 fps: the explosion shows for 0.2 s, then the pool takes it back.
		explosion.PlaySpriteAnim(Vector3.zero, ExplosionFx.Fx.Line, pool);
		float start = Time.time;
		Xunit.Assert.True(Host.RunUntil(() => !explosion.gameObject.activeSelf, 1f));
		Xunit.Assert.InRange(Time.time - start, 0.19f, 0.25f);
		Xunit.Assert.Same(explosion.gameObject, pool.GetGameObject());
	}

	static void Touch(TouchPhase phase, float y)
	{
		Host.SetTouches(new Touch { fingerId = 1, phase = phase, position = new Vector2(320, y) });
		Host.Step();
	}
}
