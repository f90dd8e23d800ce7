using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using RennoRio.Controls;
using DevExpress.Xpf.Docking;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlDefinitionAnalysis.xaml
    /// </summary>
    public partial class pnlDefinitionAnalysis : DocumentPanel
    {


        public pnlDefinitionAnalysis(ReadDescription read)
        {
            InitializeComponent();
            this.anal.LoadDefinition(read);
        }

        //make gc quicker
        public void CancelAll()
        {
            anal.IsClosing = true;
            anal.Terminate();
            anal = null;
        }

    }
}
