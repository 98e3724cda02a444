using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs each enqueued request on a worker thread through ProcessRequest, then hands its response to
/// ProcessResponse on the main thread in Update.
/// </summary>
public class AsyncQueue<TOwner, TRequest, TResponse> : MonoBehaviour
	where TOwner : class
	where TRequest : AsyncQueue<TOwner, TRequest, TResponse>.BaseRequest
	where TResponse : AsyncQueue<TOwner, TRequest, TResponse>.BaseResponse, new()
{
	public class BaseRequest
	{
	}

	public class BaseResponse
	{
		public TRequest request;
	}

	private Queue<TResponse> _done = new Queue<TResponse>();

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		while (true)
		{
			TResponse response;
			lock (_done)
			{
				if (_done.Count == 0)
				{
					return;
				}
				response = _done.Dequeue();
			}
			ProcessResponse(response);
		}
	}

	public virtual void Enqueue(TRequest request)
	{
		ThreadPool.QueueUserWorkItem((state) => {
			TResponse response = new TResponse();
			response.request = request;
			ProcessRequest(request, response);
			lock (_done)
			{
				_done.Enqueue(response);
			}
		});
	}

	protected virtual void ProcessRequest(TRequest request, TResponse response)
	{
	}

	protected virtual void ProcessResponse(TResponse response)
	{
	}
}
