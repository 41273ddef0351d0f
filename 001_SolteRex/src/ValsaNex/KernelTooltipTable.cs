/*
 * Looks up tooltip texts by key from a list read once from an embedded XML resource when the table
 * is built. Each property passes its own key to GetString, which scans the list in order and
 * returns the text of the first entry whose Name matches, or an empty string if none does.
 */
namespace ValsaNex
{
	public class KernelToolTip
	{
		public string Name;
		public string Text;
	}

	public class KernelToolTipTable
	{
		/// <summary>
		/// Filled only by the constructor; every property reads it again on each access, so nothing
		/// is cached per key.
		/// </summary>
		System.Collections.Generic.List<KernelToolTip> _items;

		public string RcdMic { get { return GetString("RcdMic"); } }
		public string RcdNight { get { return GetString("RcdNight"); } }
		public string RcdSiren { get { return GetString("RcdSiren"); } }
		public string PartParentOnAll { get { return GetString("PartParentOnAll"); } }
		public string PartParentOffAll { get { return GetString("PartParentOffAll"); } }
		public string PartExtensionDevice { get { return GetString("PartExtensionDevice"); } }
		public string RcdSupp { get { return GetString("RcdSupp"); } }
		public string ShlFlagPending { get { return GetString("ShlFlagPending"); } }
		public string RcdIdent { get { return GetString("RcdIdent"); } }
		public string RcdFirstShl { get { return GetString("RcdFirstShl"); } }
		public string RcdTimeOn { get { return GetString("RcdTimeOn"); } }
		public string RcdTimeEntry { get { return GetString("RcdTimeEntry"); } }
		public string RcdTryCount { get { return GetString("RcdTryCount"); } }
		public string StiAccess { get { return GetString("StiAccess"); } }
		public string StiHungEof { get { return GetString("StiHungEof"); } }
		public string RcdStemaxTmIndi { get { return GetString("RcdStemaxTmIndi"); } }

		public KernelToolTipTable()
		{
			_items = (System.Collections.Generic.List<KernelToolTip>)SolteRex.Xmler.LoadResource("pack://application:,,,/Kernel/Kernel.ToolTip.xml", typeof(System.Collections.Generic.List<KernelToolTip>));
		}

		string GetString(string name)
		{
			foreach (KernelToolTip item in _items)
			{
				if (item.Name == name)
				{
					return item.Text;
				}
			}
			// A missing key gives an empty string; a found entry returns its Text exactly as
			// stored.
			return "";
		}



	}
}
