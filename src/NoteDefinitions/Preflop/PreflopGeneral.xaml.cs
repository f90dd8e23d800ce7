/*
 * A preflop settings panel that hides its tourney buy-in inputs outside one application mode,
 * passes on change notices from its child position and stack-size controls as its own anyChange
 * event, and opens a help page in the shell when the help image is clicked.
 */
using System;
using System.Windows.Controls;
using RennoRio.Business;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;

namespace DorbeRex.Contents.NoteDefinitions.Preflop {
    public partial class PreflopGeneral : UserControl {
        public event EventHandler<EventArgs> anyChange;

        public PreflopGeneral () {
            InitializeComponent();

            // Tourney buy-in fields show only in DorbeRex mode.
            if (GlobalController.ApplicationMode != ApplicationMode.DorbeRex) {
                lblMaxTourney.Visibility = lblMinTourney.Visibility = txtMinimumTourneyBuyin.Visibility = txtMaximumTourneyBuyin.Visibility = Visibility.Collapsed;
            }

            SetupEventHandlers();
        }

        private void SetupEventHandlers () {
            preflopPositions.anyChange += AnyChange;
            StackSizes.anyChange += AnyChange;
        }

        /// <summary>
        /// Raises the event again with this panel as sender, so listeners see one source whichever
        /// child changed; the null check skips it when nothing is subscribed.
        /// </summary>
        private void AnyChange (object sender, EventArgs e) {
            if (anyChange != null) {
                anyChange (this, new EventArgs());
            }
        }

        private void imgHelp_MouseDown (object sender, MouseButtonEventArgs e) {
            // Any failure to start the page is swallowed, so the click never throws.
            try {
                using (Process process = new Process() {
                    StartInfo = { FileName = "http://www.vendor.example/videos/preflop-general/preflop-general.html" }
                }) {
                    process.Start();
                }
            }
            catch { }
        }
    }
}
