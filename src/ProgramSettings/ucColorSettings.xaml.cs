/*
 * User control that edits note-file paths and color-coding options held in the global model's
 * settings. The constructor copies the current values into its text boxes, check boxes and
 * schedule picker, and Save copies them back. Nothing reaches the settings until its host calls
 * Save. The browse handlers fill the path boxes from a file dialog. The checkbox handlers and
 * AnyChange raise the anyChange event so the host can mark itself changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Controls;
using DorbeRex.Business;

namespace DorbeRex.Contents.ProgramSettings
{
    /// <summary>
    /// Interaction logic for ucColorSettings.xaml
    /// </summary>
    public partial class ucColorSettings
    {
        /// <summary>
        /// Called when any value changes. Used to set change flag outside control.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;


        /// <summary>
        /// Reads straight from GlobalVariables.Model.Settings, so the model must already be set
        /// when this control is created.
        /// </summary>
        public ucColorSettings()
        {
            InitializeComponent();

            this.txtStarsNoteFile.Text = GlobalVariables.Model.Settings.StarsNotes;
            this.txtTiltNoteFile.Text = GlobalVariables.Model.Settings.FtpNotes;
           
            this.txtPartyFile.Text = GlobalVariables.Model.Settings.PartyNotes;
          
            this.txtOnGameFile.Text = GlobalVariables.Model.Settings.OnGameNotes;

            this.cbOverwriteColors.IsChecked = GlobalVariables.Model.Settings.OverwriteUserColors;
            this.cbCashPlayers.IsChecked = GlobalVariables.Model.Settings.ColorCodeCashGamePlayer;
            this.cbTournamentPlayers.IsChecked = GlobalVariables.Model.Settings.ColorCodeTournamentPlayers;
            this.cbExportLabels.IsChecked = GlobalVariables.Model.Settings.ExportColorDefinitionsAsLabels;

            this.cbSchedule.IsChecked = GlobalVariables.Model.Settings.IsColorCodingScheduled;

            this.scheduleTime.DateTimeValue = GlobalVariables.Model.Settings.ColorCodingDateTime;

            RennoRio.Controls.UIHelper.SetAllStylesNull((FrameworkElement)this.Content);
        }

        /// <summary>
        /// Copies every control value back into the shared settings object; writing those settings
        /// any further is left to the caller.
        /// </summary>
        public void Save()
        {
            GlobalVariables.Model.Settings.StarsNotes = this.txtStarsNoteFile.Text;
            GlobalVariables.Model.Settings.FtpNotes = this.txtTiltNoteFile.Text;

            GlobalVariables.Model.Settings.PartyNotes = this.txtPartyFile.Text;

            GlobalVariables.Model.Settings.OnGameNotes = this.txtOnGameFile.Text;



            // Switches the UI thread to en-US culture for this save only; the user's culture is
            // given back at its end.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");


            // IsChecked is a nullable bool, so comparing it with true maps both false and the
            // indeterminate null to false.
            GlobalVariables.Model.Settings.OverwriteUserColors = this.cbOverwriteColors.IsChecked == true;
            GlobalVariables.Model.Settings.ColorCodeCashGamePlayer = this.cbCashPlayers.IsChecked == true;
            GlobalVariables.Model.Settings.ColorCodeTournamentPlayers = this.cbTournamentPlayers.IsChecked == true;
            GlobalVariables.Model.Settings.ExportColorDefinitionsAsLabels = this.cbExportLabels.IsChecked == true;

            GlobalVariables.Model.Settings.IsColorCodingScheduled = this.cbSchedule.IsChecked == true;

            // Called after the scheduling flag is assigned, so any settings it reads already hold
            // the new value.
            GlobalVariables.MainPage.startPage.SetColorCodingVisibility();

            // If reading the picker's value throws, the exception is swallowed and
            // ColorCodingDateTime keeps its previous value.
            try
            {
                GlobalVariables.Model.Settings.ColorCodingDateTime = this.scheduleTime.DateTimeValue.Value;
            }
            catch
            {
            }

            System.Threading.Thread.CurrentThread.CurrentCulture = culture;


        }

        /// <summary>
        /// The dialog starts in the default install folder only when that folder exists; otherwise
        /// the dialog picks its own starting folder. Cancelling leaves the text box unchanged.
        /// </summary>
        private void btnStarsBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
            open.FileName = "";
            if (System.IO.Directory.Exists(@"c:\program files (x86)\pokerstars") == true)
                open.InitialDirectory = @"c:\program files (x86)\pokerstars";


            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtStarsNoteFile.Text = open.FileName;
            }
        }

        /// <summary>
        /// Same pattern for the second notes path, checking its own default folder.
        /// </summary>
        private void btnTiltBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
            open.FileName = "";
            if (System.IO.Directory.Exists(@"C:\Program Files\Full Tilt Poker") == true)
                open.InitialDirectory = @"C:\Program Files\Full Tilt Poker";


            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtTiltNoteFile.Text = open.FileName;
            }
        }



        /// <summary>
        /// The dialog is limited to .txt files before it opens, and the path box changes only when
        /// the user clicks OK.
        /// </summary>
        private void btnPartyBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
            open.FileName = "";
            open.Filter = "Text Files|*.txt"; // Filter files by extension
            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtPartyFile.Text = open.FileName;
            }
            open.Filter = "Xml Files|*.xml";
        }

        /// <summary>
        /// Raises anyChange with this control as the sender and a fresh RoutedEventArgs; nothing is
        /// raised if no host has subscribed.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (this.anyChange != null)
                this.anyChange(this, new RoutedEventArgs());
        }



        /// <summary>
        /// The picker can be edited only while scheduling is checked. The null check skips raising
        /// the event when no host has subscribed yet.
        /// </summary>
        private void cbSchedule_Checked(object sender, RoutedEventArgs e)
        {
            this.scheduleTime.IsEnabled = true;
            if (this.anyChange != null)
                this.anyChange(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Disabling the picker does not clear its value, so Save still writes it to
        /// ColorCodingDateTime.
        /// </summary>
        private void cbSchedule_Unchecked(object sender, RoutedEventArgs e)
        {
            this.scheduleTime.IsEnabled = false;
            if (this.anyChange != null)
                this.anyChange(this, new RoutedEventArgs());
        }

        /// <summary>
        /// No filter or starting folder is set, so any file can be chosen; cancelling keeps the
        /// current path.
        /// </summary>
        private void btnOnGame_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
            open.FileName = "";

            if (open.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtOnGameFile.Text = open.FileName;
            }
        }
    }
}
