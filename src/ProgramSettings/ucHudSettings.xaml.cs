/*
 * Shows a set of HUD settings from the shared GlobalVariables.Model.Settings in text boxes and
 * check boxes, reports any edit through the anyChange event, and writes the values back only when
 * Save is called. The constructor loads the stored values first and subscribes afterwards. Both
 * AnyChange overloads forward to that one event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.ProgramSettings
{
    public partial class ucHudSettings : UserControl
    {
        /// <summary>
        /// Raised with this control as sender and a new, empty RoutedEventArgs. It is not raised
        /// while the constructor fills the controls.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;
        public ucHudSettings()
        {
            InitializeComponent();
            txtMinimumSparkPoints.Text = GlobalVariables.Model.Settings.MinimumSparkPoints.ToString();
            txtMaximumNotesInNotesPopup.Text = GlobalVariables.Model.Settings.MaximumNotesInNotesPopup.ToString();
            cbShowHeroActiveTableNotes.IsChecked = GlobalVariables.Model.Settings.ShowHeroActiveTableNotes;
            cbIsShowMissedOpportunitiesInHM2Replayer.IsChecked = GlobalVariables.Model.Settings.IsShowMissedOpportunitiesInHM2Replayer;
            cbScaleBadges.IsChecked = GlobalVariables.Model.Settings.IsScaleBadges;
            txtMinimumOpportunitiesForDeviation.Text = GlobalVariables.Model.Settings.MinimumOpportunitiesForDeviation.ToString();
            txtMaximumEnumerationsToShow.Text = GlobalVariables.Model.Settings.MaximumEnumerationsToShow.ToString();
            txtImplicitWeaknessSparkValue.Text = GlobalVariables.Model.Settings.ImplicitWeaknessSparkValue.ToString();
            txtImplicitStrengthSparkValue.Text = GlobalVariables.Model.Settings.ImplicitStrengthSparkValue.ToString();
            // Handlers are attached only after every control holds its stored value, so the
            // assignments above fire no change notifications.
            this.txtMinimumSparkPoints.TextChanged += AnyChange;
            this.txtMinimumOpportunitiesForDeviation.TextChanged += AnyChange;
            this.txtMaximumNotesInNotesPopup.TextChanged += AnyChange;
            this.cbShowHeroActiveTableNotes.Checked += AnyChange;
            this.cbShowHeroActiveTableNotes.Unchecked += AnyChange;
            this.txtImplicitWeaknessSparkValue.TextChanged += AnyChange;
            this.txtImplicitStrengthSparkValue.TextChanged += AnyChange;
            this.txtMaximumEnumerationsToShow.TextChanged += AnyChange;
            this.cbIsShowMissedOpportunitiesInHM2Replayer.Checked += AnyChange;
            this.cbIsShowMissedOpportunitiesInHM2Replayer.Unchecked += AnyChange;
            this.cbScaleBadges.Checked += AnyChange;
            this.cbScaleBadges.Unchecked += AnyChange;
            RennoRio.Controls.UIHelper.SetAllStylesNull((FrameworkElement)this.Content);
       }


        /// <summary>
        /// Handles TextChanged. A second overload exists because Checked and Unchecked pass
        /// RoutedEventArgs rather than TextChangedEventArgs.
        /// </summary>
        private void AnyChange(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }

        }

        /// <summary>
        /// Copies the control values into the settings in the order written. A text that is not an
        /// integer makes int.Parse throw, which stops the remaining assignments, while the
        /// assignments already made stay in place.
        /// </summary>
        public void Save()
        {
            try
            {
                GlobalVariables.Model.Settings.MinimumSparkPoints = int.Parse(this.txtMinimumSparkPoints.Text);
                GlobalVariables.Model.Settings.MaximumNotesInNotesPopup = int.Parse(this.txtMaximumNotesInNotesPopup.Text);
                GlobalVariables.Model.Settings.MinimumOpportunitiesForDeviation = int.Parse(this.txtMinimumOpportunitiesForDeviation.Text);
                // A null IsChecked (indeterminate) is saved as false, since only true compares
                // equal.
                GlobalVariables.Model.Settings.ShowHeroActiveTableNotes = (this.cbShowHeroActiveTableNotes.IsChecked == true);
                GlobalVariables.Model.Settings.IsShowMissedOpportunitiesInHM2Replayer = (this.cbIsShowMissedOpportunitiesInHM2Replayer.IsChecked == true);
                GlobalVariables.Model.Settings.IsScaleBadges = (this.cbScaleBadges.IsChecked == true);
                GlobalVariables.Model.Settings.MaximumEnumerationsToShow = int.Parse(txtMaximumEnumerationsToShow.Text);
                GlobalVariables.Model.Settings.ImplicitWeaknessSparkValue = int.Parse(txtImplicitWeaknessSparkValue.Text);
                GlobalVariables.Model.Settings.ImplicitStrengthSparkValue = int.Parse(txtImplicitStrengthSparkValue.Text);
            }
            catch (Exception ex)
            {
                // The error is shown in a message box rather than rethrown, so the caller of Save
                // gets no signal that saving stopped.
                MessageBox.Show(ex.Message + " " + ex.StackTrace + " " + ex.ToString(), "Error");
            }
        }

        /// <summary>
        /// Handles Checked and Unchecked for the three check boxes, so toggling either way raises
        /// anyChange.
        /// </summary>
        private void AnyChange(object sender, System.Windows.RoutedEventArgs e)
        {
            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }
    }
}
