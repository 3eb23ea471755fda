// A stand-in for the Unity engine (not Unity itself): WWW and WWWForm, real HTTP through System.Net.Http
// (file:// URLs read the local file). The request runs in the background; isDone turns true when it ends.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable, IAwaitable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string m_url;
		byte[] m_bytes = new byte[0];
		string m_error;
		volatile bool m_done;

		public WWW(string url)
		{
			m_url = url;
			Task.Run(() => Run(url));
		}

		async Task Run(string url)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				using (HttpResponseMessage res = await s_client.GetAsync(url).ConfigureAwait(false))
				{
					m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.GetBaseException().Message;
			}
			finally { m_done = true; }
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends; Unity's WWW reports a fraction while
		/// downloading.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return m_done && m_error == null ? AssetBundle.CreateFromMemoryImmediate(m_bytes) : null; } }
		bool IAwaitable.IsReady { get { return m_done; } }

		/// <summary>
		/// Empty here, so a running request keeps going; Unity's Dispose aborts it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}
}
