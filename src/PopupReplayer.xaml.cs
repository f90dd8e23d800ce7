/*
 * Window hosting a replayer control; the second constructor passes a hand to it once the XAML
 * components exist.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for PopupReplayer.xaml
    /// </summary>
    public partial class PopupReplayer : Window
    {
        public PopupReplayer()
        {
            InitializeComponent();
        }
        public PopupReplayer(RennoRio.Business.Hand hand)
        {
            InitializeComponent();
            this.replayer1.LoadHand(hand);
        }
    }
}
