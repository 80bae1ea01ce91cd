// Stand-in for the Unity engine: assets. Art and sound are blank holders named after their file; a
// text asset holds the file's bytes; an asset bundle is a zip of one data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Font : Object
	{
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_Bytes); }
		}
	}

	public static class Resources
	{
		/// <summary>Reads the asset at a file path (the editor's way, used by the Develop path).</summary>
		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			return Assets.Make(Path.GetFileNameWithoutExtension(assetPath), File.Exists(assetPath) ? File.ReadAllBytes(assetPath) : null, type);
		}
	}

	internal static class Assets
	{
		/// <summary>
		/// The asset of the given type from the file's bytes. With no file, a text asset is missing
		/// (null) and any other asset is a blank one named after it.
		/// </summary>
		internal static Object Make(string name, byte[] bytes, Type type)
		{
			if (type == typeof(TextAsset))
				return bytes == null ? null : new TextAsset(name, bytes);
			if (type == typeof(GameObject))
				return Prefab.Load(name, bytes);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Prefab.Load(name, bytes);
				return go.GetComponent(type) ?? AddToAsset(go, type);
			}
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}

		private static Component AddToAsset(GameObject asset, Type type)
		{
			Engine.Suspend();
			Component c = asset.AddComponent(type);
			Engine.Resume();
			Engine.MakeAsset(asset);
			return c;
		}
	}

	public sealed class AssetBundle : Object
	{
		private Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();

		internal AssetBundle(byte[] zip)
		{
			using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					if (entry.Length == 0 && entry.FullName.EndsWith("/"))
						continue;
					MemoryStream data = new MemoryStream();
					using (Stream s = entry.Open())
						s.CopyTo(data);
					m_Entries[entry.FullName] = data.ToArray();
				}
			}
		}

		/// <summary>The entry whose file name, without its extension, is the given name.</summary>
		public Object Load(string name, Type type)
		{
			foreach (KeyValuePair<string, byte[]> entry in m_Entries)
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(entry.Key), name, StringComparison.OrdinalIgnoreCase))
					return Assets.Make(name, entry.Value, type);
			}
			return Assets.Make(name, null, type);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Entries.Clear();
			destroyed = true;
		}
	}

	/// <summary>What this run has downloaded, by address and version.</summary>
	public static class Caching
	{
		internal static readonly HashSet<string> cached = new HashSet<string>();

		public static bool ready
		{
			get { return true; }
		}

		public static bool IsVersionCached(string url, int version)
		{
			return cached.Contains(url + "#" + version);
		}
	}
}
