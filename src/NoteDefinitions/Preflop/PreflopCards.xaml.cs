/*
 * Relays change notifications from the embedded Cards control as this control's own anyChange
 * event, so a parent can subscribe here instead of reaching into the child.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.NoteDefinitions.Preflop
{
    /// <summary>
    /// Interaction logic for PreflopCards.xaml
    /// </summary>
    public partial class PreflopCards : UserControl
    {
        public PreflopCards()
        {
            InitializeComponent();

            // Cards is created by InitializeComponent, so this subscription must come after it.
            Cards.anyChange += AnyChange;
        }

        public event EventHandler<RoutedEventArgs> anyChange;
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
            {
                // The sender becomes this control, and a new empty RoutedEventArgs replaces the
                // child's arguments, so listeners never see the original event data.
                anyChange(this, new RoutedEventArgs());
            }
        }
    }
}
