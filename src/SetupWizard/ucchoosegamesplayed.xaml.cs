/*
 * Wizard panel where the user chooses which game types get default note definitions and, through a
 * per-game dialog, which definition IDs to use for each. Each hyperlink handler calls PopulateIDs
 * with a game-type key. PopulateIDs opens CustomizeNoteSelection, seeded with any earlier picks,
 * and stores the result in definitionsByGame. GetAllSelectedIDs then brings that dictionary in
 * line with the checkboxes, so read the result after the user has finished. IsCanProceed only asks
 * for confirmation and does not touch the stored IDs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using DorbeRex.Business;

namespace DorbeRex.Contents.SetupWizard
{
	/// <summary>
	/// Interaction logic for ucChooseGamesPlayed.xaml
	/// </summary>
	public partial class ucChooseGamesPlayed : BaseWizardPanel
	{
        /// <summary>
        /// Passed into every CustomizeNoteSelection dialog this panel opens.
        /// </summary>
        private CaddyModel model;
        /// <summary>
        /// Maps a game-type key to the definition IDs chosen for it. Keys 1, 2 and 3 pair with
        /// cbHoldemCash, cbHoldemTournaments and cbPotLimitOmaha in GetAllSelectedIDs. The other
        /// two use GameType values cast to long. An empty list only comes from GetAllSelectedIDs
        /// and means the game is checked but no custom pick was made.
        /// </summary>
        private Dictionary<long, List<long>> definitionsByGame = new Dictionary<long, List<long>>();

        public ucChooseGamesPlayed(CaddyModel model)
		{
			this.InitializeComponent();
            this.model = model;
		}

        private void hlNLCash_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            PopulateIDs(1);
        }

        private void hlnlTournament_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            PopulateIDs(2);
        }

        private void hlnlOmaha_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            PopulateIDs(3);
        }

        /// <summary>
        /// Returns false only when the user answers No to one of two warnings: cbCampa and
        /// cbHoldemCash both checked, or all five boxes unchecked. IsChecked is a nullable bool, so
        /// an indeterminate (null) box passes neither test and suppresses the all-unchecked
        /// warning.
        /// </summary>
        public override bool IsCanProceed()
        {
            if (cbCampa.IsChecked == true && cbHoldemCash.IsChecked == true)
            {
                if (MessageBox.Show("You have selected both the Deep Stack and CampaPoker.com definitions.  This will probably lead to too many notes.  If you're a new user it is recommended that you use only the CampaPoker.com definitions.  Continue?", "Too many notes!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return false;
                }
            }
            if (cbHoldemCash.IsChecked == false && cbHoldemTournaments.IsChecked == false && cbPotLimitOmaha.IsChecked == false && cbCampa.IsChecked == false && cbMalkovich.IsChecked == false)
            {
                if (MessageBox.Show("If you don't select any game types, there will be no default definitions and you'll have to either import definitions or create your own.  Continue?", "Continue?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shows the dialog modally for one key and preloads the stored list so that earlier
        /// choices reappear. After the dialog closes, a non-empty SelectedIDs replaces or adds the
        /// entry. An empty result leaves any earlier entry as it was, so clearing every pick in the
        /// dialog does not erase a stored list. Choosing IDs here does not tick the matching
        /// checkbox.
        /// </summary>
        private void PopulateIDs(long type)
        {
            CustomizeNoteSelection cns = new CustomizeNoteSelection(model, type);
            if (definitionsByGame.ContainsKey(type))
            {
                cns.SelectedIDs = definitionsByGame[type];
            }
            cns.ShowDialog();
            // Count is read without a null check, so the dialog must leave SelectedIDs set.
            if (cns.SelectedIDs.Count > 0)
            {
                if (definitionsByGame.ContainsKey(type))
                {
                    definitionsByGame[type] = cns.SelectedIDs;
                }
                else
                {
                    definitionsByGame.Add(type, cns.SelectedIDs);
                }
            }
        }

        /// <summary>
        /// Returns the same dictionary instance, not a copy, after syncing it with the checkboxes.
        /// Each checked box gets an empty list if it has no entry. Each unchecked box loses its
        /// entry, including IDs picked through its link. Example: picking IDs for key 2 while
        /// cbHoldemTournaments is unchecked yields no key 2. Existing lists for checked boxes are
        /// kept, so repeated calls give the same result.
        /// </summary>
        public Dictionary<long, List<long>> GetAllSelectedIDs()
        {
            if (cbHoldemCash.IsChecked == true)
            {
                if (!definitionsByGame.ContainsKey(1))
                {
                    definitionsByGame.Add(1, new List<long>());
                }
            }
            else
            {
                if (definitionsByGame.ContainsKey(1))
                {
                    definitionsByGame.Remove(1);
                }
            }
            if (cbHoldemTournaments.IsChecked == true)
            {
                if (!definitionsByGame.ContainsKey(2))
                {
                    definitionsByGame.Add(2, new List<long>());
                }
            }
            else
            {
                if (definitionsByGame.ContainsKey(2))
                {
                    definitionsByGame.Remove(2);
                }
            }
            if (cbPotLimitOmaha.IsChecked == true)
            {
                if (!definitionsByGame.ContainsKey(3))
                {
                    definitionsByGame.Add(3, new List<long>());
                }
            }
            else
            {
                if (definitionsByGame.ContainsKey(3))
                {
                    definitionsByGame.Remove(3);
                }
            }
            // These two games are keyed by enum value so the keys match those used by
            // hlCampa_RequestNavigate and hlMalkovich_RequestNavigate.
            if (cbCampa.IsChecked == true)
            {
                if (!definitionsByGame.ContainsKey((long)GameType.NLHECampa))
                {
                    definitionsByGame.Add((long)GameType.NLHECampa, new List<long>());
                }
            }
            else
            {
                if (definitionsByGame.ContainsKey((long)GameType.NLHECampa))
                {
                    definitionsByGame.Remove((long)GameType.NLHECampa);
                }
            }

            if (cbMalkovich.IsChecked == true)
            {
                if (!definitionsByGame.ContainsKey((long)GameType.NLHEMalkovich))
                {
                    definitionsByGame.Add((long)GameType.NLHEMalkovich, new List<long>());
                }
            }
            else
            {
                if (definitionsByGame.ContainsKey((long)GameType.NLHEMalkovich))
                {
                    definitionsByGame.Remove((long)GameType.NLHEMalkovich);
                }
            }
            
            return definitionsByGame;
        }

        /// <summary>
        /// Uses the same GameType key that GetAllSelectedIDs checks for cbCampa, so these picks
        /// survive only while cbCampa is checked.
        /// </summary>
        private void hlCampa_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            PopulateIDs((long)GameType.NLHECampa);
        }

        /// <summary>
        /// Keyed like the cbMalkovich branch of GetAllSelectedIDs.
        /// </summary>
        private void hlMalkovich_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            PopulateIDs((long)GameType.NLHEMalkovich);
        }        
	}
}
