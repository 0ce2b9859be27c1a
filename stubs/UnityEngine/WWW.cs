// Stand-in for the Unity engine: WWW, doing real HTTP (and reading file:// URLs); a coroutine that yields it waits
// until the response has arrived.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Task<WebResponse> request;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();

		public WWW(string url)
		{
			this.url = url;
			request = WebTransport.Send(url, null, cancel.Token);
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			request = WebTransport.Send(url, form.Content(), cancel.Token);
		}

		public string url { get; }
		public bool isDone { get { return request.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }

		WebResponse Response { get { return isDone ? request.Result : null; } }

		public string error { get { return isDone ? Response.Error : null; } }
		public byte[] bytes { get { return isDone ? Response.Data : new byte[0]; } }
		public string text { get { return isDone ? Response.Text : ""; } }
		public Texture2D texture { get { return Texture2D.FromImageBytes(bytes); } }

		public void Dispose() { cancel.Cancel(); }
	}

	sealed class WebResponse
	{
		public byte[] Data = new byte[0];
		public string Error;

		public string Text
		{
			get
			{
				string s = System.Text.Encoding.UTF8.GetString(Data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}

	static class WebTransport
	{
		static readonly HttpClient client = new HttpClient();

		public static Task<WebResponse> Send(string url, HttpContent body, CancellationToken token)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Task.FromResult(ReadFile(url));
			return Task.Run(() => Fetch(url, body, token));
		}

		static WebResponse ReadFile(string url)
		{
			WebResponse response = new WebResponse();
			try
			{
				response.Data = File.ReadAllBytes(new Uri(url).LocalPath);
			}
			catch (Exception e)
			{
				response.Error = e.Message;
			}
			return response;
		}

		static async Task<WebResponse> Fetch(string url, HttpContent body, CancellationToken token)
		{
			WebResponse response = new WebResponse();
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = body })
				using (HttpResponseMessage reply = await client.SendAsync(message, token).ConfigureAwait(false))
				{
					response.Data = await reply.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
					if (!reply.IsSuccessStatusCode) response.Error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				response.Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			return response;
		}
	}
}
