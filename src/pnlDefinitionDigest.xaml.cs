using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlDefinitionDigest.xaml
    /// </summary>
    public partial class pnlDefinitionDigest : DocumentPanel
    {
        /// <summary>
        /// Hosts the definition digest.
        /// </summary>
        public pnlDefinitionDigest()
        {
            this.InitializeComponent();                      
        }
    }
}
