// Stand-in for the Unity engine (WWW, WWWForm): real HTTP through System.Net.Http; the reply arrives
// while frames run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}
	}

	public class WWW : IDisposable
	{
		private static readonly HttpClient s_Client = new HttpClient();
		private static int s_InFlight;

		/// <summary>Waits up to a frame's real time for the requests in flight, so that game time does not run ahead of the replies.</summary>
		internal static void WaitForReplies()
		{
			System.Threading.SpinWait.SpinUntil(() => s_InFlight == 0, (int)(Engine.FrameStep * 1000f));
		}

		private readonly string m_Url;
		private byte[] m_Bytes;
		private string m_Error;
		private long m_Received;
		private long m_Length = -1;
		private volatile bool m_Done;
		private AssetBundle m_Bundle;
		private string m_CacheKey;

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			m_Url = url;
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (form != null)
				request.Content = new FormUrlEncodedContent(form.fields);
			System.Threading.Interlocked.Increment(ref s_InFlight);
			Task.Run(() => Fetch(request));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			// This always downloads and ignores crc. Unity serves a cached version without
			// downloading and checks a nonzero crc.
			WWW www = new WWW(url);
			www.m_CacheKey = url + "#" + version;
			return www;
		}

		private async Task Fetch(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
				{
					m_Length = response.Content.Headers.ContentLength ?? -1;
					MemoryStream data = new MemoryStream();
					using (Stream body = await response.Content.ReadAsStreamAsync())
					{
						byte[] buffer = new byte[8192];
						int n;
						while ((n = await body.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							data.Write(buffer, 0, n);
							m_Received += n;
						}
					}
					m_Bytes = data.ToArray();
					if (!response.IsSuccessStatusCode)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.GetBaseException().Message;
			}
			m_Done = true;
			System.Threading.Interlocked.Decrement(ref s_InFlight);
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return m_Done; }
		}

		public float progress
		{
			get { return m_Done ? 1f : (m_Length > 0 ? (float)m_Received / m_Length : 0f); }
		}

		public string error
		{
			get { return m_Done ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && m_Done && m_Error == null)
				{
					try
					{
						m_Bundle = new AssetBundle(m_Bytes);
						if (m_CacheKey != null)
							Caching.cached.Add(m_CacheKey);
					}
					catch (InvalidDataException)
					{
						Debug.LogError("The asset bundle '" + m_Url + "' can't be loaded.");
					}
				}
				return m_Bundle;
			}
		}

		/// <summary>
		/// This does nothing, whereas Unity's Dispose stops a download that is still running.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
