// Stand-in for the Unity engine: WWW and WWWForm. A WWW sends a real HTTP request (HttpClient,
// no proxy) when it is made and is done when the constructor returns: POST when there is data,
// else GET. error is set only when no answer came (refused, timeout after 10 s, or a device
// without network, Host.Reachability NotReachable, which sends nothing); the status line is in
// responseHeaders["STATUS"], e.g. "HTTP/1.1 412 Precondition Failed".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };

		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			isDone = true;
			if (Host.Reachability == NetworkReachability.NotReachable)
			{
				error = "Cannot resolve destination host";
				return;
			}
			var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
				{
					if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					else
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			try
			{
				using (var response = client.Send(request))
				{
					using (var body = response.Content.ReadAsStream())
					using (var mem = new MemoryStream())
					{
						body.CopyTo(mem);
						bytes = mem.ToArray();
					}
					foreach (var h in response.Headers.Concat(response.Content.Headers))
						responseHeaders[h.Key] = string.Join(", ", h.Value);
					responseHeaders["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (TaskCanceledException) { error = "Request timeout"; }
			catch (HttpRequestException e) { error = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message; }
			catch (IOException e) { error = e.Message; }
		}

		/// <summary>Form-url-encoding: spaces as '+', the rest as %xx.</summary>
		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s ?? ""); }

		public void Dispose() { }
	}

	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		/// <summary>A fresh dictionary on each read.</summary>
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		/// <summary>The fields url-encoded, in the order they were added.</summary>
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
	}
}
