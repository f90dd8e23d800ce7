/*
 * Wraps a FlopFilters control and republishes its change notifications as this control's own
 * anyChange event, so a parent only needs to subscribe here. Clicking the help image opens a
 * tutorial page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorbeRex.Contents.NoteDefinitions.Flop
{
    /// <summary>
    /// Interaction logic for FlopGeneral.xaml
    /// </summary>
    public partial class FlopGeneral : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;
        
        public FlopGeneral()
        {
            InitializeComponent();
            // Subscribing must come after InitializeComponent, which creates the FlopFilters
            // element.
            FlopFilters.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }
        
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            // Re-raised with this control as sender and fresh arguments; skipped when nobody
            // subscribes.
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private void textureTest_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = @"http://www.tutorials.example/videos/flop-general/flop-general.html";
                p.Start();
            }
            catch
            { }
        }
    }
}
