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
        /// <summary>
        /// Setting this resets the caption to the plain name with no unsaved marker. The value must
        /// not be null.
        /// </summary>
        public ReadDescription Definition
        {
            get { return this.ucCompositeDefinition1.Definition; }
            set
            {
                Caption = value.Name;
                this.ucCompositeDefinition1.Definition = value;
            }
        }

        public string OriginalName
        {
            get
            {
                return ucCompositeDefinition1.OriginalName;
            }
            set
            {
                ucCompositeDefinition1.OriginalName = value;
            }
        }

        public pnlCompositeDefinition()
        {
            InitializeComponent();
            ucCompositeDefinition1.anyChange += new EventHandler<RoutedEventArgs>(ucCompositeDefinition1_anyChange);
        }

        /// <summary>
        /// Any edit in the inner control appends "*" to the current trimmed name to show unsaved
        /// changes. The marker is removed only when Definition is set again.
        /// </summary>
        private void ucCompositeDefinition1_anyChange(object sender, RoutedEventArgs e)
        {
            Caption = ucCompositeDefinition1.txtName.Text.Trim() + "*";
        }
    }
}
