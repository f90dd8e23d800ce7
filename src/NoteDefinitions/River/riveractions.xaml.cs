/*
 * Hosts a RiverReactions control and re-raises its anyChange event as this control's own, with
 * this control as sender and fresh arguments, so a parent subscribes only once.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.NoteDefinitions.River
{
    public partial class RiverActions : UserControl
    {
        public event EventHandler<RoutedEventArgs> anyChange;

        public RiverActions()
        {
            InitializeComponent();
            RiverReactions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }

        void AnyChange(Object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }
    }
}
