/*
 * Asks a yes-or-no question in a window: Yes sets DialogResult to true, No sets it to false, and
 * both close the window, while a link opens the release notes.
 */
using System.Windows;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog()
        {
            InitializeComponent();
        }
        private void hlReleaseNotes_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // Process.Start passes the address to the system's default handler; if that
                // throws, the user sees a message instead.
                System.Diagnostics.Process.Start("http://forums.example/showthread.php?210-Minor-Release-notes");
            }
            catch
            {
                MessageBox.Show("Error opening release notes");
            }

        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
