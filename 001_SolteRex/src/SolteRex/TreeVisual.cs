using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SolteRex
{
    /// <summary>
    /// Walks the element tree upwards.
    /// </summary>
    public static class TreeVisual
    {
        /// <summary>
        /// The nearest element of type T from current upwards, current itself included; null when
        /// current is no DependencyObject or no such element is above it. Visuals go up the visual
        /// tree, other elements (a Hyperlink, a Run) up the logical tree.
        /// </summary>
        public static T FindAncestor<T>(object current) where T : DependencyObject
        {
            DependencyObject element = current as DependencyObject;
            while (element != null)
            {
                T found = element as T;
                if (found != null)
                {
                    return found;
                }
                if (element is Visual || element is Visual3D)
                {
                    element = VisualTreeHelper.GetParent(element);
                }
                else
                {
                    element = LogicalTreeHelper.GetParent(element);
                }
            }
            return null;
        }
    }
}
