using System.Windows;
using System.Windows.Controls;

namespace RennoRio.Controls
{
    /// <summary>
    /// The hand strength test panel of the range tabs; it shows a caption only.
    /// </summary>
    public class StrengthTest : UserControl
    {
        /// <summary>Shows the caption.</summary>
        public StrengthTest()
        {
            Content = new GroupBox
            {
                Header = "Strength test",
                Content = new TextBlock { Text = "Hand strength test", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) }
            };
        }
    }
}
