// Stand-in for the game's server: the HttpListener, routing, form reading and error replies.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	// A refused request: status and, when given, the body the client reads.
	public class Fail : Exception
	{
		public int Status;
		public JToken Body;
		public Fail(int status, string message, JToken body = null) : base(message) { Status = status; Body = body; }
	}

	public class Ctx
	{
		public string Verb, Token, Base;
		public Dictionary<string, string> Form = new();
		public User User;
		public string S(string k) => Form.TryGetValue(k, out var v) ? v : null;
		public string Req(string k) => S(k) ?? throw new Fail(422, "missing field " + k);
		public int I(string k) => int.TryParse(Req(k), out var v) ? v : throw new Fail(422, "bad field " + k);
		public int I(string k, int def) => S(k) == null ? def : I(k);
		public bool B(string k) => string.Equals(S(k), "true", StringComparison.OrdinalIgnoreCase) || S(k) == "1";
		public double D(string k, double def)
		{
			var s = S(k);
			if (s == null) return def;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : throw new Fail(422, "bad field " + k);
		}
		public User U => User ?? throw new Fail(401, "authorization required");
	}

	public partial class Server
	{
		HttpListener listener;
		readonly Dictionary<string, (Func<Ctx, object> handler, bool auth)> routes = new(StringComparer.OrdinalIgnoreCase);
		public Store S;
		public Store Store => S;
		public int Port;
		public string BaseUrl => "http://127.0.0.1:" + Port;
		public Action<string> Log;

		public Server(string seedPath = null)
		{
			S = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
			RegisterUsers();
			RegisterLevels();
		}

		// Routes are "VERB Category/method" (api paths) or "VERB path" (request-password-reset).
		void On(string key, Func<Ctx, object> handler, bool auth = true) => routes[key] = (handler, auth);

		// Listens on 127.0.0.1; port 0 picks a free port. Returns the bound port.
		public int Start(int port = 0)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port;
				if (p == 0) { var t = new TcpListener(IPAddress.Loopback, 0); t.Start(); p = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop(); }
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { l.Start(); }
				catch (HttpListenerException) when (port == 0 && attempt < 20) { continue; }
				listener = l;
				Port = p;
				break;
			}
			var mine = listener;
			Task.Run(async () =>
			{
				while (mine.IsListening)
				{
					HttpListenerContext hc;
					try { hc = await mine.GetContextAsync(); } catch { break; }
					_ = Task.Run(() => Handle(hc));
				}
			});
			return Port;
		}

		public void Stop()
		{
			try { listener?.Close(); } catch { }
			listener = null;
		}

		void Handle(HttpListenerContext hc)
		{
			var rq = hc.Request;
			int status = 200;
			byte[] output;
			string type = "application/json";
			string raw = rq.RawUrl ?? "/", path = raw.Split('?')[0].Trim('/'), query = raw.Contains('?') ? raw[(raw.IndexOf('?') + 1)..] : "";
			try
			{
				var ms = new MemoryStream();
				rq.InputStream.CopyTo(ms);
				var body = ms.ToArray();
				object result;
				lock (S) result = Dispatch(rq.HttpMethod, path, query, body, rq.ContentType, "http://" + rq.Url.Authority);
				switch (result)
				{
					case byte[] b: output = b; type = path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "application/octet-stream"; break;
					case string s: output = System.Text.Encoding.UTF8.GetBytes(s); type = "text/plain"; break;
					default: output = System.Text.Encoding.UTF8.GetBytes(((JToken)result ?? new JObject()).ToString(Formatting.None)); break;
				}
			}
			catch (Fail f)
			{
				status = f.Status;
				output = System.Text.Encoding.UTF8.GetBytes((f.Body ?? J.O("error", J.O("statusCode", f.Status, "name", "Error", "message", f.Message))).ToString(Formatting.None));
			}
			catch (Exception e)
			{
				status = 500;
				Console.Error.WriteLine("game server: " + rq.HttpMethod + " " + raw + ": " + e);
				output = System.Text.Encoding.UTF8.GetBytes(J.O("error", J.O("statusCode", 500, "message", e.Message)).ToString(Formatting.None));
			}
			Log?.Invoke(rq.HttpMethod + " /" + path + " -> " + status);
			try
			{
				hc.Response.StatusCode = status;
				hc.Response.ContentType = type;
				hc.Response.ContentLength64 = output.Length;
				hc.Response.OutputStream.Write(output, 0, output.Length);
				hc.Response.Close();
			}
			catch (Exception) { }
		}

		object Dispatch(string verb, string path, string query, byte[] body, string contentType, string baseUrl)
		{
			// The storage stand-in: level thumbnails are uploaded and downloaded under /leveldata/.
			if (path.StartsWith("leveldata/", StringComparison.OrdinalIgnoreCase))
			{
				if (verb == "PUT" || verb == "POST") { S.Blobs[path] = body; return null; }
				return S.Blobs.TryGetValue(path, out var b) ? b : throw new Fail(404, "no such object");
			}
			var segs = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			string key = segs.Length > 1 && segs[0] == "api" ? segs[1] + "/" + string.Join("/", segs.Skip(2)) : path;
			if (!routes.TryGetValue(verb + " " + key, out var route)) throw new Fail(404, "no route " + verb + " /" + path);
			var c = new Ctx { Verb = verb, Base = baseUrl };
			var q = HttpUtility.ParseQueryString(query);
			c.Token = q["access_token"];
			foreach (string k in q) if (k != null && k != "access_token" && k != "filter") c.Form[k] = q[k];
			if (body.Length > 0 && (contentType == null || contentType.Contains("x-www-form-urlencoded")))
			{
				var f = HttpUtility.ParseQueryString(System.Text.Encoding.UTF8.GetString(body));
				foreach (string k in f) if (k != null) c.Form[k] = f[k];
			}
			if (!string.IsNullOrEmpty(c.Token) && S.Tokens.TryGetValue(c.Token, out var uid)) c.User = S.UserById(uid);
			if (route.auth && c.User == null) throw new Fail(401, string.IsNullOrEmpty(c.Token) ? "authorization required" : "invalid access token");
			return route.handler(c);
		}

		static bool Eq(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
	}
}
