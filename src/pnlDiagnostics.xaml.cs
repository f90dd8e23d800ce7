/*
 * Hosts a diagnostics control and asks for confirmation on creation, since a full run can take
 * hours, starting it only on Yes.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;
using RennoRio.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlDiagnostics.xaml
    /// </summary>
    public partial class pnlDiagnostics : DocumentPanel
    {
        public pnlDiagnostics()
        {
            InitializeComponent();
            // On No the panel still opens, but diagnostics is never started.
            if (MessageBox.Show("This will run a full diagnostic on hand processing and note taking.  It can take several hours depending on database size and computer specifications.  Continue?", "Continue?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                diagnostics.Start();
            }
        }
    }
}
