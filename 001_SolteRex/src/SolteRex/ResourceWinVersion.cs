using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;


namespace SolteRex
{
	/// <summary>
	/// One StringTable of StringFileInfo; its key is the language and code page, e.g. "041904b0".
	/// </summary>
	public class ResourceWinStringTable
	{
		private readonly ResourceWinVersion.VersionBlock _block;

		internal ResourceWinStringTable(ResourceWinVersion.VersionBlock block)
		{
			_block = block;
		}

		/// <summary>
		/// String value including its terminating NUL, or null when missing. Setting adds the entry
		/// if needed and appends a NUL when the value lacks one.
		/// </summary>
		public object this[string key]
		{
			get
			{
				ResourceWinVersion.VersionBlock item = Find(key);
				return item == null ? null : Encoding.Unicode.GetString(item.Value);
			}
			set
			{
				ResourceWinVersion.VersionBlock item = Find(key);
				if (item == null)
				{
					item = new ResourceWinVersion.VersionBlock(key);
					_block.Children.Add(item);
				}
				string text = Convert.ToString(value, CultureInfo.InvariantCulture);
				item.Type = 1;
				item.Value = Encoding.Unicode.GetBytes(text.EndsWith("\0", StringComparison.Ordinal) ? text : text + "\0");
			}
		}

		private ResourceWinVersion.VersionBlock Find(string key)
		{
			return _block.Children.Find(b => string.Equals(b.Key, key, StringComparison.OrdinalIgnoreCase));
		}
	}


	/// <summary>StringFileInfo block: one string table per language.</summary>
	public class ResourceWinStringFileInfo
	{
		private readonly List<ResourceWinStringTable> _tables;

		internal ResourceWinStringFileInfo(ResourceWinVersion.VersionBlock block)
		{
			_tables = block.Children.ConvertAll(b => new ResourceWinStringTable(b));
		}

		/// <summary>The first string table, or null when there is none.</summary>
		public ResourceWinStringTable Default
		{
			get { return _tables.Count > 0 ? _tables[0] : null; }
		}
	}


	/// <summary>
	/// Reads and writes the version resource (RT_VERSION, VS_VERSIONINFO) of a PE file in managed
	/// code only, so it also works under Mono.
	/// </summary>
	public class ResourceWinVersion
	{
		private const uint FIXED_SIGNATURE = 0xFEEF04BD;
		private const int FIXED_SIZE = 52;
		private static readonly int[] _versionParts = {2, 0, 6, 4};     // offsets of the words a, b, c, d in an MS/LS pair

		private VersionBlock _root;                                     // VS_VERSIONINFO, null until loaded
		private readonly Dictionary<string, object> _resources = new Dictionary<string, object>();

		/// <summary>"StringFileInfo" gives a ResourceWinStringFileInfo.</summary>
		public Dictionary<string, object> Resources
		{
			get { return _resources; }
		}

		/// <summary>dwFileVersionMS/LS of VS_FIXEDFILEINFO as "a.b.c.d".</summary>
		public string FileVersion
		{
			get { return GetVersion(8); }
			set { SetVersion(8, value); }
		}

		/// <summary>dwProductVersionMS/LS of VS_FIXEDFILEINFO as "a.b.c.d".</summary>
		public string ProductVersion
		{
			get { return GetVersion(16); }
			set { SetVersion(16, value); }
		}

		/// <summary>Throws on a file that is not PE or has no version resource.</summary>
		public void LoadFrom(string path)
		{
			byte[] file = File.ReadAllBytes(path);
			PeLayout layout = new PeLayout(file);
			VersionBlock root = VersionBlock.Read(file, layout.DataPos, layout.DataPos + layout.DataSize, layout.DataPos);
			Require(root.Key == "VS_VERSION_INFO", "Bad VS_VERSIONINFO block");
			if (root.Value.Length < FIXED_SIZE || BitConverter.ToUInt32(root.Value, 0) != FIXED_SIGNATURE)
			{
				// no fixed info in the file: a blank one is made
				root.Value = new byte[FIXED_SIZE];
				BitConverter.GetBytes(FIXED_SIGNATURE).CopyTo(root.Value, 0);
				BitConverter.GetBytes(0x00010000u).CopyTo(root.Value, 4);
			}

			_resources.Clear();
			VersionBlock strings = root.Children.Find(b => b.Key == "StringFileInfo");
			if (strings != null)
			{
				_resources["StringFileInfo"] = new ResourceWinStringFileInfo(strings);
			}
			_root = root;
		}

