/*
 * A plain window whose parameterless constructor loads its XAML layout; a second constructor takes
 * a definition.
 */
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using RennoRio.Controls;
using DevExpress.Xpf.Docking;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlExplain.xaml
    /// </summary>
    public partial class pnlExplain : Window
    {
        public pnlExplain()
        {
            this.InitializeComponent();            
        }
        public pnlExplain(ReadDescription def)
        {
            
        }
    }
}
