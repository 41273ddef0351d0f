using System;
using System.IO;
using System.Reflection;


namespace SolteRex
{
	/// <summary>
	/// Version of a module: the program itself (UpdateFromAssembly) or an external .exe whose
	/// version resource was read (UpdateFromExternal).
	/// </summary>
	public class ModuleVersion
	{
		private string		_title;
		private Version		_version;
		private DateTime	_dateTime;


		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}


		/// <summary>
		/// Build date and time of the module, as text.
		/// </summary>
		public string DateTimeText
		{
			get { return _dateTime.ToString("dd.MM.yyyy HH:mm:ss"); }
		}


		public ModuleVersion()
		{
			_title = "";
			_version = new Version(0, 0, 0, 0);
			_dateTime = DateTime.MinValue;
		}


		/// <summary>
		/// Title from the product (or title) attribute of the entry assembly, version from its
		/// assembly version, date from the time its file was written.
		/// </summary>
		public void UpdateFromAssembly()
		{
			Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();

			var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
			var title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));

			_title = product?.Product ?? title?.Title ?? assembly.GetName().Name;
			_version = assembly.GetName().Version ?? new Version(0, 0, 0, 0);

			try
			{
				_dateTime = File.GetLastWriteTime(assembly.Location);
			}
			catch (Exception)
			{
				_dateTime = DateTime.MinValue;
			}
		}


		/// <summary>
		/// Version string "a.b.c.d" and title as read from another module; a string that is not a
		/// version gives 0.0.0.0.
		/// </summary>
		public void UpdateFromExternal(string version, string title)
		{
			_title = title;

			Version parsed;
			_version = Version.TryParse(version.Replace(',', '.').Replace(" ", ""), out parsed) ? parsed : new Version(0, 0, 0, 0);
		}


		/// <summary>
		/// All four parts, as the version resource of an assembly stores them: "1.2.3.4".
		/// </summary>
		public string ToStringAssembly()
		{
			return string.Format("{0}.{1}.{2}.{3}", _version.Major, _version.Minor, Math.Max(_version.Build, 0), Math.Max(_version.Revision, 0));
		}


		public override string ToString()
		{
			return ToStringAssembly();
		}
	}
}
