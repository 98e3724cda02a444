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
}
