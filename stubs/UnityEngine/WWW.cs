// Stand-in for UnityEngine's WWW and WWWForm: real HTTP GET/POST and file:// reads in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>Fields of a POST, url-encoded.</summary>
	public class WWWForm {
		List<KeyValuePair<string, string>> m_pFields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_pFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data {
			get {
				List<string> parts = new List<string>();
				foreach (KeyValuePair<string, string> f in m_pFields) parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value ?? string.Empty));
				return System.Text.Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}

	/// <summary>A request running in the background.</summary>
	public class WWW : IDisposable {
		static readonly HttpClient s_pClient = new HttpClient();
		Task m_pTask;
		byte[] m_pBytes;
		string m_sError;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			m_pTask = Task.Run(() => fetch(url, form));
			Runtime.PendingRequests.Add(this);
		}

		async Task fetch(string url, WWWForm form) {
			try {
				if (url.StartsWith("file://")) {
					m_pBytes = System.IO.File.ReadAllBytes(url.Substring(7));
					return;
				}
				HttpResponseMessage res;
				if (form == null) {
					res = await s_pClient.GetAsync(url);
				} else {
					ByteArrayContent content = new ByteArrayContent(form.data);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					res = await s_pClient.PostAsync(url, content);
				}
				m_pBytes = await res.Content.ReadAsByteArrayAsync();
				if (!res.IsSuccessStatusCode) m_sError = string.Format("{0} {1}", (int)res.StatusCode, res.ReasonPhrase);
			} catch (Exception e) {
				m_sError = e.Message;
			}
		}

		/// <summary>Waits for the request to end (the frame driver's part).</summary>
		internal void Wait() { m_pTask.Wait(TimeSpan.FromSeconds(10)); }

		public string url { get; private set; }
		public bool isDone { get { return m_pTask.IsCompleted; } }
		public string error { get { return isDone ? m_sError : null; } }
		public byte[] bytes { get { return isDone ? m_pBytes : null; } }
		public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return Texture2D.FromPng(bytes); } }
		/// <summary>
		/// Gives a clip whose only set member is its name, the url, and decodes none of the bytes,
		/// unlike Unity, which builds the clip from the downloaded audio.
		/// </summary>
		public AudioClip audioClip { get { return bytes == null ? null : new AudioClip { name = url }; } }
		public void Dispose() { }

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}
}
