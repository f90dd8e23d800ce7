/*
 * Docking document panel that hosts the note process control and passes it the model and the
 * start-immediately flag once the XAML has been built.
 */
using System.Windows;
using System.Windows.Controls;
using DorbeRex.Business;
using DevExpress.Xpf.Docking;


namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlNoteProcess.xaml
    /// </summary>
    public partial class pnlNoteProcess : DevExpress.Xpf.Docking.DocumentPanel
    {
        public pnlNoteProcess(CaddyModel model, bool startImmediate)
        {
            InitializeComponent();
            noteProcess.Initialize(model, startImmediate);
        }

    }
}
