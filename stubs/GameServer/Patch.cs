// Stand-in for the patch server: the revision list and the asset bundles, each a zip of one folder
// of the data folder, built when asked.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameServer
{
	public static class Patch
	{
		/// <summary>The file at the path, or null when there is none.</summary>
		public static byte[] Get(Server server, string path)
		{
			string[] parts = path.Trim('/').Split('/');
			if (parts.Length == 1 && parts[0] == "patchRevisionInfo.txt")
				return Encoding.UTF8.GetBytes(RevisionInfo(server));
			if (parts.Length == 2 && parts[0] == server.PatchVersion.ToString() && parts[1].EndsWith(".assetbundle"))
				return Bundle(server, Path.GetFileNameWithoutExtension(parts[1]));
			return null;
		}

		/// <summary>Line 0 the patch code, line 1 unused, then "key,version,crc" for each folder of the data folder.</summary>
		public static string RevisionInfo(Server server)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(server.PatchVersion).Append('\n');
			sb.Append("bundles\n");
			string[] folders = Directory.GetDirectories(server.DataPath);
			System.Array.Sort(folders, System.StringComparer.Ordinal);
			foreach (string folder in folders)
				sb.Append(Path.GetFileName(folder)).Append(',').Append(server.PatchVersion).Append(",0\n");
			return sb.ToString();
		}

		private static byte[] Bundle(Server server, string key)
		{
			string folder = Path.Combine(server.DataPath, key);
			if (!Directory.Exists(folder))
				return null;
			MemoryStream zip = new MemoryStream();
			using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			{
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					archive.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
			}
			return zip.ToArray();
		}
	}
}
