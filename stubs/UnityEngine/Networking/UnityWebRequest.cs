// Stand-in for the Unity engine: UnityWebRequest, doing real HTTP GET requests.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		Task<WebResponse> request;

		UnityWebRequest(string url) { this.url = url; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

		public string url { get; }
		public bool isDone { get { return request != null && request.IsCompleted; } }
		public string error { get { return isDone ? request.Result.Error : null; } }
		public DownloadHandler downloadHandler { get { return new DownloadHandler(isDone ? request.Result.Data : new byte[0]); } }

		/// <summary>
		/// Calling this a second time starts a new request in this stub; Unity throws
		/// InvalidOperationException when a request is sent again.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
			request = WebTransport.Send(url, null, cancel.Token);
			request.ContinueWith(t => operation.isDone = true, TaskScheduler.Default);
			return operation;
		}

		public void Dispose() { cancel.Cancel(); }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class DownloadHandler
	{
		readonly byte[] received;

		internal DownloadHandler(byte[] received) { this.received = received; }

		public byte[] data { get { return received; } }
		public string text { get { return new WebResponse { Data = received }.Text; } }
	}
}
