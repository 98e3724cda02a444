namespace Game.Tests
{
	using UnityEngine;
	using Xunit;

// LocalizationManager at work on the engine stand-in.
public class CoreTests
{
	[Fact]
	public void LocalizationManagerGivesTheTableTextOfAKey()
	{
		Host.Reset();
		bool connected = false;
		string path = System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", "dataModel.db");
		Singleton<DataModelQueue>.instance.Enqueue(DataModelQueue.Request.Connect(path, response => connected = response.error == null));
		Assert.True(Threaded(() => connected));

		LocalizationManager localization = Singleton<LocalizationManager>.instance;
		localization.StartCoroutine(localization.Init());
		Assert.True(Threaded(() => localization.Get("ui_ok") == "OK"));
		Assert.Equal("no_such_key", localization.Get("no_such_key"));
	}

	// Frames that leave the data model's own thread real time to answer.
	static bool Threaded(System.Func<bool> answered)
	{
		return Host.RunUntil(() => { System.Threading.Thread.Sleep(10); return answered(); }, 30f);
	}
}
}
