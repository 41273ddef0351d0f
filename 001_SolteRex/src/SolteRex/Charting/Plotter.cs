/*
 * A Panel whose children collection is a NotifyingUIElementCollection, so every child added or
 * removed that implements IPlotterElement is attached to or detached from this plotter. Each child
 * is laid out over the whole area, and every child is redrawn when the Viewport's visible
 * rectangle changes.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace SolteRex.Charting
{
	/// <summary>
	/// Drawing area of a chart. Every child fills the whole area; children that are plotter
	/// elements are attached on adding and detached on removal, and are redrawn when the
	/// viewport changes.
	/// </summary>
	public class Plotter : Panel
	{
		private readonly Viewport _viewport;

		public Plotter()
		{
			_viewport = new Viewport();
			_viewport.VisibleChanged += Viewport_VisibleChanged;
			ClipToBounds = true;
		}

		public Viewport Viewport
		{
			get { return _viewport; }
		}

		protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
		{
			NotifyingUIElementCollection children = new NotifyingUIElementCollection(this, logicalParent);
			// Panel calls this to create its children collection; subscribing here catches every
			// later change.
			children.CollectionChanged += Children_CollectionChanged;
			return children;
		}

		private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Old items are detached before new ones are attached, so a Replace detaches the old
			// element first.
			if (e.OldItems != null)
			{
				foreach (object item in e.OldItems)
				{
					IPlotterElement element = item as IPlotterElement;
					if (element != null)
						element.OnPlotterDetaching(this);
				}
			}
			if (e.NewItems != null)
			{
				foreach (object item in e.NewItems)
				{
					IPlotterElement element = item as IPlotterElement;
					if (element != null)
						element.OnPlotterAttached(this);
				}
			}
		}

		private void Viewport_VisibleChanged(object sender, EventArgs e)
		{
			// Every child is invalidated, including those that are not plotter elements.
			foreach (UIElement child in InternalChildren)
				child.InvalidateVisual();
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Measure(availableSize);
			// With unbounded space, the panel asks for zero in that direction.
			return new Size(
				double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
				double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Arrange(new Rect(finalSize));
			return finalSize;
		}
	}
}
