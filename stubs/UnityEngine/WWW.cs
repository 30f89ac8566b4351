// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, to this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			task = run(form);
		}

		public bool isDone { get { return task.IsCompleted; } }

		async Task run(WWWForm form) {
			try {
				// Only this machine is reached: another host fails as with no network.
				if (!new Uri(url).IsLoopback) { throw new HttpRequestException("No network: " + new Uri(url).Host + " is not loopback"); }
				var response = form == null
					? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				foreach (var h in response.Headers) { responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value); }
				text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) { error = (int)response.StatusCode + " " + response.ReasonPhrase; }
			} catch (Exception e) {
				text = string.Empty;
				error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public void Dispose() { }
	}
}
