// Stand-in for BestHTTP's HTTPRequest, HTTPManager and their enums: real HTTP through System.Net.Http to GAME_SERVER_URL, callbacks on the frame loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using StandInSupport;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public static class HTTPManager
	{
		internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		public static bool IsCachingDisabled { get; set; }
		/// <summary>
		/// Caching and the connection limit are only stored: this stub keeps no cache and leaves
		/// connection reuse to HttpClient, while BestHTTP applies both settings.
		/// </summary>
		public static byte MaxConnectionPerServer { get; set; } = 4;

		public static void Setup() { }

		// The game's hosts are not reached: with GAME_SERVER_URL set, the request goes to that
		// scheme/host/port with its own path and query unchanged (including a doubled slash).
		internal static Uri Target(Uri uri)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			return string.IsNullOrEmpty(server) ? uri : new Uri(server.TrimEnd('/') + uri.PathAndQuery);
		}
	}

	public class HTTPRequest
	{
		List<KeyValuePair<string, string>> fields;

		public Uri Uri { get; set; }
		public HTTPMethods MethodType { get; set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		// Kept only: the connect phase is bounded by Timeout.
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public object Tag { get; set; }
		public HTTPRequestStates State { get; private set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
		}

		// Form fields go as an application/x-www-form-urlencoded body, whatever the verb.
		public void AddField(string fieldName, string value)
		{
			(fields ??= new List<KeyValuePair<string, string>>()).Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public byte[] GetEntityBody()
		{
			if (fields == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> f in fields)
				sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		public string DumpHeaders()
		{
			// Only Host and, when fields were added, the two form content headers are listed;
			// BestHTTP's dump also holds the other headers it sends.
			string headers = "Host: " + Uri.Authority + "\n";
			byte[] body = GetEntityBody();
			if (body != null) headers += "Content-Type: application/x-www-form-urlencoded\nContent-Length: " + body.Length + "\n";
			return headers;
		}

		public HTTPRequest Send()
		{
			// The request goes straight to Processing and ends as Finished, Error or TimedOut;
			// unlike BestHTTP, it never passes through Queued and never ends as Aborted or
			// ConnectionTimedOut here.
			State = HTTPRequestStates.Processing;
			Response = null;
			Exception = null;
			Action<Action> post = FrameQueue.Poster();
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), HTTPManager.Target(Uri));
			byte[] body = GetEntityBody();
			if (body != null)
			{
				message.Content = new ByteArrayContent(body);
				message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			Run(message, post);
			return this;
		}

		async void Run(HttpRequestMessage message, Action<Action> post)
		{
			HTTPRequestStates state;
			HTTPResponse response = null;
			Exception error = null;
			using (CancellationTokenSource cts = new CancellationTokenSource(Timeout))
			{
				try
				{
					using (HttpResponseMessage r = await HTTPManager.Client.SendAsync(message, cts.Token).ConfigureAwait(false))
					{
						byte[] data = await r.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
						response = new HTTPResponse((int)r.StatusCode, r.ReasonPhrase, data);
						state = HTTPRequestStates.Finished;
					}
				}
				catch (OperationCanceledException e) when (cts.IsCancellationRequested)
				{
					state = HTTPRequestStates.TimedOut;
					error = e;
				}
				catch (Exception e)
				{
					state = HTTPRequestStates.Error;
					error = e;
				}
			}
			message.Dispose();
			post(() =>
			{
				State = state;
				Response = response;
				Exception = error;
				if (Callback != null) Callback(this, response);
			});
		}
	}
}
