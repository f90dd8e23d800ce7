/*
 * First wizard panel, which only shows its XAML content and places no condition on moving on, so
 * Next always proceeds from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DorbeRex.Business;
using RennoRio.Controls;


namespace DorbeRex.Contents.SetupWizard
{
    public partial class ucIntro : BaseWizardPanel
    {
        public ucIntro()
        {
            this.InitializeComponent();
        }
        public override bool IsCanProceed()
        {
            return true;
        }
    }
}
