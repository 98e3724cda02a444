/*
 * Sends one HTTP request per queued Request and fills its Response: ProcessRequest builds the
 * message from the request's fields, adds an OAuth 1.0 Authorization header when OAuth was called,
 * and sends it through one HttpClient shared by all requests; ProcessResponse then hands the
 * response to the callback. Failures never throw out of ProcessRequest: transport errors and
 * non-success statuses both end up as text in response.error. A public key pin travels with each
 * message as an option that the shared client's certificate check reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Sends HTTP requests to the game server off the main thread and calls each request's callback
/// on the main thread with the reply.
/// </summary>
public class NetworkQueue : AsyncQueue<NetworkQueue, NetworkQueue.Request, NetworkQueue.Response>
{
	public class Request : BaseRequest
	{
		public string server;
		public string path;
		public string verb;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
		public string body;
		/// <summary>
		/// Checked before sending and again before the callback, so setting it after the request
		/// has gone out only drops the callback.
		/// </summary>
		public bool cancelled;

		public Action<Response> callback;
		/// <summary>
		/// Order is consumerKey, consumerSecret, token, tokenSecret; OAuthHeader reads them by
		/// index 0 to 3.
		/// </summary>
		public string[] oauth;
		public string serverPublicKey;

		public Request(string server, string path, string verb)
		{
			this.server = server;
			this.path = path;
			this.verb = verb;
		}

		public void Callback(Action<Response> cb)
		{
			callback = cb;
		}

		/// <summary>
		/// Signs the request with OAuth 1.0 (HMAC-SHA1) when it is sent.
		/// </summary>
		public void OAuth(string consumerKey, string consumerSecret, string token, string tokenSecret)
		{
			oauth = new string[] { consumerKey, consumerSecret, token, tokenSecret };
		}

		/// <summary>
		/// Over https, the server certificate must carry this public key.
		/// </summary>
		public void VerifyServerCert(string publicKey)
		{
			serverPublicKey = publicKey;
		}
	}

	public class Response : BaseResponse
	{
		public string bodyString;
		public byte[] bodyBytes;
		public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string error;
	}

	/// <summary>
	/// Carries a request's pin into the shared handler's certificate check, since one client serves
	/// every request.
	/// </summary>
	private static readonly HttpRequestOptionsKey<string> PinKey = new HttpRequestOptionsKey<string>("serverPublicKey");

	private static readonly HttpClient client = new HttpClient(new HttpClientHandler {
		UseCookies = false,
		ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => {
			string pin;
			if (message.Options.TryGetValue(PinKey, out pin))
			{
				// With a pin, only the key match decides: chain or name errors are not looked at.
				return cert.GetPublicKeyString() == pin;
			}
			return errors == SslPolicyErrors.None;
		}
	});

	public static NetworkQueue instance
	{
		get { return Singleton<NetworkQueue>.instance; }
	}

	protected override void ProcessRequest(Request request, Response response)
	{
		if (request.cancelled)
		{
			return;
		}
		try
		{
			// Server and path are joined as given, so the path needs its own leading slash and
			// carries any query string.
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.verb), request.server + request.path);
			foreach (KeyValuePair<string, string> header in request.headers)
			{
				// Content headers such as Content-Type are refused by request headers and dropped
				// here without error.
				message.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			if (request.oauth != null)
			{
				message.Headers.TryAddWithoutValidation("Authorization", OAuthHeader(request));
			}
			if (request.body != null)
			{
				message.Content = new StringContent(request.body, Encoding.UTF8, "application/x-www-form-urlencoded");
			}
			if (!string.IsNullOrEmpty(request.serverPublicKey))
			{
				message.Options.Set(PinKey, request.serverPublicKey);
			}
			using (HttpResponseMessage reply = client.Send(message))
			{
				// Reply and content headers share one case-insensitive map; repeated values are
				// joined with ", ".
				foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers.Concat(reply.Content.Headers))
				{
					response.headers[header.Key] = string.Join(", ", header.Value);
				}
				response.bodyBytes = reply.Content.ReadAsByteArrayAsync().Result;
				response.bodyString = Encoding.UTF8.GetString(response.bodyBytes);
				// The body is kept on failure too; error reads for example "404 Not Found".
				if (!reply.IsSuccessStatusCode)
				{
					response.error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
		}
		catch (Exception e)
		{
			// The innermost exception's message, such as a socket error behind an
			// HttpRequestException; fields set before the throw stay set.
			response.error = e.GetBaseException().Message;
		}
	}

	protected override void ProcessResponse(Response response)
	{
		if (!response.request.cancelled && response.request.callback != null)
		{
			response.request.callback(response);
		}
	}

	/// <summary>
	/// The OAuth 1.0 Authorization header: the oauth_* parameters and the query's, sorted, make the
	/// signature base string with the verb and the URL without its query.
	/// </summary>
	private static string OAuthHeader(Request request)
	{
		Uri uri = new Uri(request.server + request.path);
		SortedDictionary<string, string> parameters = new SortedDictionary<string, string>(StringComparer.Ordinal);
		parameters["oauth_consumer_key"] = request.oauth[0];
		parameters["oauth_nonce"] = Guid.NewGuid().ToString("N");
		parameters["oauth_signature_method"] = "HMAC-SHA1";
		parameters["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		parameters["oauth_token"] = request.oauth[2];
		parameters["oauth_version"] = "1.0";
		// A copy, so query parameters are signed but not written into the header.
		SortedDictionary<string, string> signed = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
		foreach (string pair in uri.Query.TrimStart('?').Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split(new char[] { '=' }, 2);
			// For "?a=1&b" this gives a = "1" and b = "".
			signed[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
		}
		// Authority keeps only a non-default port; the query is left out.
		string url = uri.Scheme + "://" + uri.Authority.ToLowerInvariant() + uri.AbsolutePath;
		string normalized = string.Join("&", signed.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
		string baseString = request.verb.ToUpperInvariant() + "&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(normalized);
		// Both secrets escaped and joined by "&"; an empty token secret still leaves the trailing
		// "&".
		string key = Uri.EscapeDataString(request.oauth[1]) + "&" + Uri.EscapeDataString(request.oauth[3]);
		using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
		{
			parameters["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
		}
		return "OAuth " + string.Join(", ", parameters.Select(kv => Uri.EscapeDataString(kv.Key) + "=\"" + Uri.EscapeDataString(kv.Value) + "\""));
	}
}
