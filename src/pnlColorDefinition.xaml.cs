/*
 * Hosts the colorDefinition control in a docking document panel and copies that control's Caption
 * onto the panel whenever the control reports a caption change.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlColorDefinition.xaml
    /// </summary>
    public partial class pnlColorDefinition : DevExpress.Xpf.Docking.DocumentPanel
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public pnlColorDefinition()
        {
            InitializeComponent();
        }

        private void colorDefinition_captionChanged(object sender, EventArgs e)
        {
            this.Caption = colorDefinition.Caption;
        }
    }
}
