/*
 * Hosts a definition analysis control in a document panel, loading the given definition at
 * construction; CancelAll marks the control as closing, terminates it and drops the panel's
 * reference.
 */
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


        public pnlDefinitionAnalysis(ReadDescription definition)
        {
            InitializeComponent();
            this.definitionAnalysis.LoadDefinition(definition);
        }

        //make gc quicker
        public void CancelAll()
        {
            definitionAnalysis.IsClosing = true;
            definitionAnalysis.Terminate();
            // From here on the field is null, so a second CancelAll call would throw
            // NullReferenceException.
            definitionAnalysis = null;
        }

    }
}
