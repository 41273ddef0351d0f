using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;


namespace SolteRex
{
	/// <summary>
	/// XML serialization of settings, device files and the data tables embedded in the program.
	/// </summary>
	public static class Xmler
	{
		/// <summary>
		/// Null on any failure: a missing, locked or damaged file.
		/// </summary>
		public static object LoadSerialize(string path, Type type)
		{
			try
			{
				using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					return new XmlSerializer(type).Deserialize(stream);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Writes through a temporary file, so a failed write leaves the old file as it was.
		/// </summary>
		public static void SaveSerialize(string path, object obj)
		{
			string dir = Path.GetDirectoryName(path);

			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}

			string temp = path + ".tmp";

			using (var stream = new FileStream(temp, FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(obj.GetType()).Serialize(stream, obj);
			}

			if (File.Exists(path))
			{
				File.Delete(path);
			}

			File.Move(temp, path);
		}


		/// <summary>
		/// Deserializes an XML file embedded in the program, named by a pack URI
		/// ("pack://application:,,,/Asm;component/Mirevel/Device/Base/Base.xml") or by its bare
		/// name ("Base.xml"). Resources are embedded under their path ("Mirevel/Device/Base/Base.xml");
		/// the path is matched first, then the bare name. Null when there is none.
		/// </summary>
		public static object LoadResource(string uri, Type type)
		{
			using (Stream stream = OpenResource(uri))
			{
				return stream == null ? null : new XmlSerializer(type).Deserialize(stream);
			}
		}


		public static Stream OpenResource(string uri)
		{
			string path = uri;
			int idx = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);

			if (idx >= 0)
			{
				path = path.Substring(idx + ";component/".Length);
			}
			else if (path.StartsWith("pack://application:,,,", StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring("pack://application:,,,".Length);
			}

			path = path.Replace('\\', '/').TrimStart('/');
			string bare = Path.GetFileName(path);

			Assembly assembly = typeof(Xmler).Assembly;
			string[] names = assembly.GetManifestResourceNames();
			string name = names.FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase))
				?? names.FirstOrDefault(n => string.Equals(Path.GetFileName(n), bare, StringComparison.OrdinalIgnoreCase));

			return name == null ? null : assembly.GetManifestResourceStream(name);
		}
	}
}
