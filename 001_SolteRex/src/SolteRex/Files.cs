using System;
using System.IO;


namespace SolteRex
{
	/// <summary>
	/// File helpers that don't throw where a check is all the caller wants.
	/// </summary>
	public static class Files
	{
		public static bool IsExists(string path)
		{
			return File.Exists(path);
		}


		/// <summary>
		/// True for an existing, non-empty file.
		/// </summary>
		public static bool IsFile(string path)
		{
			try
			{
				return !string.IsNullOrEmpty(path) && File.Exists(path) && new FileInfo(path).Length > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}


		/// <summary>
		/// Extension in lower case without the point: "a\b.EXE" gives "exe".
		/// </summary>
		public static string GetFileExt(string path)
		{
			return Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
		}


		/// <summary>
		/// The path without its extension: "a\b.sbin" gives "a\b".
		/// </summary>
		public static string RemoveExt(string path)
		{
			string ext = Path.GetExtension(path);
			return path.Substring(0, path.Length - ext.Length);
		}


		/// <summary>
		/// The file's bytes, or null when it can't be read (Sbin.DecodeFile then reports
		/// ErrOpenFile).
		/// </summary>
		public static byte[] Read(string path)
		{
			try
			{
				return File.ReadAllBytes(path);
			}
			catch (Exception)
			{
				return null;
			}
		}


		public static void Write(string path, byte[] buffer)
		{
			File.WriteAllBytes(path, buffer);
		}


		/// <summary>
		/// Deletes the file if it is there; failures are ignored.
		/// </summary>
		public static void DeleteFile(string path)
		{
			try
			{
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception) {}
		}


		public static bool IsEmptyDir(string path)
		{
			return Directory.GetFileSystemEntries(path).Length == 0;
		}
	}
}
