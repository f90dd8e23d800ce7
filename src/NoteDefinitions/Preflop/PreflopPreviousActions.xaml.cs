/*
 * Edits an ordered list of previous preflop action filters, where each list view item holds one
 * PreviousPreflopAction in its Tag and that entry's description as its Content. Selecting an item
 * loads the entry into the child editors and checkboxes. Save, Save New, Delete and the arrow
 * buttons gather the editor values into a new entry and rewrite the view. The actions field is the
 * list handed to the SelectedPreviousActions setter, and the getter, the add handler and the move
 * handlers clear and refill it from the view. Edits from the child editors and from each button
 * are forwarded through the anyChange event, and handler errors are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using DevExpress.Xpf.LayoutControl;
using DorbeRex.Business;
using DorbeRex.Model;

namespace DorbeRex.Contents.NoteDefinitions.Preflop
{
    public partial class PreflopPreviousActions : UserControl
    {

        /// <summary>
        /// The list given to the setter; GetPreviousActions clears and refills this same instance
        /// from the view, so the caller's list is changed in place.
        /// </summary>
        private List<PreviousPreflopAction> actions;

        /// <summary>
        /// Reading saves the current editor values into the selected item and rebuilds the list
        /// from the view; writing stores the list and fills the view from it.
        /// </summary>
        public List<PreviousPreflopAction> SelectedPreviousActions
        {
            get { return  GetPreviousActions(); }
            set { actions = value;  SetPreviousActions(value); }
        }
     
      


        public PreflopPreviousActions()
        {
            this.InitializeComponent();

            // The editors stay hidden and the instructions label stays shown until an entry is
            // loaded or added.
            HideAllControls();
            SetupEvents();
        }

        /// <summary>
        /// Each child editor's change is forwarded as this control's anyChange, so the owner hears
        /// edits that have not yet been saved into an entry.
        /// </summary>
        private void SetupEvents()
        {
            StackSizes.anyChange += AnyChange;
            Positions.anyChange += AnyChange;
            PreflopActions.anyChange += AnyChange;
            PlayerTypes.anyChange += AnyChange;
        }


        void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private void SetPreviousActions(List<PreviousPreflopAction> actions)
        {
            // Clearing drops any selection, which raises SelectionChanged with no item and hides
            // the editors; ShowAllControls below makes them visible again when entries exist.
            lvPreviousActions.Items.Clear();

            foreach (PreviousPreflopAction a in actions)
                lvPreviousActions.Items.Add(new ListViewItem {Content = a.Description, Tag = a});

            // With entries, the first one is loaded and selected and the editing buttons are
            // enabled; with none, the view is only emptied.
            if (actions.Count > 0)
            {
                LoadPreviousAction(actions[0]);
                lvPreviousActions.SelectedIndex = 0;
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;

                ShowAllControls();
            }

            RefreshArrows();
        }
        private void LoadPreviousAction(PreviousPreflopAction ppfa)
        {
            txtDescription.Text = ppfa.Description;
            StackSizes.SelectedStackSizes = ppfa.StackSizes;
            StackSizes.MinimumStackSize = ppfa.MinimumStackSize;
            StackSizes.MaximumStackSize = ppfa.MaximumStackSize;
            Positions.SelectedPositions = ppfa.Positions;
            PlayerTypes.SelectedPlayerTypes = ppfa.PlayerClasses;

            // Manual open raise counts as enabled when either stored bound is above zero, and zero
            // in both means it is off. GatherCurrent writes 0 and 0 when the box is unchecked, so
            // the two stay consistent. The box is set first, so the bounds and the actions below
            // are loaded in this entry's mode, not the one left by the previous selection.
            PreflopActions.cbManualOpenRaise.IsChecked = ppfa.MaximumOpenRaise > 0 || ppfa.MinimumOpenRaise > 0;

            // The open-raise bounds are loaded only when the open-raise mode is on.
            if (PreflopActions.IsManualOpenRaise)
            {
                PreflopActions.MaximumManualOpenRaise = ppfa.MaximumOpenRaise;
                PreflopActions.MinimumManualOpenRaise = ppfa.MinimumOpenRaise;
            }
            else
            {
                PreflopActions.MaximumManualOpenRaise = 0;
                PreflopActions.MinimumManualOpenRaise = 0;
            }

            // The distances are shown as plain integers, and GatherCurrent reads them back with
            // int.Parse.
            txtMinimumDistanceFromButton.Text = ppfa.MinimumDistanceFromButton.ToString();
            txtMaximumDistanceFromButton.Text = ppfa.MaximumDistanceFromButton.ToString();

            // The reraise ratio bounds are loaded whatever the reraise mode is, unlike the
            // open-raise bounds above.
            PreflopActions.MinimumManualReraise = ppfa.MinimumPreflopRaiseRatio;
            PreflopActions.MaximumManualReraise = ppfa.MaximumPreflopRaiseRatio;
            PreflopActions.SelectedActions = ppfa.Preflopactions;
            PreflopActions.cbExclusive.IsChecked = ppfa.IsActionsExclusive;

            cbFoldedToPlayer.IsChecked = ppfa.IsFoldedToPlayer;
            cbHero.IsChecked = ppfa.IsVersusHero;
            cbPlayerHadToBeRecipient.IsChecked = ppfa.IsPlayerHadToBeRecipient;
            cbPlayerHadToNOTBeRecipient.IsChecked = ppfa.IsPlayerHadToNOTBeRecipient;
            
            cbActionHadToNotHappen.IsChecked = ppfa.IsActionHadToNotHappen;
            cbIsGiveNoteToThisPlayer.IsChecked = ppfa.IsGiveNoteToThisPlayer;
            // The embed box is checked when the entry carries at least one color definition; the
            // definitions themselves are not loaded into an editor.
            cbEmbedColorDefinitions.IsChecked = ppfa.PlayerColorDefinitions.Count > 0;

            RefreshArrows();

        }

        private List<PreviousPreflopAction> GetPreviousActions()
        {
            // Clearing first means the returned list mirrors the view exactly, including adds,
            // deletes and reordering.
            actions.Clear();

            if (lvPreviousActions.Items.Count == 0)
                return actions;

            // Saves the editor values into the selected item first so unsaved edits are included;
            // with no selection btnSave_Click returns without changing anything.
            btnSave_Click(null, null);

            foreach (ListViewItem item in lvPreviousActions.Items)
                actions.Add((PreviousPreflopAction) item.Tag);

            return actions;
        }

      
        /// <summary>
        /// Builds a new entry from the editors without touching the view. A blank or
        /// whitespace-only description throws NonFatalException, and int.Parse throws on
        /// non-integer distance text; the callers catch these and show the message.
        /// </summary>
        private PreviousPreflopAction GatherCurrent()
        {
            PreviousPreflopAction ppfa = new PreviousPreflopAction();

            if (txtDescription.Text.Trim() == "")
                throw new NonFatalException("previous pre flop action must have a description");

            ppfa.Description = txtDescription.Text.Trim();
           

            // These four casts assume the checkboxes hold true or false, while the three lines
            // near the end treat a null state as false.
            ppfa.IsFoldedToPlayer = (bool) cbFoldedToPlayer.IsChecked;
            ppfa.IsVersusHero =  (bool) cbHero.IsChecked ;
            ppfa.IsPlayerHadToBeRecipient = (bool) cbPlayerHadToBeRecipient.IsChecked;
            ppfa.IsPlayerHadToNOTBeRecipient =  (bool) cbPlayerHadToNOTBeRecipient.IsChecked;
                
            // When the box is unchecked, the entry stores 0 and 0, which LoadPreviousAction reads
            // back as open-raise mode off.
            if (PreflopActions.cbManualOpenRaise.IsChecked == true)
            {
                ppfa.MinimumOpenRaise = PreflopActions.MinimumManualOpenRaise;
                ppfa.MaximumOpenRaise = PreflopActions.MaximumManualOpenRaise;
            }
            else
            {
                ppfa.MinimumOpenRaise = 0;
                ppfa.MaximumOpenRaise = 0;
            }

            // The reraise ratios are likewise stored as 0 and 0 when manual reraise is off.
            if (PreflopActions.IsManualReraise)
            {
                ppfa.MinimumPreflopRaiseRatio = PreflopActions.MinimumManualReraise;
                ppfa.MaximumPreflopRaiseRatio = PreflopActions.MaximumManualReraise;
            }
            else
            {
                ppfa.MinimumPreflopRaiseRatio = 0;
                ppfa.MaximumPreflopRaiseRatio = 0;
            }

            ppfa.MinimumDistanceFromButton = int.Parse(txtMinimumDistanceFromButton.Text);
            ppfa.MaximumDistanceFromButton = int.Parse(txtMaximumDistanceFromButton.Text);
            ppfa.MaximumStackSize = StackSizes.MaximumStackSize;
            ppfa.MinimumStackSize = StackSizes.MinimumStackSize;
            ppfa.PlayerClasses = PlayerTypes.SelectedPlayerTypes;
            ppfa.Positions = Positions.SelectedPositions;
            ppfa.Preflopactions = PreflopActions.SelectedActions;
            ppfa.StackSizes = StackSizes.SelectedStackSizes;
            ppfa.IsActionsExclusive = PreflopActions.cbExclusive.IsChecked != null && (bool) PreflopActions.cbExclusive.IsChecked;
            ppfa.IsActionHadToNotHappen = cbActionHadToNotHappen.IsChecked != null && (bool) cbActionHadToNotHappen.IsChecked;
            ppfa.IsGiveNoteToThisPlayer = cbIsGiveNoteToThisPlayer.IsChecked != null && (bool) cbIsGiveNoteToThisPlayer.IsChecked;

            // For selected types X and Y, every color definition described X and then every one
            // described Y is copied into the entry, in that order.
            ppfa.PlayerColorDefinitions.Clear();
            if (cbEmbedColorDefinitions.IsChecked == true)
                foreach (string type in PlayerTypes.SelectedPlayerTypes)
                    ppfa.PlayerColorDefinitions.AddRange(GlobalVariables.Model.ColorManager.Definitions.Where(d => d.Description == type).ToList());

            return ppfa;

        }

        /// <summary>
        /// The selected item gets a freshly gathered entry rather than an edited copy of its old
        /// one, and its label follows the new description.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListViewItem item = (ListViewItem) lvPreviousActions.SelectedItem;

                if (item == null)
                    return;

                item.Tag = GatherCurrent();
                item.Content = txtDescription.Text.Trim();
                AnyChange(null, null);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// With three items, index 0 shows only Down, index 2 shows only Up and index 1 shows both;
        /// with one item or none, both are hidden. Hidden keeps the buttons' layout space.
        /// </summary>
        private void RefreshArrows()
        {
        
            if (lvPreviousActions.Items.Count > 1)
            {
                if (lvPreviousActions.SelectedIndex > 0)
                    btnUp.Visibility = Visibility.Visible;
                else
                    btnUp.Visibility = Visibility.Hidden;

                if (lvPreviousActions.SelectedIndex < lvPreviousActions.Items.Count - 1)
                    btnDown.Visibility = Visibility.Visible;
                else
                    btnDown.Visibility = Visibility.Hidden;
            }
            else
            { 
                btnDown.Visibility = Visibility.Hidden;
                btnUp.Visibility = Visibility.Hidden;
           }
        }

        private void btnSaveNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListViewItem item = new ListViewItem();
                item.Tag = GatherCurrent();
                item.Content = txtDescription.Text.Trim();

                // The name check is an exact, case-sensitive string match, so "Limp" and "limp"
                // can both exist. A duplicate throws before anything is added.
                foreach (ListViewItem lvi in lvPreviousActions.Items)
                    if (lvi.Content.ToString() == item.Content.ToString())
                        throw new NonFatalException("Item by the name " + lvi.Content + " already exists in previous actions");
                
                lvPreviousActions.Items.Add(item);
                // Selecting the new item raises SelectionChanged, which loads it back into the
                // editors.
                lvPreviousActions.SelectedIndex = lvPreviousActions.Items.Count - 1; 
                btnSave.IsEnabled = true;
                btnDelete.IsEnabled = true;
                ShowAllControls();
                // GetPreviousActions saves the now-selected new item again and rebuilds actions
                // from the view.
                actions = GetPreviousActions();
                RefreshArrows();
                AnyChange(null, null);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection the index is -1, so RemoveAt throws and the catch shows the
                // message.
                lvPreviousActions.Items.RemoveAt(lvPreviousActions.SelectedIndex);

                // After a removal the first remaining entry is selected and loaded; when none
                // remain, the editors are reset by hand.
                if (lvPreviousActions.Items.Count > 0)
                    lvPreviousActions.SelectedIndex = 0;
                else
                {
                    txtDescription.Text = "";
                    StackSizes.SelectedStackSizes.Clear();
                    StackSizes.MinimumStackSize = 0;
                    StackSizes.MaximumStackSize = 0;
                    Positions.SelectedPositions.Clear();
                    PlayerTypes.SelectedPlayerTypes.Clear();
                    PreflopActions.SelectedActions.Clear();
                    PreflopActions.MaximumManualOpenRaise = 0;
                    PreflopActions.MinimumManualOpenRaise = 0;
                    PreflopActions.MinimumManualReraise = 0;
                    PreflopActions.MaximumManualReraise = 0;
                    cbFoldedToPlayer.IsChecked = false;
                    cbHero.IsChecked = false;
                    cbPlayerHadToBeRecipient.IsChecked = false;
                }

                if (lvPreviousActions.Items.Count == 0)
                {
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    HideAllControls();
                }

            
                RefreshArrows();
                AnyChange(null, null);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A null selection follows a clear or removal, so the editors are hidden instead of
        /// loaded.
        /// </summary>
        private void lvPreviousActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvPreviousActions.SelectedItem == null)
            {
                HideAllControls();
                return;
            }

            PreviousPreflopAction item = (PreviousPreflopAction) ((ListViewItem) lvPreviousActions.SelectedItem).Tag;

            LoadPreviousAction(item);
            ShowAllControls();
        }

        private void HideAllControls()
        {
            foreach (UIElement ele in cnvMain.Children)
            {
                // The actions group box is skipped and stays visible, so new entries can still be
                // built. Other children are hidden only when the canvas's parent is not that group
                // box.
                if ((ele is DevExpress.Xpf.LayoutControl.GroupBox) && ((DevExpress.Xpf.LayoutControl.GroupBox) ele).Name == "gbActions")
                    continue;

                if (cnvMain.Parent != gbActions)
                    ele.Visibility = Visibility.Hidden;
            }
            
            lblInstructions.Visibility = Visibility.Visible;
        }
        private void ShowAllControls()
        {
            foreach (UIElement ele in cnvMain.Children)
                ele.Visibility = Visibility.Visible;

            lblInstructions.Visibility = Visibility.Hidden;
        }

        private void imgHelp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any error from starting the help page is swallowed, so a failure does nothing
            // visible.
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "http://www.rennorio.com/videos/preflop-previous-actions/preflop-previous-actions.html";
                process.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This overload serves text box TextChanged handlers. A call with two null arguments binds
        /// here because TextChangedEventArgs is more specific, and both overloads raise the same
        /// event.
        /// </summary>
        private void AnyChange(object sender, TextChangedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Raised with this control as sender on any child editor change and after each save, add,
        /// delete or move.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example with A, B, C and C selected: C is regathered from the editors and
                // removed at index 2, giving A, B. It is inserted at index 1, giving A, C, B, and
                // selecting index 1 reloads C. The Up button shows only when the index is above 0,
                // so the insert index is never negative.
                int index = lvPreviousActions.SelectedIndex;
                // The fields are gathered before the list is changed. If GatherCurrent throws, for
                // example on an empty description or a non-numeric distance, nothing is moved and
                // the message is shown.
                PreviousPreflopAction action = GatherCurrent();
                // The list is first refilled from the list view, so saved edits and deletes are kept.
                actions = GetPreviousActions();
                actions.RemoveAt(lvPreviousActions.SelectedIndex);
                actions.Insert(lvPreviousActions.SelectedIndex - 1, action);
                SetPreviousActions(actions);

                lvPreviousActions.SelectedIndex = index - 1;
                AnyChange(this, new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// This mirrors btnUp_Click one place downward. Down shows only when the selection is not
        /// last, so after the removal, index + 1 is at most the list's count and the insert stays
        /// in range.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = lvPreviousActions.SelectedIndex;
                PreviousPreflopAction action = GatherCurrent();
                actions = GetPreviousActions();
                actions.RemoveAt(lvPreviousActions.SelectedIndex);
                actions.Insert(lvPreviousActions.SelectedIndex + 1, action);
                SetPreviousActions(actions);

                lvPreviousActions.SelectedIndex = index + 1;
                AnyChange(this, new RoutedEventArgs());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
