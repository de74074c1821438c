// Stand-in for the engine's WWW and WWWForm: real HTTP, done synchronously, sent to GAME_SERVER when that is set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
	}

	public class WWW
	{
		static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };

		public string url { get; }
		public string text { get; } = "";
		public string error { get; }

		public WWW(string url) : this(url, null) { }

		/// <summary>
		/// The constructor blocks until the response has been read or has failed, so text and error
		/// are final as soon as it returns, whereas Unity's WWW returns at once and fills them in
		/// later.
		/// </summary>
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				var req = new HttpRequestMessage(form is null ? HttpMethod.Get : HttpMethod.Post, Target(url));
				if (!(form is null)) req.Content = new FormUrlEncodedContent(form.fields);
				using (var resp = http.Send(req))
				using (var reader = new StreamReader(resp.Content.ReadAsStream(), Encoding.UTF8))
				{
					text = reader.ReadToEnd();
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { text = ""; error = "Request timeout"; }
			catch (HttpRequestException) { text = ""; error = "Cannot connect to destination host"; }
			catch (Exception ex) { text = ""; error = ex.Message; }
		}

		// With GAME_SERVER set, keep the URL's path and query and send it to that scheme, host and port.
		static Uri Target(string url)
		{
			var uri = new Uri(url, UriKind.Absolute);
			var server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server)) return uri;
			return new Uri(new Uri(server, UriKind.Absolute), uri.PathAndQuery);
		}
	}
}
