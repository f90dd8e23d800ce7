using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for Advanced.xaml: the limits on a definition's totals and the comparison
    /// with another statistic or definition.
    /// </summary>
    public partial class Advanced : UserControl
    {
        /// <summary>
        /// Raised on every edit.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        public Advanced()
        {
            InitializeComponent();
            cbDifferentStat.ItemsSource = new[] { "Vpip", "BetRaisePre", "AggressionFactor", "AggressionPercent", "WinRate" }
                .Concat(GlobalVariables.Model == null ? new string[0] : GlobalVariables.Model.HM2Stats.Select(s => s.DisplayName)).ToList();
            cbDifferentDefinition.ItemsSource = GlobalController.NoteDefinitions.Select(d => d.Name).OrderBy(n => n).ToList();
        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            anyChange?.Invoke(this, e);
        }
    }
}