		/// <summary>
		/// Rebuilds the resource and writes it in place over the old one; throws when it does not fit
		/// into the old size plus the free room after it.
		/// </summary>
		public void SaveTo(string path)
		{
			Require(_root != null, "No version resource is loaded");
			List<byte> blob = new List<byte>();
			_root.Write(blob);
			PeLayout layout = new PeLayout(File.ReadAllBytes(path));
			Require(layout.DataPos + blob.Count <= layout.Limit, "The version resource does not fit into the file");

			// a shorter blob leaves zeros over the rest of the old data
			byte[] data = new byte[Math.Max(blob.Count, layout.DataSize)];
			blob.CopyTo(data, 0);
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Write))
			{
				stream.Position = layout.DataPos;
				stream.Write(data, 0, data.Length);
				stream.Position = layout.EntryPos + 4;
				stream.Write(BitConverter.GetBytes((uint)blob.Count), 0, 4);
			}
		}

		private string GetVersion(int offset)
		{
			Converter<int, string> part = p => BitConverter.ToUInt16(_root.Value, offset + p).ToString(CultureInfo.InvariantCulture);
			return _root == null ? null : string.Join(".", Array.ConvertAll(_versionParts, part));
		}

		// Missing trailing parts are zero
		private void SetVersion(int offset, string text)
		{
			Require(_root != null, "No version resource is loaded");
			string[] parts = (text ?? "").TrimEnd('\0', ' ').Split('.', ',');
			if (parts.Length > 4)
			{
				throw new FormatException("Version is not a.b.c.d: " + text);
			}
			for (int i = 0; i < 4; i++)
			{
				ushort part = i < parts.Length ? ushort.Parse(parts[i].Trim(), NumberStyles.None, CultureInfo.InvariantCulture) : (ushort)0;
				BitConverter.GetBytes(part).CopyTo(_root.Value, offset + _versionParts[i]);
			}
		}

		private static void Require(bool ok, string message)
		{
			if (!ok)
			{
				throw new InvalidDataException(message);
			}
		}

		private static int ReadU16(byte[] b, int pos)
		{
			Require(pos >= 0 && pos <= b.Length - 2, "Read past the end of the data");
			return BitConverter.ToUInt16(b, pos);
		}

		private static uint ReadU32(byte[] b, int pos)
		{
			Require(pos >= 0 && pos <= b.Length - 4, "Read past the end of the data");
			return BitConverter.ToUInt32(b, pos);
		}

		// 32-bit alignment of positions counted from the blob start
		private static int Align(int pos, int start)
		{
			return pos + ((start - pos) & 3);
		}

		/// <summary>
		/// One node of the version tree: wType (1 = text), szKey, value bytes and children.
		/// </summary>
		internal sealed class VersionBlock
		{
			public string Key;
			public int Type;
			public byte[] Value = new byte[0];
			public readonly List<VersionBlock> Children = new List<VersionBlock>();

			public VersionBlock(string key)
			{
				Key = key;
			}

			// Reads the node at pos within limit; alignment is counted from the blob start
			public static VersionBlock Read(byte[] b, int pos, int limit, int start)
			{
				int end = pos + ReadU16(b, pos);
				int valueLength = ReadU16(b, pos + 2);
				Require(end >= pos + 6 && end <= limit, "Bad version block length");

				StringBuilder key = new StringBuilder();
				int p = pos + 6;
				while (p + 2 <= end && ReadU16(b, p) != 0)
				{
					key.Append((char)ReadU16(b, p));
					p += 2;
				}

				// text values count UTF-16 chars including the NUL, binary ones bytes
				VersionBlock block = new VersionBlock(key.ToString()) {Type = ReadU16(b, pos + 4)};
				p = Math.Min(Align(p + 2, start), end);
				int size = Math.Min(block.Type == 1 ? valueLength * 2 : valueLength, end - p);
				block.Value = new byte[size];
				Array.Copy(b, p, block.Value, 0, size);
				for (p = Align(p + size, start); p + 6 <= end && ReadU16(b, p) != 0; p = Align(p + ReadU16(b, p), start))
				{
					block.Children.Add(Read(b, p, end, start));
				}
				return block;
			}

			// wLength covers the node up to its last byte, without trailing padding
			public void Write(List<byte> b)
			{
				b.AddRange(new byte[Align(b.Count, 0) - b.Count]);
				int start = b.Count;
				int valueLength = Type == 1 ? Value.Length / 2 : Value.Length;
				b.AddRange(new byte[] {0, 0, (byte)valueLength, (byte)(valueLength >> 8), (byte)Type, 0});
				b.AddRange(Encoding.Unicode.GetBytes(Key + "\0"));
				b.AddRange(new byte[Align(b.Count, 0) - b.Count]);
				b.AddRange(Value);
				foreach (VersionBlock child in Children)
				{
					child.Write(b);
				}
				int length = b.Count - start;
				Require(length <= 0xFFFF && valueLength <= 0xFFFF, "Version resource block is too long");
				b[start] = (byte)length;
				b[start + 1] = (byte)(length >> 8);
			}
		}

		/// <summary>
		/// Finds the version resource in a PE file: its data entry, its data and the room after it.
		/// </summary>
		private sealed class PeLayout
		{
			private readonly byte[] _file;
			private readonly int _sections;
			private readonly int _sectionCount;
			private readonly int _rsrc;

			public readonly int EntryPos;   // IMAGE_RESOURCE_DATA_ENTRY
			public readonly int DataPos;
			public readonly int DataSize;
			public readonly int Limit;      // the data may grow up to here

			public PeLayout(byte[] file)
			{
				_file = file;
				int pe = file.Length >= 0x40 && file[0] == 'M' && file[1] == 'Z' ? (int)ReadU32(file, 0x3C) : -1;
				int magic = pe > 0 && pe <= file.Length - 26 && ReadU32(file, pe) == 0x00004550 ? ReadU16(file, pe + 24) : 0;
				Require(magic == 0x10B || magic == 0x20B, "Not a PE file");
				_sectionCount = ReadU16(file, pe + 6);
				_sections = pe + 24 + ReadU16(file, pe + 20);
				int dirs = pe + 24 + (magic == 0x10B ? 96 : 112);
				uint rsrcRva = ReadU32(file, dirs - 4) > 2 ? ReadU32(file, dirs + 16) : 0;
				Require(rsrcRva != 0, "The file has no version resource");
				int sectionEnd;
				_rsrc = RvaToOffset(rsrcRva, out sectionEnd);
				Require(_rsrc >= 0, "Resource directory is outside the file sections");
				long rsrcEnd = _rsrc + (long)ReadU32(file, dirs + 20);

				// RT_VERSION (16) -> first name -> first language -> data entry
				uint entry = Entry(SubDir(Entry(SubDir(Entry(_rsrc, 16)), -1)), -1);
				Require((entry & 0x80000000) == 0, "Bad resource directory");
				EntryPos = _rsrc + (int)entry;
				DataPos = RvaToOffset(ReadU32(file, EntryPos), out sectionEnd);
				DataSize = (int)ReadU32(file, EntryPos + 4);
				Require(DataPos >= 0 && DataSize >= 6 && DataSize <= file.Length - DataPos, "Bad version resource data");

				// room ends at the section end, the resource directory end or the next resource item
				long limit = DataPos >= _rsrc && DataPos + DataSize <= rsrcEnd ? Math.Min(sectionEnd, rsrcEnd) : sectionEnd;
				List<int> used = new List<int>();
				Collect(_rsrc, 0, used);
				foreach (int pos in used)
				{
					limit = pos > DataPos ? Math.Min(limit, pos) : limit;
				}
				Limit = (int)Math.Max(limit, DataPos + DataSize);
			}

			// File offset of an RVA, or -1 outside the sections' raw data
			private int RvaToOffset(uint rva, out int sectionEnd)
			{
				for (int s = _sections; s < _sections + _sectionCount * 40; s += 40)
				{
					uint va = ReadU32(_file, s + 12);
					uint rawSize = ReadU32(_file, s + 16);
					uint rawPtr = ReadU32(_file, s + 20);
					if (rva >= va && rva - va < rawSize)
					{
						sectionEnd = (int)Math.Min((long)rawPtr + rawSize, _file.Length);
						return (int)(rawPtr + (rva - va));
					}
				}
				sectionEnd = -1;
				return -1;
			}

			// OffsetToData of the entry with the given id, or of the first entry when id < 0
			private uint Entry(int dir, int id)
			{
				int count = ReadU16(_file, dir + 12) + ReadU16(_file, dir + 14);
				for (int e = dir + 16; e < dir + 16 + count * 8; e += 8)
				{
					if (id < 0 || ReadU32(_file, e) == (uint)id)
					{
						return ReadU32(_file, e + 4);
					}
				}
				throw new InvalidDataException("The file has no version resource");
			}

			private int SubDir(uint offset)
			{
				Require((offset & 0x80000000) != 0, "Bad resource directory");
				return _rsrc + (int)(offset & 0x7FFFFFFF);
			}

			// File offsets of all resource directories, names, data entries and data
			private void Collect(int dir, int depth, List<int> used)
			{
				used.Add(dir);
				int count = ReadU16(_file, dir + 12) + ReadU16(_file, dir + 14);
				for (int e = dir + 16; e < dir + 16 + count * 8; e += 8)
				{
					uint name = ReadU32(_file, e);
					uint offset = ReadU32(_file, e + 4);
					if ((name & 0x80000000) != 0)
					{
						used.Add(_rsrc + (int)(name & 0x7FFFFFFF));
					}
					if ((offset & 0x80000000) != 0 && depth < 2)
					{
						Collect(SubDir(offset), depth + 1, used);
					}
					else if ((offset & 0x80000000) == 0)
					{
						// a data entry and its data; -1 (outside the sections) is ignored
						int sectionEnd;
						used.Add(_rsrc + (int)offset);
						used.Add(RvaToOffset(ReadU32(_file, _rsrc + (int)offset), out sectionEnd));
					}
				}
			}
		}
	}
}
