using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace RennoRio.Controls
{
    /// <summary>
    /// A captioned group of check boxes, one per value, that reports changes made by the user
    /// (not those made through <see cref="Selected"/>).
    /// </summary>
    internal sealed class CheckList<T> : GroupBox
    {
        private readonly List<CheckBox> boxes = new List<CheckBox>();
        private bool loading;

        /// <summary>Raised when the user ticks or unticks a box.</summary>
        public event EventHandler<RoutedEventArgs> Changed;

        public CheckList(string header, IEnumerable<T> values, Func<T, string> label = null)
        {
            Header = header;
            Margin = new Thickness(2);
            WrapPanel panel = new WrapPanel();
            foreach (T value in values)
            {
                CheckBox box = new CheckBox { Content = label == null ? Spaced(value) : label(value), Tag = value, Margin = new Thickness(2, 2, 8, 2) };
                box.Checked += OnToggled;
                box.Unchecked += OnToggled;
                boxes.Add(box);
                panel.Children.Add(box);
            }
            Content = panel;
        }

        /// <summary>The ticked values, in display order; setting ticks exactly the given values.</summary>
        public List<T> Selected
        {
            get { return boxes.Where(b => b.IsChecked == true).Select(b => (T)b.Tag).ToList(); }
            set
            {
                loading = true;
                foreach (CheckBox box in boxes)
                    box.IsChecked = value != null && value.Contains((T)box.Tag);
                loading = false;
            }
        }

        /// <summary>True when every box is ticked.</summary>
        public bool AllSelected
        {
            get { return boxes.All(b => b.IsChecked == true); }
        }

        /// <summary>A PascalCase name with spaces between the words, e.g. "UnderTheGun" → "Under The Gun".</summary>
        public static string Spaced(object value)
        {
            return Regex.Replace(value.ToString(), "(?<=[a-z0-9])(?=[A-Z])", " ");
        }

        private void OnToggled(object sender, RoutedEventArgs e)
        {
            if (!loading && Changed != null)
                Changed(this, new RoutedEventArgs());
        }
    }
}
