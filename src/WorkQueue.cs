using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Runs work off the main thread, one item after another, and hands each result back on the main
/// thread (in Update). Its object also lends its StartCoroutine to static code.
/// </summary>
public class WorkQueue : Singleton<WorkQueue>
{
	public class Response
	{
		public object retVal;
		/// <summary>
		/// The message of what the work threw; null when it finished.
		/// </summary>
		public string error;
	}

	static readonly object _lock = new object();
	static Task _last = Task.CompletedTask;
	static Queue<KeyValuePair<Action<Response>, Response>> _done = new Queue<KeyValuePair<Action<Response>, Response>>();

	public static void Do(Func<object> work, Action<Response> done)
	{
		Instantiate();
		lock (_lock)
		{
			_last = _last.ContinueWith(delegate(Task previous)
			{
				Response response = new Response();
				try
				{
					response.retVal = work();
				}
				catch (Exception e)
				{
					response.error = e.Message;
				}
				lock (_lock)
				{
					_done.Enqueue(new KeyValuePair<Action<Response>, Response>(done, response));
				}
			});
		}
	}

	void Update()
	{
		while (true)
		{
			KeyValuePair<Action<Response>, Response> item;
			lock (_lock)
			{
				if (_done.Count == 0)
					return;
				item = _done.Dequeue();
			}
			if (item.Key != null)
				item.Key(item.Value);
		}
	}
}
