// Stand-in for BestHTTP: a form POST over HttpClient, yielded on as a coroutine until it ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post
	}

	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		Aborted
	}

	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public string DataAsText { get; internal set; }
	}

	public class HTTPRequest : IEnumerator
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		private readonly Uri uri;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private Task task;

		public bool DisableRetry { get; set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }
		public HTTPRequestStates State { get; private set; }

		public HTTPRequest(Uri uri, HTTPMethods method)
		{
			this.uri = uri;
		}

		public void AddField(string name, string value)
		{
			fields.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			task = Run();
			return this;
		}

		private async Task Run()
		{
			try
			{
				HttpResponseMessage m = await client.PostAsync(uri, new FormUrlEncodedContent(fields));
				string text = await m.Content.ReadAsStringAsync();
				if (State == HTTPRequestStates.Aborted)
					return;
				Response = new HTTPResponse { StatusCode = (int)m.StatusCode, DataAsText = text };
				State = HTTPRequestStates.Finished;
			}
			catch (Exception ex)
			{
				Exception = ex;
				if (State != HTTPRequestStates.Aborted)
					State = HTTPRequestStates.Error;
			}
		}

		public void Abort()
		{
			State = HTTPRequestStates.Aborted;
		}

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return State == HTTPRequestStates.Processing;
		}

		public void Reset()
		{
		}
	}
}
