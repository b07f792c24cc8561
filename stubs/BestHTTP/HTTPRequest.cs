// Stand-in for BestHTTP's HTTPRequest: a real form POST/GET over HttpClient; as a yield it waits for the answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post }

	public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted }

	public class HTTPRequest : IEnumerator
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly Uri uri;
		private readonly HTTPMethods method;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly CancellationTokenSource abort = new CancellationTokenSource();
		private Task task;

		public bool DisableRetry;
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }
		public HTTPRequestStates State { get; private set; }

		public HTTPRequest(Uri uri, HTTPMethods method)
		{
			this.uri = uri;
			this.method = method;
		}

		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			task = Fetch();
			return this;
		}

		private async Task Fetch()
		{
			try
			{
				HttpRequestMessage msg = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
				if (method == HTTPMethods.Post)
					msg.Content = new FormUrlEncodedContent(fields);
				HttpResponseMessage r = await client.SendAsync(msg, abort.Token).ConfigureAwait(false);
				Response = new HTTPResponse((int)r.StatusCode, await r.Content.ReadAsStringAsync().ConfigureAwait(false));
				State = HTTPRequestStates.Finished;
			}
			catch (Exception e)
			{
				Exception = e;
				State = abort.IsCancellationRequested ? HTTPRequestStates.Aborted : HTTPRequestStates.Error;
			}
		}

		public void Abort() { abort.Cancel(); }

		public bool MoveNext() { return task != null && !task.IsCompleted; }

		public object Current { get { return null; } }

		public void Reset() { }
	}

	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		public string DataAsText { get; private set; }

		public HTTPResponse(int statusCode, string text)
		{
			StatusCode = statusCode;
			DataAsText = text;
		}
	}
}
