using System;
using System.Windows;

namespace RennoRio.Controls
{
    /// <summary>
    /// Helpers for walking the element tree.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Finds the element with the given name and type under the parent, or null.
        /// </summary>
        public static object FindChild(DependencyObject parent, string name, Type type)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == name && type.IsInstanceOfType(element))
                {
                    return element;
                }
                if (child is DependencyObject)
                {
                    object found = FindChild((DependencyObject)child, name, type);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the style of the element and of every element under it, so that they take the
        /// default look.
        /// </summary>
        public static void SetAllStylesNull(this FrameworkElement element)
        {
            element.Style = null;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is FrameworkElement)
                {
                    SetAllStylesNull((FrameworkElement)child);
                }
            }
        }
    }
}
