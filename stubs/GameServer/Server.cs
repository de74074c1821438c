// Stand-in for the game's server: HTTP front end (loopback only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();

		public ServerState State { get; } = new ServerState();

		/// <summary>Where one line per request goes (endpoint, device, reply); null: nowhere.</summary>
		public TextWriter Log { get; set; }

		/// <summary>prefix: e.g. "http://127.0.0.1:5080/"; any host but 127.0.0.1 or localhost throws ArgumentException.</summary>
		public Server(string prefix)
		{
			if (!IsLoopback(prefix)) throw new ArgumentException("only http://127.0.0.1 or http://localhost may be served: " + prefix);
			listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
		}

		internal static bool IsLoopback(string prefix) => Uri.TryCreate(prefix, UriKind.Absolute, out Uri u) && u.Scheme == "http"
			&& (u.Host == "127.0.0.1" || string.Equals(u.Host, "localhost", StringComparison.OrdinalIgnoreCase));

		public void Start()
		{
			listener.Start();
			Task.Run(Loop);
		}

		public void Dispose()
		{
			try { listener.Close(); } catch (Exception) { }
		}

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			try
			{
				HttpListenerRequest request = context.Request;
				Dictionary<string, string> fields = new Dictionary<string, string>();
				string raw = request.RawUrl ?? "/";
				int query = raw.IndexOf('?');
				string path = query < 0 ? raw : raw.Substring(0, query);
				if (query >= 0) ParseForm(raw.Substring(query + 1), fields);
				string type = request.ContentType ?? "";
				if (request.HttpMethod == "POST" && request.HasEntityBody && (type == "" || type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)))
					using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) ParseForm(reader.ReadToEnd(), fields);
				string endpoint = path.Substring(path.LastIndexOf('/') + 1);
				string reply = State.Handle(endpoint, fields), text = reply ?? "not found";
				Log?.WriteLine(endpoint + " device " + (fields.TryGetValue("DeviceID", out string device) ? device : "-") + ": " + text);
				byte[] body = Encoding.UTF8.GetBytes(text);
				HttpListenerResponse response = context.Response;
				response.StatusCode = reply == null ? 404 : 200;
				response.ContentType = "text/plain; charset=utf-8";
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception)
			{
				try { context.Response.Abort(); } catch (Exception) { }
			}
		}

		/// <summary>Reads "a=1&amp;b=2" with one url-decoding; later keys overwrite earlier ones (so the body wins over the query).</summary>
		static void ParseForm(string text, IDictionary<string, string> fields)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				fields[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
	}
}
