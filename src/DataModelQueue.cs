using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs data model reads one after another on its own thread, so the frame goes on meanwhile, and
/// hands each answer to its callback on the main loop (in Update).
/// </summary>
public class DataModelQueue : Singleton<DataModelQueue>
{
	public class Response
	{
		public AccessBase.Error error;
		public object dataModel;
	}

	public class Request
	{
		internal Func<DataModelAccess, Response> work;
		internal Action<Response> callback;
		internal Response response;

		public Request(Func<DataModelAccess, Response> work, Action<Response> callback)
		{
			this.work = work;
			this.callback = callback;
		}

		/// <summary>
		/// Opens the data model file at path and caches its tables; dataModel is the
		/// ConnectDataModel.
		/// </summary>
		public static Request Connect(string path, Action<Response> callback)
		{
			return new Request(delegate(DataModelAccess access)
			{
				Response response = new Response();
				ConnectDataModel connectDataModel;
				response.error = access.Connect(path, out connectDataModel);
				if (response.error == null)
					response.error = access.CacheDataModel();
				response.dataModel = connectDataModel;
				return response;
			}, callback);
		}
	}

	/// <summary>
	/// The queue's connection; lock it to read outside the queue.
	/// </summary>
	public readonly DataModelAccess access = new DataModelAccess();

	BlockingCollection<Request> pending = new BlockingCollection<Request>();
	ConcurrentQueue<Request> done = new ConcurrentQueue<Request>();

	void Awake()
	{
		Thread worker = new Thread(Work);
		worker.IsBackground = true;
		worker.Name = "DataModelQueue";
		worker.Start();
	}

	void Work()
	{
		foreach (Request request in pending.GetConsumingEnumerable())
		{
			try
			{
				lock (access)
				{
					request.response = request.work(access);
				}
			}
			catch (Exception e)
			{
				request.response = new Response();
				request.response.error = AccessBase.Error.Exception(e);
			}
			done.Enqueue(request);
		}
	}

	void Update()
	{
		Request request;
		while (done.TryDequeue(out request))
			request.callback(request.response);
	}

	void OnDestroy()
	{
		pending.CompleteAdding();
	}

	public void Enqueue(Request request)
	{
		pending.Add(request);
	}

	public static void GetSingle<T>(string id, Action<T> callback) where T : BaseDataModel
	{
		instance.Enqueue(new Request(delegate(DataModelAccess access)
		{
			Response response = new Response();
			T model;
			response.error = access.GetSingle<T>(id, out model);
			response.dataModel = model;
			return response;
		}, delegate(Response response)
		{
			LogError(response);
			callback((T)response.dataModel);
		}));
	}

	/// <summary>
	/// Every row of T by id; where ids repeat, the first row wins.
	/// </summary>
	public static void GetAll<T>(Action<Dictionary<string, T>> callback) where T : BaseDataModel
	{
		instance.Enqueue(new Request(delegate(DataModelAccess access)
		{
			Response response = new Response();
			List<T> models;
			response.error = access.GetAll<T>(out models);
			if (models != null)
			{
				Dictionary<string, T> byId = new Dictionary<string, T>();
				foreach (T model in models)
				{
					if (!byId.ContainsKey(model.id))
						byId.Add(model.id, model);
				}
				response.dataModel = byId;
			}
			return response;
		}, delegate(Response response)
		{
			LogError(response);
			callback((Dictionary<string, T>)response.dataModel);
		}));
	}

	public static void GetCharacterCurveValue<T>(string curve, int level, Action<T> callback) where T : BaseDataModel
	{
		instance.Enqueue(new Request(delegate(DataModelAccess access)
		{
			Response response = new Response();
			T model;
			response.error = access.GetCharacterCurveValue<T>(curve, level, out model);
			response.dataModel = model;
			return response;
		}, delegate(Response response)
		{
			LogError(response);
			callback((T)response.dataModel);
		}));
	}

	static void LogError(Response response)
	{
		if (response.error != null)
			Log.Error("DataModelQueue: " + response.error.description);
	}
}
