/*
 * Wraps a composite definition editor: it passes Definition and OriginalName through to it and
 * keeps the panel's Caption in step with the name being edited.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for pnlCompositeDefinition.xaml
    /// </summary>
    public partial class pnlCompositeDefinition
    {
        public ReadDescription Definition
        {
            get { return this.compositeDefinition.Definition; }
            set
            {
                // Caption takes the stored name first; later edits replace it through the change
                // handler.
                Caption = value.Name;
                this.compositeDefinition.Definition = value;
            }
        }

        public string OriginalName
        {
            get
            {
                return compositeDefinition.OriginalName;
            }
            set
            {
                compositeDefinition.OriginalName = value;
            }
        }

        public pnlCompositeDefinition()
        {
            InitializeComponent();
            // Subscribing here means every edit reported by the inner editor updates the caption.
            compositeDefinition.anyChange += new EventHandler<RoutedEventArgs>(compositeDefinition_anyChange);
        }

        private void compositeDefinition_anyChange(object sender, RoutedEventArgs e)
        {
            // After any change the caption shows the current name box text, trimmed, followed by
            // an asterisk.
            Caption = compositeDefinition.txtName.Text.Trim() + "*";
        }
    }
}
