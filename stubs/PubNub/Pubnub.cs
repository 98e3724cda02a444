// Stand-in for the PubNub realtime service and its client: the service cannot be had, so the channels live in memory in
// this process. A publish hands the message to every client subscribed to that channel, on the publisher's call (the main loop).
using System;
using System.Collections.Generic;

public class Pubnub
{
	private static readonly Dictionary<string, List<Pubnub>> channels = new Dictionary<string, List<Pubnub>>();

	private readonly Dictionary<string, Action<string>> _subscriptions = new Dictionary<string, Action<string>>();

	public void Subscribe(string channel, Action<string> onMessage)
	{
		_subscriptions[channel] = onMessage;
		List<Pubnub> subscribers;
		if (!channels.TryGetValue(channel, out subscribers))
		{
			subscribers = new List<Pubnub>();
			channels[channel] = subscribers;
		}
		if (!subscribers.Contains(this))
		{
			subscribers.Add(this);
		}
	}

	public void Unsubscribe(string channel)
	{
		_subscriptions.Remove(channel);
		List<Pubnub> subscribers;
		if (channels.TryGetValue(channel, out subscribers))
		{
			subscribers.Remove(this);
		}
	}

	public void Publish(string channel, string message)
	{
		List<Pubnub> subscribers;
		if (!channels.TryGetValue(channel, out subscribers))
		{
			return;
		}
		foreach (Pubnub subscriber in subscribers.ToArray())
		{
			Action<string> onMessage;
			if (subscriber._subscriptions.TryGetValue(channel, out onMessage))
			{
				onMessage(message);
			}
		}
	}
}
