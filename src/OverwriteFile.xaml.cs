/*
 * Asks whether an existing definition of the given name should be overwritten. Each button stores
 * "Yes", "YesToAll" or "No" in Result and closes the window, so callers read Result after the
 * window closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for OverwriteFile.xaml
    /// </summary>
    public partial class OverwriteFile : Window
    {
        /// <summary>
        /// This stays null if the window is closed without a button, so callers must handle that as
        /// well as the three exact strings.
        /// </summary>
        public string Result { get; set; }
        public OverwriteFile()
        {
            InitializeComponent();
        }

        public OverwriteFile(string fileName)
        {
            InitializeComponent();
            txtDescription.Text = "A definition with the name " + fileName + "\r\nalready exists.  Would you like to overwrite it?";
        }

        private void btnYesToAll_Click(object sender, RoutedEventArgs e)
        {
            Result = "YesToAll";
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = "No";
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = "Yes";
            Close();
        }

    }
}
