/*
 * Hosts a seek control built from the model, a definition and an opportunities flag, and tears it
 * down when Destroy is called.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;
using DorbeRex.Business;
using RennoRio.Business;
using DorbeRex.Contents.ProgramSettings;
using RennoRio.Controls;

namespace DorbeRex.Contents
{
    public partial class pnlSeek : DocumentPanel
    {
        ucSeek seekControl = null;

        public pnlSeek(CaddyModel model, RennoRio.Business.ReadDescription description, bool isOpportunities)
        {
            InitializeComponent();
            Caption = "Seek Output";
            seekControl = new ucSeek(model, description, isOpportunities);
            MainGrid.Children.Clear();
            MainGrid.Children.Add(seekControl);
        }

        /// <summary>
        /// DestroyContents runs once, because the field is null afterwards; a repeated call only
        /// clears the grid again.
        /// </summary>
        public void Destroy()
        {
            if (seekControl != null)
                seekControl.DestroyContents();

            seekControl = null;
            MainGrid.Children.Clear();
        }
    }
}
