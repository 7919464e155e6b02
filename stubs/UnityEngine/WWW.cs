// Stand-in for the Unity engine: WWW fetches http(s):// through HttpClient and file:// from disk on a
// background task; a coroutine yields it until isDone, which is never in the frame the WWW was made.
// texture reads the PNG's size from its IHDR chunk.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_http = new HttpClient();
		readonly Task m_task;
		readonly int m_frame = Host.FrameCount;
		byte[] m_bytes;
		string m_error;

		public WWW(string url)
		{
			this.url = url;
			m_task = Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { m_bytes = File.ReadAllBytes(new Uri(url).LocalPath); return; }
					using (HttpResponseMessage r = await s_http.GetAsync(url))
					{
						if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
						else m_bytes = await r.Content.ReadAsByteArrayAsync();
					}
				}
				catch (Exception e) { m_error = e.Message; }
			});
		}

		public string url { get; }
		public bool isDone { get { return m_task.IsCompleted && Host.FrameCount > m_frame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		// Not a PNG: Unity's 8x8 placeholder.
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R';
				return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
			}
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		public void Dispose() { }
	}
}
