/*
 * Hosts the FlopReactions child control, passes on its anyChange as this control's own anyChange,
 * and opens a help page when the help image is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;

namespace DorbeRex.Contents.NoteDefinitions.Flop
{
    /// <summary>
    /// Interaction logic for FlopActions.xaml
    /// </summary>
    public partial class FlopActions : System.Windows.Controls.UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;

        public FlopActions()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, because FlopReactions exists only once the
            // XAML has been loaded.
            FlopReactions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {            
                // The address is handed to Process.Start as a file name, and any exception is
                // swallowed, so a failure to open it shows nothing to the user.
                Process process = new Process();
                process.StartInfo.FileName = "http://www.rennorio.com/videos/flop-actions/flop-actions.html";
                process.Start();
            }
            catch (Exception) { }
        }
    }
}
