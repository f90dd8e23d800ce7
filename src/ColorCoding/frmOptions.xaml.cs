/*
 * Dialog offering note synchronisation directions for one site, whose name is written into three
 * checkbox captions. OK and Cancel set DialogResult to true or false before closing. Ticking the
 * client-to-manual box shows a warning that the manual notes are not backed up first.
 */
using System.Windows;
using System.Windows.Controls;
using DorbeRex.Business;
using RennoRio.Business;
using DorbeRex.Business.ColorCoding;
using RennoRio.Controls;
namespace DorbeRex.Contents.ColorCoding
{
    public partial class frmOptions : Window
    {
        public frmOptions(Sites site)
        {

            InitializeComponent();
            cbCaddyToClient.Content = "DorbeRex notes to "+site;
            cbClientToManual.Content = site+" notes to HM/PT";
            cbManualToClient.Content = "HM/PT manual notes to "+site;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void cbClientToManual_Checked(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Your HM/PT manual notes will not automatically be backed up before this synchronization.  It is strongly recommended that you run HM/PT's backup functions for your notes in case you change your mind.", "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
