/*
 * Wizard page showing the comparisons for the selected players. The two-argument constructor fills
 * the grid only when the hand history input file exists and the history site is Sites.FullTilt; it
 * passes every line and the colour manager's user entries to GetComparisons. Otherwise, and with
 * the empty constructor, the grid stays unbound.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.IO;
using DorbeRex.Business;
using RennoRio.Business;
using RennoRio.Controls;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for eWizard.xaml
    /// </summary>
    public partial class eWizard : UserControl
    {
        
        public List<Player> SelectedPlayers { get; set; }
        CaddyModel model;


        public eWizard(List<Player> selectedPlayers, CaddyModel _model)
        {
            InitializeComponent();
            model = _model;
            this.SelectedPlayers = selectedPlayers;
            if (File.Exists(model.Settings.HandHistoriesInput) &&
                model.Settings.HandHistoriesSite == Sites.FullTilt)
            {
                grid.ItemsSource = new ObservableCollection<ClientManualComparison>(ManualToClientHistoryWalker.GetComparisons(File.ReadAllLines(model.Settings.HandHistoriesInput), SelectedPlayers, model.ColorManager.GetUsers()));
            }
        }

        public eWizard(){
            InitializeComponent();
        }

        
    }
}
