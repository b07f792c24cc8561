// Stand-in for BestHTTP: a real form POST over HttpClient; the game yields on the request until it ends.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods
	{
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

	// As a yield it waits until the answer is in; Response is null after a transport error or an abort.
	public class HTTPRequest : CustomYieldInstruction
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly Uri uri;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private HTTPResponse response;

		/// <summary>
		/// The method argument is ignored in this stub, and every request goes out as a form POST;
		/// BestHTTP uses the method it is given.
		/// </summary>
		public HTTPRequest(Uri uri, HTTPMethods method)
		{
			this.uri = uri;
		}

		/// <summary>
		/// Never read in this stub, so it has no effect; in BestHTTP it turns off retrying a failed
		/// request.
		/// </summary>
		public bool DisableRetry { get; set; }
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }
		public HTTPResponse Response { get { return State == HTTPRequestStates.Finished ? response : null; } }

		public override bool keepWaiting { get { return State == HTTPRequestStates.Processing; } }

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Task.Run(Fetch);
			return this;
		}

		private async Task Fetch()
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ServerHost.Redirect(uri));
				request.Content = new FormUrlEncodedContent(fields);
				HttpResponseMessage answer = await client.SendAsync(request).ConfigureAwait(false);
				response = new HTTPResponse { StatusCode = (int)answer.StatusCode, DataAsText = await answer.Content.ReadAsStringAsync().ConfigureAwait(false) };
				Finish(HTTPRequestStates.Finished);
			}
			catch (Exception e)
			{
				Exception = e;
				Finish(HTTPRequestStates.Error);
			}
		}

		// An aborted request keeps its state.
		private void Finish(HTTPRequestStates state)
		{
			lock (fields)
			{
				if (State == HTTPRequestStates.Processing)
				{
					State = state;
				}
			}
		}

		public void Abort()
		{
			lock (fields)
			{
				if (State == HTTPRequestStates.Processing)
				{
					State = HTTPRequestStates.Aborted;
				}
			}
		}
	}
}
