using System;
using System.Windows;
using DorbeRex.Business;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for frmWizard.xaml: the window of the setup wizard, closed when the
    /// wizard finishes or is cancelled.
    /// </summary>
    public partial class frmWizard : Window
    {
        public frmWizard(CaddyModel model)
        {
            InitializeComponent();
            wizard.Model = model;
            wizard.wizardClosing += (s, e) => Close();
            wizard.wizardCancel += (s, e) => Close();
        }
    }
}
