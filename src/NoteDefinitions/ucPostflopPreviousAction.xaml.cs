/*
 * Edits an ordered list of previous postflop action conditions, where each list view item carries
 * a PreviousPostflopAction in its Tag and its description as Content. Selecting an item loads its
 * fields into the child editors; Save writes the editors back into the selected item, Save New
 * appends a new item, Delete removes one, and Up/Down reorder. The SelectedPreviousActions setter
 * fills the list view, while the getter first saves pending edits into the selected item and then
 * rebuilds the backing list from the Tags in display order. Every change, including those passed
 * on from the child editors, raises anyChange.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using RennoRio.Business;
using System.Linq;
using System.Windows;

namespace DorbeRex.Contents.NoteDefinitions {
    public partial class ucPostflopPreviousAction : UserControl {
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>
        /// Backing list shared by the property, the reorder buttons and GetPreviousActions, which
        /// clears and refills this same object.
        /// </summary>
        private List<PreviousPostflopAction> actions;

        /// <summary>
        /// The getter clears and refills the list object the setter last stored, so a list passed
        /// in is changed by later reads.
        /// </summary>
        public List<PreviousPostflopAction> SelectedPreviousActions {
            get {
                return GetPreviousActions();
            }

            set {
                actions = value;
                SetPreviousActions(value);
            }
        }

        public ucPostflopPreviousAction () {
            InitializeComponent();

            actions = new List<PreviousPostflopAction>();

            StackSizes.anyChange += AnyChange;
            PlayerTypes.anyChange += AnyChange;
            PostflopActions.anyChange += AnyChange;

            // The exclusive group of the shared actions editor is hidden in this panel.
            PostflopActions.gbExclusive.Visibility = Visibility.Collapsed;
        }

        private void btnDelete_Click (object sender, RoutedEventArgs e) {
            try {
                // With nothing selected the index is -1, so RemoveAt throws and the catch shows
                // the message.
                lvPreviousActions.Items.RemoveAt (lvPreviousActions.SelectedIndex);

                if (lvPreviousActions.Items.Count > 0) {
                    lvPreviousActions.SelectedIndex = 0;
                }
                else {
                    // Once the last item is gone, every editor is reset so no stale values remain
                    // for the next Save New.
                    txtDescription.Text = "";

                    StackSizes.SelectedStackSizes.Clear();
                    StackSizes.MinimumStackSize = 0;
                    StackSizes.MaximumStackSize = 0;

                    PlayerTypes.SelectedPlayerTypes.Clear();

                    PostflopActions.SelectedActions.Clear();
                    PostflopActions.MaximumManualBet = 0;
                    PostflopActions.MinimumManualBet = 0;

                    cbHero.IsChecked = false;
                    cbActionHadToNotHappen.IsChecked = false;
                    cbPlayerHadToBeRecipient.IsChecked = false;
                    cbPlayerHadToBeLastPreflopRaiser.IsChecked = false;
                }

                if (lvPreviousActions.Items.Count == 0) {
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }

                RefreshArrows();
                AnyChange (null, null);
            }
            catch (Exception ex) {
                MessageBox.Show (ex.Message);
            }
        }

        private void btnSaveNew_Click (object sender, RoutedEventArgs e) {
            try {
                // GatherCurrent runs inside the initializer, so an empty description throws before
                // the duplicate check; names are compared after trimming, case-sensitively, so "A"
                // and "a" can both exist.
                ListViewItem Item = new ListViewItem() { Tag = GatherCurrent(), Content = txtDescription.Text.Trim() };

                foreach (ListViewItem i in lvPreviousActions.Items) {
                    if (i.Content.ToString() == Item.Content.ToString()) {
                        throw new NonFatalException ("Item by the name " + i.Content.ToString() + " already exists in previous actions");
                    }
                }

                lvPreviousActions.Items.Add (Item);
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;

                RefreshArrows();
                // Rebuilds the backing list from the list view so it includes the new item.
                actions = GetPreviousActions();

                AnyChange (null, null);
            }
            catch (Exception ex) {
                MessageBox.Show (ex.Message);
            }
        }

        private void btnSave_Click (object sender, RoutedEventArgs e) {
            try {
                ListViewItem Item = (ListViewItem) lvPreviousActions.SelectedItem;
                if (Item == null) {
                    // With no selection there is nothing to overwrite, so it returns quietly.
                    return;
                }

                Item.Tag = GatherCurrent();
                Item.Content = txtDescription.Text.Trim();

                btnSave.IsEnabled = true;
                AnyChange (null, null);
            }
            catch (Exception ex) {
                MessageBox.Show (ex.Message);
            }
        }

        private void AnyChange (object sender, RoutedEventArgs e) {
            if (anyChange != null) {
                anyChange (this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Selecting index 0 loads the first action into the editors; with an empty list the fields
        /// and button states are left as they were.
        /// </summary>
        private void SetPreviousActions (List<PreviousPostflopAction> actions) {
            lvPreviousActions.Items.Clear();

            foreach (PreviousPostflopAction a in actions) {
                lvPreviousActions.Items.Add (new ListViewItem() { Content = a.Description, Tag = a });
            }

            if (actions.Count > 0) {
                LoadPreviousAction (actions[0]);
                lvPreviousActions.SelectedIndex = 0;
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;
            }

            RefreshArrows();
        }

        private void LoadPreviousAction (PreviousPostflopAction ppfa) {
            txtDescription.Text = ppfa.Description;

            // The item's lists are handed to the editors as they are, and GatherCurrent reads the
            // editors' lists back the same way.
            StackSizes.SelectedStackSizes = ppfa.StackSizes;
            StackSizes.MinimumStackSize = ppfa.MinimumStackSize;
            StackSizes.MaximumStackSize = ppfa.MaximumStackSize;

            PlayerTypes.SelectedPlayerTypes = ppfa.PlayerClasses;

            PostflopActions.SelectedActions = ppfa.Postflopactions;
            PostflopActions.MaximumManualBet = (int) ppfa.MaximumManualBet;
            PostflopActions.MinimumManualBet = (int) ppfa.MinimumManualBet;

            cbHero.IsChecked = ppfa.IsVersusHero;
            cbActionHadToNotHappen.IsChecked = ppfa.IsActionHadToNotHappen;
            cbPlayerHadToBeRecipient.IsChecked = ppfa.IsPlayerHadToBeRecipient;
            cbPlayerHadToNOTBeRecipient.IsChecked = ppfa.IsPlayerHadToNOTBeRecipient;
            cbPlayerHadToBeLastPreflopRaiser.IsChecked = ppfa.IsPlayerHadToBeLastPreflopRaiser;

            // The embed box is ticked whenever the action already carries any color definitions.
            cbEmbedColorDefinitions.IsChecked = ppfa.PlayerColorDefinitions.Count > 0;                

            RefreshArrows();
        }

        /// <summary>
        /// Builds a new action from the editors' current values; an empty or whitespace-only
        /// description throws NonFatalException, which each caller turns into a message box.
        /// </summary>
        private PreviousPostflopAction GatherCurrent() {
            PreviousPostflopAction ppfa = new PreviousPostflopAction();

            if (txtDescription.Text.Trim() == "") {
                throw new NonFatalException ("previous post flop action must have a description");
            }

            ppfa.Description = txtDescription.Text.Trim();

            ppfa.IsVersusHero = (bool) cbHero.IsChecked;
            ppfa.IsActionHadToNotHappen = (bool) cbActionHadToNotHappen.IsChecked;
            ppfa.IsPlayerHadToBeRecipient = (bool) cbPlayerHadToBeRecipient.IsChecked;
            ppfa.IsPlayerHadToNOTBeRecipient = (bool) cbPlayerHadToNOTBeRecipient.IsChecked;
            ppfa.IsPlayerHadToBeLastPreflopRaiser = (bool) cbPlayerHadToBeLastPreflopRaiser.IsChecked;

            ppfa.MaximumManualBet = PostflopActions.MaximumManualBet;
            ppfa.MinimumManualBet = PostflopActions.MinimumManualBet;

            ppfa.Postflopactions = PostflopActions.SelectedActions;

            ppfa.StackSizes = StackSizes.SelectedStackSizes;
            ppfa.PlayerClasses = PlayerTypes.SelectedPlayerTypes;

            ppfa.MinimumStackSize = StackSizes.MinimumStackSize;
            ppfa.MaximumStackSize = StackSizes.MaximumStackSize;
            ppfa.StackSizes = StackSizes.SelectedStackSizes;

            ppfa.PlayerColorDefinitions.Clear();

            // For each selected player type, adds every color definition whose Description equals
            // that type name; with types "Fish" and "Nit", the "Fish" matches come first, then the
            // "Nit" ones.
            if (cbEmbedColorDefinitions.IsChecked == true) {
                foreach (string type in PlayerTypes.SelectedPlayerTypes) {
                    ppfa.PlayerColorDefinitions.AddRange (GlobalVariables.Model.ColorManager.Definitions.Where (d => d.Description == type).ToList());
                }
            }

            return ppfa;
        }

        /// <summary>
        /// Returns the shared backing list; an empty list view yields an empty list without saving.
        /// </summary>
        private List<PreviousPostflopAction> GetPreviousActions () {
            actions.Clear();

            if (lvPreviousActions.Items.Count == 0) {
                return actions;
            }

            // kick it off to pick up unsaved changes
            btnSave_Click (null, null);

            foreach (ListViewItem li in lvPreviousActions.Items) {
                actions.Add ((PreviousPostflopAction) li.Tag);
            }

            return actions;
        }

        /// <summary>
        /// Shows Up only when the selection can move up and Down only when it can move down; with
        /// items [A,B,C], selecting A shows only Down, selecting C only Up, and with one item both
        /// are hidden.
        /// </summary>
        private void RefreshArrows () {
            if (lvPreviousActions.Items.Count > 1) {
                if (lvPreviousActions.SelectedIndex > 0) {
                    btnUp.Visibility = Visibility.Visible;
                }
                else {
                    btnUp.Visibility = Visibility.Collapsed;
                }

                if (lvPreviousActions.SelectedIndex < lvPreviousActions.Items.Count - 1) {
                    btnDown.Visibility = Visibility.Visible;
                }
                else {
                    btnDown.Visibility = Visibility.Collapsed;
                }
            }
            else {
                btnDown.Visibility = Visibility.Collapsed;
                btnUp.Visibility = Visibility.Collapsed;
            }
        }

        private void lvPreviousActions_SelectionChanged (object sender, SelectionChangedEventArgs e) {
            try {
                // When the selection is cleared SelectedItem is null and the cast throws; the
                // empty catch leaves the editors as they were.
                PreviousPostflopAction p = (PreviousPostflopAction) ((ListViewItem) lvPreviousActions.SelectedItem).Tag;
                LoadPreviousAction (p);
            }
            catch { }
        }

        private void imgHelp_MouseDown (object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                new System.Diagnostics.Process() {
                    StartInfo = { FileName = "http://www.vendor.example/videos/flop-previous-actions/flop-previous-actions.html" }
                }.Start();
            }
            catch { }
        }

        private void btnUp_Click (object sender, RoutedEventArgs e) {
            try {
                int oldIndex = lvPreviousActions.SelectedIndex;
                // The fields are gathered before anything moves, so an empty description shows its
                // message and loses nothing; the backing list is then refilled from the list view,
                // so saved edits and deletes are kept.
                PreviousPostflopAction p = GatherCurrent();
                actions = GetPreviousActions();
                actions.RemoveAt (lvPreviousActions.SelectedIndex);
                // Trace with [A,B,C] and B selected: the index is still 1 because the list view
                // has not changed yet, so removing gives [A,C], inserting at 0 gives [B,A,C], and
                // the selection moves to 0. The button only shows when the index is above 0, so
                // the insert position is never negative.
                actions.Insert (lvPreviousActions.SelectedIndex - 1, p);            
                // SetPreviousActions rebuilds the list view and selects index 0, so the next line
                // sets the moved item's new index.
                SetPreviousActions (actions);
                lvPreviousActions.SelectedIndex = oldIndex - 1;
                AnyChange (this, new RoutedEventArgs());
            }
            catch (Exception ex) {
                MessageBox.Show (ex.Message);
            }
        }

        private void btnDown_Click (object sender, RoutedEventArgs e) {
            try {
                int oldIndex = lvPreviousActions.SelectedIndex;
                PreviousPostflopAction p = GatherCurrent();
                actions = GetPreviousActions();
                actions.RemoveAt (lvPreviousActions.SelectedIndex);
                // Trace with [A,B,C] and B selected: removing index 1 gives [A,C], inserting at 2
                // gives [A,C,B], and the selection moves to 2.
                actions.Insert (lvPreviousActions.SelectedIndex + 1, p);
                SetPreviousActions (actions);
                lvPreviousActions.SelectedIndex = oldIndex + 1;
                AnyChange (this, new RoutedEventArgs());
            }
            catch (Exception ex) {
                MessageBox.Show (ex.Message);
            }
        }
    }
}
