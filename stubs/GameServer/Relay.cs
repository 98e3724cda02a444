// Stands in for the PubNub realtime service, hosted by the game server's stand-in: channels kept in memory, each a list of
// the messages published on it. A subscriber asks for the messages from an index on and waits until one comes (or a while
// passes); index -1 answers at once with where the channel stands, so the subscriber reads from there on.
using System.Text.Json.Nodes;

class Relay
{
	static readonly Dictionary<string, List<string>> channels = new Dictionary<string, List<string>>();
	static TaskCompletionSource published = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

	public static void Publish(string channel, string message)
	{
		lock (channels)
		{
			if (!channels.TryGetValue(channel, out List<string> list))
			{
				channels[channel] = list = new List<string>();
			}
			list.Add(message);
			published.TrySetResult();
			published = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
		}
	}

	public static async Task<JsonObject> Subscribe(string channel, long since, CancellationToken aborted)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (true)
		{
			Task next;
			lock (channels)
			{
				List<string> list = channels.TryGetValue(channel, out List<string> l) ? l : new List<string>();
				if (since < 0 || since < list.Count || DateTime.UtcNow >= end)
				{
					IEnumerable<string> messages = since < 0 ? new string[0] : list.Skip((int)since);
					return new JsonObject { ["next"] = list.Count, ["messages"] = new JsonArray(messages.Select(m => (JsonNode)m).ToArray()) };
				}
				next = published.Task;
			}
			await Task.WhenAny(next, Task.Delay(end - DateTime.UtcNow, aborted));
			aborted.ThrowIfCancellationRequested();
		}
	}
}
