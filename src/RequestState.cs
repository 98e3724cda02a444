/*
 * Holds a web request, its response and an error message, all null initially.
 */
using System.Net;

public class RequestState
{
	public WebRequest webRequest;

	public WebResponse webResponse;

	public string errorMessage;

	public RequestState()
	{
		webRequest = null;
		webResponse = null;
		errorMessage = null;
	}
}
