// Stand-in for the PubNub realtime service's client: the service cannot be had, so its channels are relayed by the game
// server's stand-in on this machine (its /pubnub/ routes), shared by the server and every player's process. A publish posts
// the message there; each subscribed channel is read by a waiting request on a thread of its own, which hands every message
// to the subscriber's callback on that thread, as the service's client does.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class Pubnub
{
	private static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

	private readonly string _origin;
	private readonly Dictionary<string, CancellationTokenSource> _subscriptions = new Dictionary<string, CancellationTokenSource>();

	public Pubnub(string origin)
	{
		_origin = origin.TrimEnd('/') + "/pubnub/";
	}

	// Listens from now on: what is published once this returns reaches onMessage.
	public void Subscribe(string channel, Action<string> onMessage)
	{
		Unsubscribe(channel);
		CancellationTokenSource stop = new CancellationTokenSource();
		lock (_subscriptions)
		{
			_subscriptions[channel] = stop;
		}
		long next = Read(channel, -1, onMessage, stop.Token).Result;
		Task.Run(async () =>
		{
			while (!stop.IsCancellationRequested)
			{
				try
				{
					next = await Read(channel, next, onMessage, stop.Token);
				}
				catch (OperationCanceledException)
				{
				}
				catch (HttpRequestException)
				{
					await Task.Delay(1000).ConfigureAwait(false);
				}
			}
		});
	}

	// One waiting request: the messages from index since on (none, when since is -1) and the index after them.
	private async Task<long> Read(string channel, long since, Action<string> onMessage, CancellationToken stop)
	{
		string reply = await http.GetStringAsync(_origin + "subscribe/" + Uri.EscapeDataString(channel) + "?since=" + since, stop).ConfigureAwait(false);
		using (JsonDocument doc = JsonDocument.Parse(reply))
		{
			foreach (JsonElement message in doc.RootElement.GetProperty("messages").EnumerateArray())
			{
				if (!stop.IsCancellationRequested)
				{
					onMessage(message.GetString());
				}
			}
			return doc.RootElement.GetProperty("next").GetInt64();
		}
	}

	public void Unsubscribe(string channel)
	{
		lock (_subscriptions)
		{
			CancellationTokenSource stop;
			if (_subscriptions.TryGetValue(channel, out stop))
			{
				stop.Cancel();
				_subscriptions.Remove(channel);
			}
		}
	}

	public void Publish(string channel, string message)
	{
		http.Send(new HttpRequestMessage(HttpMethod.Post, _origin + "publish/" + Uri.EscapeDataString(channel)) { Content = new StringContent(message, Encoding.UTF8, "application/json") }).EnsureSuccessStatusCode();
	}
}
