// Stand-in for the Unity engine: WWW and WWWForm over real HTTP, with a host map (env UNITY_HOST_MAP) to loopback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(20) };
		internal static Dictionary<string, string> map;
		// "host=addr:port,host2=addr:port": http://host/... goes to http://addr:port/...
		public static IDictionary<string, string> MappedHosts => map ??= (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "")
			.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(e => e.Split('=', 2)).Where(kv => kv.Length == 2)
			.GroupBy(kv => kv[0].Trim()).ToDictionary(g => g.Key, g => g.Last()[1].Trim(), StringComparer.OrdinalIgnoreCase);

		readonly Task task;
		string _error;
		byte[] _bytes;

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.fields)) { }
		WWW(string url, HttpContent body)
		{
			string target = null;
			if (Uri.TryCreate(url, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https"))
				target = MappedHosts.TryGetValue(u.Host, out var to) ? "http://" + to + u.PathAndQuery : u.IsLoopback ? url : null;
			// Hosts that are neither mapped nor loopback fail here without a request, where Unity
			// sends it.
			if (target == null) { _error = "cannot resolve host"; task = Task.CompletedTask; return; }
			task = Task.Run(async () =>
			{
				try
				{
					using var req = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, target) { Content = body };
					using var res = await http.SendAsync(req);
					_bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
				catch (Exception e) { _error = e.InnerException?.Message ?? e.Message; }
			});
		}

		// A request completes within the frame that first asks about it, so runs repeat.
		public bool isDone { get { task.Wait(); return true; } }
		public string error { get { task.Wait(); return _error; } }
		byte[] bytes { get { task.Wait(); return _bytes ?? new byte[0]; } }
		public string text => Encoding.UTF8.GetString(bytes);
		/// <summary>
		/// Gives an empty Texture2D with no image data, where Unity decodes the downloaded image.
		/// </summary>
		public Texture2D texture => error == null && bytes.Length > 0 ? new Texture2D() : null;
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => fields.Add(new KeyValuePair<string, string>(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)));
	}
}
