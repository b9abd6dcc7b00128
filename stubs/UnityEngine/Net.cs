// Stand-in for Unity's WWW, WWWForm, AssetBundle and Caching. A WWW makes a real HTTP request with
// HttpClient in the background (POST when it has a form); coroutines wait on it (it is a
// CustomYieldInstruction). Only loopback addresses (127.0.0.1, localhost) are reached: any other host
// ends at once with an error, as an unreachable host would. LoadFromCacheOrDownload keeps what it
// downloaded per (url, version) in memory, which Caching reads and cleans.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data = new byte[0];
		string failure;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers, (string, int)? cacheAs)
		{
			this.url = url;
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.IsLoopback) { failure = "Cannot connect to destination host"; done = true; return; }
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				foreach (KeyValuePair<string, string> h in headers)
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.SendAsync(request))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						else if (cacheAs != null && data.Length > 0) lock (Caching.cache) Caching.cache[cacheAs.Value] = data;
					}
				}
				catch (Exception e) { failure = e.Message; }
				done = true;
			});
		}

		public string url { get; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return done ? new TextAsset(data).text : ""; } }
		/// <summary>A new texture of the downloaded image; one that is no image gives 8×8, as in Unity.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && done && failure == null && data.Length > 0) bundle = new AssetBundle { name = url };
				return bundle;
			}
		}
		public override bool keepWaiting { get { return !done; } }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			lock (Caching.cache)
				if (Caching.cache.TryGetValue((url, version), out byte[] cached)) return new WWW(cached, url);
			return new WWW(url, null, null, (url, version));
		}
		WWW(byte[] cached, string url) { this.url = url; data = cached; done = true; }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0) fields.Append('&');
			fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		/// <summary>The fields url-encoded (application/x-www-form-urlencoded).</summary>
		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	/// <summary>A downloaded bundle; nothing is loaded from it (the repository has no bundles).</summary>
	public partial class AssetBundle : Object
	{
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		internal static readonly Dictionary<(string, int), byte[]> cache = new Dictionary<(string, int), byte[]>();
		public static bool IsVersionCached(string url, int version) { lock (cache) return cache.ContainsKey((url, version)); }
		public static bool CleanCache() { lock (cache) cache.Clear(); return true; }
	}
}
