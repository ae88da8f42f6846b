// Stand-in for the TALNETRO platform's backend server: a small HTTP server on 127.0.0.1 that
// answers each call NetworkCommunication makes in the shape NetworkRequest.SetData reads, a JSON
// array [{"code":N}, data, timestamp] with status 200. It keeps what it is sent and answers from
// that: the credentials it issued at login, the progress and score of each submit, the bonus
// credits it granted, and every request with its fields and headers; the bundle call answers
// code 1 (an update is available) while the app version it holds is newer than the app's. It
// checks only what it can: the secret and the digest are built from placeholders, so they are
// recorded, not checked; the submit and the bonus credit need app credentials it issued, else 412
// code 11 (user not logged in). A test forces the next answer of a path with ForceNext (e.g. 200
// code 1, 412 code 2, 401, 500).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BackendStandIn
{
	/// <summary>One request as it arrived.</summary>
	public class ReceivedRequest
	{
		public string Path;
		/// <summary>The form fields in the order they were sent.</summary>
		public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string Body;

		/// <summary>The first field of that name, or null.</summary>
		public string Field(string name)
		{
			foreach (var f in Fields)
				if (f.Key == name)
					return f.Value;
			return null;
		}
	}

	/// <summary>What one login issued. The user id stays with the device; the rest is new each login.</summary>
	public class Credentials
	{
		public string DeviceId;
		public string UserId;
		public string AccessToken;
		public string AppId;
		public string AppToken;
	}

	public class BonusCredit
	{
		public string UserId;
		public string GameName;
		public string EventId;
		public int Count;
		public string Code;
	}

	public class BackendServer
	{
		public const string LoginPath = "/user/login";
		public const string CheckVersionPath = "/app/version";
		public const string GetAssetBundlePath = "/app/bundle";
		public const string AssetBundleLoadedPath = "/app/bundle/loaded";
		public const string GetTalnetroAdsPath = "/ads";
		public const string AddAppBonusCreditPath = "/user/bonus";
		public const string BackupPath = "/backup";
		public const string CheckConnectionPath = "/connection";
		public const string SubmitScorePath = "/game/score";

		/// <summary>The bundle version call answers with this number.</summary>
		public int BundleVersion = 1;
		/// <summary>
		/// The app version the server holds: the version check answers with it (null: the
		/// fullversion the app sent), and the bundle call answers code 1 while it is newer.
		/// </summary>
		public string AppVersion;

		public readonly List<ReceivedRequest> Requests = new List<ReceivedRequest>();
		/// <summary>Every login's credentials, oldest first.</summary>
		public readonly List<Credentials> Issued = new List<Credentials>();
		/// <summary>Progress kept per user id; a test may put some there first.</summary>
		public readonly Dictionary<string, string> Progress = new Dictionary<string, string>();
		/// <summary>The last submitted score per user id.</summary>
		public readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
		public readonly List<BonusCredit> BonusCredits = new List<BonusCredit>();
		/// <summary>Ads by id, each as JSON text; the ads call answers with those asked for.</summary>
		public readonly Dictionary<string, string> Ads = new Dictionary<string, string>();

		private class Forced
		{
			public int Status;
			public int Code;
			public string Data;
		}

		private readonly object _lock = new object();
		private readonly Dictionary<string, Queue<Forced>> _forced = new Dictionary<string, Queue<Forced>>();
		private readonly Dictionary<string, string> _userIdsByDevice = new Dictionary<string, string>();
		private HttpListener _listener;
		private Thread _thread;

		public string Url { get; private set; }

		/// <summary>Starts listening on 127.0.0.1 at a free port and returns "http://127.0.0.1:PORT".</summary>
		public string Start()
		{
			for (int attempt = 0; _listener == null; attempt++)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();

				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
					_listener = listener;
					Url = "http://127.0.0.1:" + port;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (attempt >= 9)
						throw;
				}
			}

			_thread = new Thread(Serve) { IsBackground = true, Name = "BackendServer" };
			_thread.Start();
			return Url;
		}

		/// <summary>Stops listening; calls then get no answer (connection refused).</summary>
		public void Stop()
		{
			if (_listener == null)
				return;
			_listener.Stop();
			_listener.Close();
			_listener = null;
			_thread.Join(2000);
		}

		/// <summary>
		/// The next request to path is answered with this status and code (it is still recorded). Its
		/// data is the given text; without one, a status 200 with a code of 0 or more carries the
		/// call's own data (the call takes effect as usual, e.g. code 1 with the bundle version), and
		/// any other answer carries empty text (the call takes no effect).
		/// </summary>
		public void ForceNext(string path, int status, int code, string data = null)
		{
			lock (_lock)
			{
				if (!_forced.ContainsKey(path))
					_forced[path] = new Queue<Forced>();
				_forced[path].Enqueue(new Forced { Status = status, Code = code, Data = data });
			}
		}

		/// <summary>The last request received on path, or null.</summary>
		public ReceivedRequest Last(string path)
		{
			lock (_lock)
				return Requests.LastOrDefault(r => r.Path == path);
		}

		private void Serve()
		{
			HttpListener listener = _listener;
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}

				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("BackendServer: " + e);
					try { context.Response.Abort(); } catch (Exception) { }
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			var received = new ReceivedRequest { Path = context.Request.Url.AbsolutePath };
			foreach (string name in context.Request.Headers.AllKeys)
				received.Headers[name] = context.Request.Headers[name];
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				received.Body = reader.ReadToEnd();
			foreach (string pair in received.Body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = pair.IndexOf('=');
				string key = equals < 0 ? pair : pair.Substring(0, equals);
				string value = equals < 0 ? "" : pair.Substring(equals + 1);
				received.Fields.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value)));
			}

			int status;
			int code;
			JToken data;
			lock (_lock)
			{
				Requests.Add(received);
				Queue<Forced> forced;
				if (_forced.TryGetValue(received.Path, out forced) && forced.Count > 0)
				{
					Forced next = forced.Dequeue();
					data = next.Data ?? "";
					if (next.Data == null && next.Status == 200 && next.Code >= 0)
					{
						Handle(received, out status, out code, out data);
					}
					status = next.Status;
					code = next.Code;
				}
				else
				{
					Handle(received, out status, out code, out data);
				}
			}

			var answer = new JArray(new JObject(new JProperty("code", code)), data, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			byte[] body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		/// <summary>The call's own answer, from what the server keeps. Data is never null: SetData reads it as text.</summary>
		private void Handle(ReceivedRequest request, out int status, out int code, out JToken data)
		{
			status = 200;
			code = 0;
			data = "";
			switch (request.Path)
			{
				case LoginPath:
				{
					Credentials issued = IssueCredentials(request.Field("deviceId") ?? "");
					data = new JObject(
						new JProperty("userId", issued.UserId),
						new JProperty("accessToken", issued.AccessToken),
						new JProperty("appId", issued.AppId),
						new JProperty("appToken", issued.AppToken));
					break;
				}
				case CheckVersionPath:
					data = AppVersion ?? request.Field("fullversion") ?? "";
					break;
				case GetAssetBundlePath:
					// Code 1: an update is available, the held app version being newer than the app's.
					Version held, app;
					if (Version.TryParse(AppVersion, out held) && Version.TryParse(request.Field("fullversion"), out app) && held > app)
						code = 1;
					data = BundleVersion;
					break;
				case GetTalnetroAdsPath:
					var ads = new JArray();
					foreach (string id in (request.Field("talnetroAdIds") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						if (Ads.ContainsKey(id))
							ads.Add(JToken.Parse(Ads[id]));
					data = ads;
					break;
				case AddAppBonusCreditPath:
				{
					Credentials user = FindUser(request);
					if (user == null)
					{
						status = 412;
						code = 11;
						break;
					}
					int count;
					int.TryParse(request.Field("count"), out count);
					BonusCredits.Add(new BonusCredit
					{
						UserId = user.UserId,
						GameName = request.Field("gameName"),
						EventId = request.Field("eventId"),
						Count = count,
						Code = request.Field("code")
					});
					data = count;
					break;
				}
				case SubmitScorePath:
				{
					Credentials user = FindUser(request);
					if (user == null)
					{
						status = 412;
						code = 11;
						break;
					}
					int score;
					int.TryParse(request.Field("score"), out score);
					Scores[user.UserId] = score;
					string sent = request.Field("progress") ?? "";
					string kept;
					if (!Progress.TryGetValue(user.UserId, out kept) || !IsFurther(kept, sent))
						Progress[user.UserId] = sent;
					data = Progress[user.UserId];
					break;
				}
				case AssetBundleLoadedPath:
				case BackupPath:
				case CheckConnectionPath:
					break;
				default:
					status = 404;
					code = 30;
					break;
			}
		}

		private Credentials IssueCredentials(string deviceId)
		{
			string userId;
			if (!_userIdsByDevice.TryGetValue(deviceId, out userId))
			{
				userId = "user" + (_userIdsByDevice.Count + 1);
				_userIdsByDevice[deviceId] = userId;
			}
			var issued = new Credentials
			{
				DeviceId = deviceId,
				UserId = userId,
				AccessToken = Guid.NewGuid().ToString("N"),
				AppId = "app" + (Issued.Count + 1),
				AppToken = Guid.NewGuid().ToString("N")
			};
			Issued.Add(issued);
			return issued;
		}

		/// <summary>The user whose issued app id and app token the request carries, or null.</summary>
		private Credentials FindUser(ReceivedRequest request)
		{
			string appId = request.Field("appId");
			string appToken = request.Field("appToken");
			return Issued.LastOrDefault(c => c.AppId == appId && c.AppToken == appToken);
		}

		/// <summary>
		/// Progress is one star digit per unlocked level: kept progress is further when it has more
		/// levels, or as many with more stars; then a submit does not replace it.
		/// </summary>
		private static bool IsFurther(string kept, string sent)
		{
			if (kept.Length != sent.Length)
				return kept.Length > sent.Length;
			return kept.Where(char.IsDigit).Sum(c => c - '0') > sent.Where(char.IsDigit).Sum(c => c - '0');
		}
	}
}
