// Stand-in for Unity's WWW download (engine): there is no network here; a local file (file:// URL or path) is read, anything else fails with a connection error one frame later.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly int m_doneFrame;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			m_doneFrame = Time.frameCount + 1;
			string file = url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			if (postData == null && !string.IsNullOrEmpty(file) && File.Exists(file)) m_bytes = File.ReadAllBytes(file);
			else m_error = "Cannot resolve destination host";
		}

		public string url { get; }
		public bool isDone => Time.frameCount >= m_doneFrame;
		public float progress => isDone ? 1f : 0f;
		public string error => isDone ? m_error : null;
		public byte[] bytes => isDone ? m_bytes : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		/// <summary>A blank texture (pixels are not decoded).</summary>
		public Texture2D texture => isDone && m_error == null ? new Texture2D(100, 100) { name = Path.GetFileName(url) } : null;
		public override bool keepWaiting => !isDone;
		public void Dispose() { }
	}
}
