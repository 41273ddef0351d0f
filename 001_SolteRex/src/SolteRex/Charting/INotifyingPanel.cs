using System;

namespace SolteRex.Charting
{
	/// <summary>
	/// I am panel that notifies on its children changes.
	/// </summary>
	internal interface INotifyingPanel
	{
		/// <summary>
		/// Gets my NotifyingUIElementCollection.
		/// </summary>
		NotifyingUIElementCollection NotifyingChildren { get; }

		/// <summary>
		/// Fires when all children are created after parent.ApplyTemplate() is called.
		/// </summary>
		event EventHandler ChildrenCreated;
	}
}
