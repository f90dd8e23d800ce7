/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for dFinalize.xaml
    /// </summary>
    public partial class dFinalize : UserControl
    {
        public dFinalize()
        {
            InitializeComponent();
        }
    }
}
