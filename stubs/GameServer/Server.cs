// Stand-in for the game's server: HTTP on 127.0.0.1 that answers the game's calls from its own state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Libs;

namespace GameServer
{
	// Marks a handler: the request's first path segment, else its last one, picks it.
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class RouteAttribute : Attribute
	{
		public readonly string Segment;

		public RouteAttribute(string segment)
		{
			Segment = segment;
		}
	}

	public class Request
	{
		public string[] Segments;
		// The query and the form fields.
		public NameValueCollection Fields;
		// The fields of the encrypted "data" field, empty when it is missing or does not decrypt.
		public NameValueCollection Data = new NameValueCollection();
	}

	public class Reply
	{
		public int Status = 200;
		public string ContentType = "text/xml; charset=utf-8";
		public byte[] Body = new byte[0];

		public static Reply Xml(string xml)
		{
			return new Reply { Body = Encoding.UTF8.GetBytes(xml) };
		}

		// What the game decrypts with its Crypt.
		public static Reply Encrypted(string xml)
		{
			return new Reply { ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(new Crypt().GetCrypted(xml)) };
		}

		public static Reply File(byte[] body, string contentType)
		{
			return body == null ? new Reply { Status = 404, ContentType = "text/plain" } : new Reply { Body = body, ContentType = contentType };
		}
	}

	// Handlers live in partial files, one per endpoint group; they run one at a time under the server's lock.
	public partial class Server
	{
		private readonly Dictionary<string, Func<Request, Reply>> routes = new Dictionary<string, Func<Request, Reply>>();
		private HttpListener listener;

		public Server()
		{
			foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				foreach (RouteAttribute route in m.GetCustomAttributes<RouteAttribute>())
				{
					routes[route.Segment] = (Func<Request, Reply>)Delegate.CreateDelegate(typeof(Func<Request, Reply>), this, m);
				}
			}
		}

		public void Start(int port)
		{
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(Listen);
		}

		public void Stop()
		{
			listener.Close();
		}

		private async Task Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			Request request = new Request { Segments = context.Request.Url.AbsolutePath.Trim('/').Split('/') };
			request.Fields = HttpUtility.ParseQueryString(context.Request.Url.Query);
			using (StreamReader body = new StreamReader(context.Request.InputStream))
			{
				request.Fields.Add(HttpUtility.ParseQueryString(body.ReadToEnd()));
			}
			Func<Request, Reply> handler;
			Reply reply = new Reply { Status = 404, ContentType = "text/plain" };
			if (routes.TryGetValue(request.Segments[0], out handler) || routes.TryGetValue(request.Segments[request.Segments.Length - 1], out handler))
			{
				string data = request.Fields["data"];
				string plain = string.IsNullOrEmpty(data) ? null : new Crypt().GetDecrypted(data);
				if (plain != null)
				{
					request.Data = HttpUtility.ParseQueryString(plain);
				}
				lock (routes)
				{
					try
					{
						reply = handler(request);
					}
					catch (Exception e)
					{
						reply = new Reply { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.Message) };
					}
				}
			}
			context.Response.StatusCode = reply.Status;
			context.Response.ContentType = reply.ContentType;
			context.Response.ContentLength64 = reply.Body.Length;
			context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
			context.Response.Close();
		}

		// Runs until stopped (Ctrl+C); the port is the first argument, else the GAME_SERVER_PORT setting, else 8765.
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765";
			Server server = new Server();
			server.Start(int.Parse(port));
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
		}
	}
}
