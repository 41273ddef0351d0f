/*
 * A UIElementCollection whose Add, Insert, Remove, RemoveAt, RemoveRange, Clear and indexer setter
 * change the elements through the base class first and then raise CollectionChanged. Because the
 * event comes after the change, handlers see the collection already updated. The event carries the
 * elements involved and their index, which Plotter uses to attach and detach plotter elements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex.Charting
{
	/// <summary>
	/// UIElementCollection that raises CollectionChanged after each change of its elements.
	/// </summary>
	public class NotifyingUIElementCollection : UIElementCollection, INotifyCollectionChanged
	{
		/// <summary>
		/// Raised on the thread that made the change, right after it. With no handler, nothing
		/// happens.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public NotifyingUIElementCollection(UIElement visualParent, FrameworkElement logicalParent)
			: base(visualParent, logicalParent)
		{
		}

		public override int Add(UIElement element)
		{
			int index = base.Add(element);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, element, index));
			return index;
		}

		public override void Insert(int index, UIElement element)
		{
			base.Insert(index, element);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, element, index));
		}

		/// <summary>
		/// An element that is not in the collection is ignored and raises nothing.
		/// </summary>
		public override void Remove(UIElement element)
		{
			// The index is read before removal, because the element has no index afterwards.
			int index = IndexOf(element);
			if (index < 0)
				return;
			base.Remove(element);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, element, index));
		}

		public override void RemoveAt(int index)
		{
			// The element is read before removal, so the event can name it as the removed item.
			UIElement element = base[index];
			base.RemoveAt(index);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, element, index));
		}

		public override void RemoveRange(int index, int count)
		{
			List<UIElement> removed = new List<UIElement>();
			// Stops at Count, so the event lists only elements that existed. Nothing is raised
			// when no element was collected.
			for (int i = index; i < index + count && i < Count; i++)
				removed.Add(base[i]);
			base.RemoveRange(index, count);
			if (removed.Count > 0)
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)removed, index));
		}

		/// <summary>
		/// Reported as the removal of every element that was in the collection, so that
		/// handlers learn which elements left.
		/// </summary>
		public override void Clear()
		{
			List<UIElement> removed = new List<UIElement>();
			foreach (UIElement element in this)
				removed.Add(element);
			// Raised as a Remove event with every element instead of a Reset event, because a
			// Reset carries no OldItems and Plotter could not detach anything. An empty collection
			// raises nothing.
			base.Clear();
			if (removed.Count > 0)
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)removed, 0));
		}

		public override UIElement this[int index]
		{
			get { return base[index]; }
			set
			{
				UIElement old = base[index];
				base[index] = value;
				// The Replace event carries both elements, so handlers detach the old one and
				// attach the new one.
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			NotifyCollectionChangedEventHandler handler = CollectionChanged;
			if (handler != null)
				handler(this, e);
		}
	}
}
