/*
 * Hosts a RiverFilters control and forwards its anyChange notifications as this control's
 * anyChange, with this control as sender and a new RoutedEventArgs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.NoteDefinitions.River
{
    public partial class RiverGeneral : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;

        public RiverGeneral()
        {
            InitializeComponent();
            RiverFilters.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }

        void AnyChange(Object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }
    }
}
