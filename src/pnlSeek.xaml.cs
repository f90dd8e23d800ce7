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
        /// <summary>
        /// Holds the control built in the constructor so Destroy can release it; null after
        /// Destroy, which makes a second Destroy do nothing.
        /// </summary>
        ucSeek seek2 = null;

        public pnlSeek(CaddyModel model, RennoRio.Business.ReadDescription description, bool isOpportunities)
        {
            InitializeComponent();
            Caption = "Seek Output";
            seek2 = new ucSeek(model, description, isOpportunities);
            // Clearing drops the ucSeek declared in the XAML, so only the one built with this
            // model and description is shown.
            MainGrid.Children.Clear();
            MainGrid.Children.Add(seek2);
        }

        public void Destroy()
        {
            if (seek2 != null)
                seek2.DestroyContents();

            seek2 = null;
            MainGrid.Children.Clear();
        }
    }
}
