/*
 * Draws one FrameworkElement in the adorner layer over the adorned element, shifted by the last
 * pointer coordinates given. The Child setter makes that element the sole visual child, and layout
 * passes hand measuring and arranging to it. GetDesiredTransform appends a translation by the
 * stored coordinates. UpdateMousePosition stores new coordinates and asks the owning adorner layer
 * to refresh, which makes it request the transform again.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ValsaNex
{
	/// <summary>
	/// Класс для обработки событий drag and drop
	/// </summary>
	public class FrameworkElementAdorner : Adorner
	{
		// Контрол, который отображается при сдвиге указателя мыши
		private FrameworkElement _child;
		// Координаты указателя мыши
		private double _x;
		private double _y;

		public FrameworkElementAdorner(UIElement adornedElement)
			: base(adornedElement)
		{}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index != 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			return _child;
		}

		/// <summary>
		/// Child must be set before layout runs, because it is dereferenced here.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			_child.Measure(constraint);
			return _child.DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			_child.Arrange(new Rect(new Point(0, 0), finalSize));
			return new Size(_child.ActualWidth, _child.ActualHeight);
		}

		/// <summary>
		/// The base transform is applied first, then the offset: after UpdateMousePosition((30,
		/// 40)) the child appears 30 units right and 40 units down from where the base transform
		/// puts it.
		/// </summary>
		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			GeneralTransformGroup result = new GeneralTransformGroup();
			result.Children.Add(base.GetDesiredTransform(transform));
			result.Children.Add(new TranslateTransform(_x, _y));
			return result;
		}

		/// <summary>
		/// Обновить положение указателя мыши
		/// </summary>
		/// <param name="p"></param>
		public void UpdateMousePosition(Point p)
		{
			_x = p.X;
			_y = p.Y;
			UpdatePosition();
		}

		public void UpdatePosition()
		{
			AdornerLayer adornerLayer = (AdornerLayer)Parent;
			if (adornerLayer != null)
			{
				adornerLayer.Update(AdornedElement);
			}
		}

		/// <summary>
		/// Получить/задать вложенный в адорнер контрол
		/// </summary>
		public FrameworkElement Child
		{
			get
			{
				return _child;
			}
			set
			{
				if (_child != null)
				{
					RemoveVisualChild(_child);
				}
				_child = value;
				if (_child != null)
				{
					AddVisualChild(_child);
				}
			}
		}
	}
}
