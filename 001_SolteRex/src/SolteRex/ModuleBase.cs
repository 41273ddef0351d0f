namespace SolteRex
{
	/// <summary>
	/// Base of the program's modules (links, protocols, connections, managers): its kind, its
	/// name, which tags its lines in the log, and the last error.
	/// </summary>
	public class ModuleBase
	{
		private readonly ModuleTyp	_modTyp;
		private readonly string		_modName;


		public ModuleTyp ModTyp
		{
			get { return _modTyp; }
		}


		public ModuleError LastError { get; set; }


		public ModuleBase(ModuleTyp modTyp, string modName)
		{
			_modTyp = modTyp;
			_modName = modName;
			LastError = new ModuleError(ModuleErrorCode.None);
		}


		protected void trace_ERROR(string text)
		{
			SLibX.TraceMod(DebugLevel.Error, _modName, text);
		}


		protected void trace_WARN(string text)
		{
			SLibX.TraceMod(DebugLevel.Warn, _modName, text);
		}


		protected void trace_NOTIFY(string text)
		{
			SLibX.TraceMod(DebugLevel.Notify, _modName, text);
		}


		protected void trace_DUMP(DebugLevel level, string text, byte[] buffer)
		{
			SLibX.TraceDump(level, _modName, text, buffer ?? new byte[0]);
		}
	}
}
