/*
 * A user control with no logic of its own beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlDefinitionHistory.xaml
    /// </summary>
    public partial class pnlDefinitionHistory : UserControl
    {
        public pnlDefinitionHistory()
        {
            InitializeComponent();
        }
    }
}
