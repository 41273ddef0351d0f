using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace SolteRex
{
	/// <summary>
	/// Resources of the program: images for WPF and files embedded in the assembly.
	/// </summary>
	public static class ResourcesWpf
	{
		/// <summary>
		/// Null when the image can't be loaded.
		/// </summary>
		public static ImageSource LoadImageSource(string uri)
		{
			try
			{
				return BitmapFrame.Create(new Uri(uri, UriKind.RelativeOrAbsolute));
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// Text of an embedded file (UTF-8), empty when there is none.
		/// </summary>
		public static string ReadText(string uri)
		{
			using (Stream stream = Xmler.OpenResource(uri))
			{
				if (stream == null)
				{
					return "";
				}

				using (var reader = new StreamReader(stream))
				{
					return reader.ReadToEnd();
				}
			}
		}


		/// <summary>
		/// Copies an embedded file into a folder (relative to the program's folder; "" is the
		/// program's folder itself), unless a file of that name is already there.
		/// </summary>
		public static void CopyContent(string uri, string destDir)
		{
			string dir = Path.Combine(SLibX.DirName ?? "", destDir);
			string path = Path.Combine(dir, Path.GetFileName(uri.Replace('\\', '/')));

			if (File.Exists(path))
			{
				return;
			}

			using (Stream stream = Xmler.OpenResource(uri))
			{
				if (stream == null)
				{
					return;
				}

				Directory.CreateDirectory(dir);

				using (var file = File.Create(path))
				{
					stream.CopyTo(file);
				}
			}
		}
	}
}
