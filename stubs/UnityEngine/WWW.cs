// Stand-in for UnityEngine.WWW: file:// URLs and local paths read the file, http(s) URLs make a real request in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IWaitable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data;
		string failure;

		public string url;

		public WWW(string url)
		{
			this.url = url;
			// A file:// URL, or a bare path as streamingAssetsPath gives here (on the device it is a jar:/file URL), is a local file.
			if (url.StartsWith("file://") || Path.IsPathRooted(url))
			{
				try
				{
					data = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				done = true;
			}
			else
				Task.Run(() => Fetch());
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone
		{
			get { return done; }
		}

		bool IWaitable.Ready
		{
			get { return done; }
		}

		public string error
		{
			get { return done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return done && data != null ? data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose()
		{
		}
	}
}
