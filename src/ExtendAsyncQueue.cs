using System.Net;
using System.Collections.Generic;
// ExtendAsyncType = the class that this queue is serving for (ie. P31ImageOperation or AssetTable)
// ExtendAsyncRequestType = Request type, same as the request type of AsyncQueue
// ExtendAsyncResponseType = Response type, same as the response type of AsyncQueue
public class ExtendAsyncQueue<ExtendAsyncType, ExtendAsyncRequestType, ExtendAsyncResponseType> :
							AsyncQueue<ExtendAsyncType, ExtendAsyncRequestType, ExtendAsyncResponseType>
							where ExtendAsyncType : class 
							where ExtendAsyncRequestType : AsyncQueue<ExtendAsyncType, ExtendAsyncRequestType, ExtendAsyncResponseType>.BaseRequest
							where ExtendAsyncResponseType : AsyncQueue<ExtendAsyncType, ExtendAsyncRequestType, ExtendAsyncResponseType>.BaseResponse, new()
{
	
	// Extend Request requries retries and retry variables to indicate how many times a request has been
	// Retried and if the request is retryable
	public class ExtRequest : AsyncQueue<ExtendAsyncType, ExtendAsyncRequestType, ExtendAsyncResponseType>.BaseRequest
	{
		public int retries = 0;
		public bool retry = true;
	}
	
	// Extend the response, each base class of each queue MUST have a error variable
	
	public class ExtResponse : AsyncQueue<ExtendAsyncType, ExtendAsyncRequestType, ExtendAsyncResponseType>.BaseResponse
	{
		public string error = null;
	}
	
	// Start the queue, this does nothing
	public override void Start ()
	{
	}
	
	public override void Update()
	{
	}
	
	// This triggers actual request from the Queue.
	public override void Enqueue (ExtendAsyncRequestType request)
							{
								// Nothing is queued. The response is built and processed on the
								// caller's thread before Enqueue returns, which is why the
								// response type needs new().
								ExtendAsyncResponseType response = new ExtendAsyncResponseType();
								// Link the request before processing so handlers can reach it from
								// the response.
								response.request = request;
								ProcessRequest (request, response);

	}
	
	virtual protected void ProcessResponse (HttpWebResponse	response)
	{
	}

}
