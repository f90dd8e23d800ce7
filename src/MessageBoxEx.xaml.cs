/*
 * A window defined by its XAML, with no logic beyond closing when its OK button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for MessageBoxEx.xaml
    /// </summary>
    public partial class MessageBoxEx : Window
    {
        public MessageBoxEx()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
