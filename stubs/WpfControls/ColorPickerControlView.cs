// Stand-in for a third-party control that cannot be had (the CustomWPFColorPicker colour
// picker), written for this project from the way DorbeRex uses it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomWPFColorPicker
{
    /// <summary>
    /// A colour swatch whose palette is a context menu, opened by a left or right click. Picking a
    /// colour sets <see cref="CurrentColor"/>; closing the palette raises ContextMenuClosing, which
    /// is how the owner learns of a change. ContextMenuClosing is the control's own event with a
    /// RoutedEventHandler, so that a XAML handler (object, RoutedEventArgs) binds to it when the
    /// page loads.
    /// </summary>
    public class ColorPickerControlView : UserControl
    {
        private static readonly Color[] Palette =
        {
            Colors.Black, Colors.DimGray, Colors.Gray, Colors.White, Colors.Red, Colors.DarkRed, Colors.Orange, Colors.Gold,
            Colors.Yellow, Colors.YellowGreen, Colors.Green, Colors.DarkGreen, Colors.Cyan, Colors.DodgerBlue, Colors.Blue,
            Colors.Navy, Colors.Purple, Colors.Magenta, Colors.HotPink, Colors.Brown
        };

        private readonly Border swatch = new Border { Width = 60, Height = 20, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
        private SolidColorBrush currentColor;

        /// <summary>Builds the swatch and its palette.</summary>
        public ColorPickerControlView()
        {
            ContextMenu menu = new ContextMenu { PlacementTarget = this };
            WrapPanel colours = new WrapPanel { Width = 5 * 24 };
            foreach (Color colour in Palette)
            {
                Button pick = new Button { Width = 20, Height = 20, Margin = new Thickness(2), Background = new SolidColorBrush(colour), ToolTip = colour.ToString() };
                pick.Click += (s, e) => { CurrentColor = (SolidColorBrush)pick.Background; menu.IsOpen = false; };
                colours.Children.Add(pick);
            }
            menu.Items.Add(colours);
            menu.Closed += (s, e) => ContextMenuClosing?.Invoke(this, new RoutedEventArgs());
            ContextMenu = menu;
            swatch.MouseLeftButtonUp += (s, e) => menu.IsOpen = true;
            Content = swatch;
            CurrentColor = new SolidColorBrush(Colors.Black);
        }

        /// <summary>Raised when the palette closes.</summary>
        public new event RoutedEventHandler ContextMenuClosing;

        /// <summary>The chosen colour.</summary>
        public SolidColorBrush CurrentColor
        {
            get { return currentColor; }
            set
            {
                currentColor = value;
                swatch.Background = value;
                swatch.ToolTip = value == null ? null : value.Color.ToString();
            }
        }
    }
}
