/*
 * Code-behind for a user control that only loads its XAML layout; it holds no state or handlers of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using DorbeRex.Business;
using RennoRio.Controls;
using RennoRio.Business;


namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for aSelectSources.xaml
    /// </summary>
    public partial class aSelectSources : UserControl
    {
        public aSelectSources()
        {
            InitializeComponent();
        }
    }
}
