/*
 * Edits a list of action sequences, each an ordered list of per-player action steps, through two
 * list views and a step form. The Filters setter stores the caller's list itself, and every add,
 * delete, reorder and save mutates that same list in place and then raises anyChange.
 * lvSequences.SelectedIndex and lvActions.SelectedIndex are used directly as indexes into filters
 * and into the selected sequence's ActionSequence, so both views must be rebuilt in list order
 * after each change. GetCurrentFilter and SetCurrentFilter convert between the form and a
 * PlayerActionFilter. The ExactStreet setter fills a quick-select list from the model's global
 * sequences for that street; ticking a box adds a copy made by Clone, and unticking removes the
 * sequence with that description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RennoRio.Business;
using RennoRio.Controls;
using DevExpress.Xpf.Editors;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for ActionFilters.xaml
    /// </summary>
    public partial class ActionFilters : UserControl
    {
        #region Fields

        /// <summary>
        /// Raised by AnyChange with this control as sender after reorders, saves, adds and deletes.
        /// The quick-select tick handlers rebuild the list without raising it.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        ActionStreets exactStreet;
        /// <summary>
        /// Holds the caller's list reference, not a copy, so every edit made here is visible to
        /// whoever passed the list in.
        /// </summary>
        List<PlayerActionFilterCollection> filters;

        #endregion


        #region Properties

        /// <summary>
        /// Read only inside PopulateRadioButtons, which runs when a step is selected. It must be
        /// set before steps are selected to get the preflop or postflop choices and the matching
        /// cbLastPreflopRaiser visibility.
        /// </summary>
        public bool IsPreflop { get; set; }
        /// <summary>
        /// Setting this rebuilds the quick-select checkboxes. Set it before Filters, because the
        /// Filters setter only ticks boxes that already exist in cbQuickSelect.
        /// </summary>
        public ActionStreets ExactStreet
        {
            get
            {
                return exactStreet;
            }
            set
            {
                exactStreet = value;
                LoadQuickSelect();
            }
        }
        /// <summary>
        /// The getter has a side effect. When a sequence is selected (btnSaveSequence is enabled
        /// only then), it first commits the form's description and steps into filters. If that
        /// commit fails, for example because no action type is chosen, its error box is shown and
        /// the uncommitted list is returned.
        /// </summary>
        public List<PlayerActionFilterCollection> Filters
        {
            get
            {
                if (btnSaveSequence.IsEnabled)
                    btnSaveSequence_Click(null, null);
                
                return filters;
            }
            set
            {
                filters = value;
                
                // Rebuild the sequence list first so the views match the new list before the
                // quick-select boxes are ticked.
                SetSequenceCollection(filters);

                try
                {
                    // Each quick-select item is a CheckBox whose Tag is a model sequence. Ticking
                    // one raises Checked, and cb_Checked then finds the description already in
                    // filters and adds nothing.
                    foreach (var cb in cbQuickSelect.Items)
                    {
                        var check = (CheckBox)cb;
                        check.Style = null;
                        var f = (PlayerActionFilterCollection)check.Tag;

                        // Matching is by Description rather than by reference, because filters
                        // holds copies while the checkbox tags hold the model's own sequences.
                        if (filters.Where(s => s.Description == f.Description).Count() > 0)
                            check.IsChecked = true;

                    }


                }
                catch
                {
                    // if something goes wrong here we just won't see the selections
                }
                

            }

            
        }
        /// <summary>
        /// The getter builds a fresh filter from the form on each read, so two reads never return
        /// the same instance.
        /// </summary>
        PlayerActionFilter CurrentFilter
        {
            get
            {
                return GetCurrentFilter();
            }
            set
            {
                SetCurrentFilter(value);
            }

        }

        #endregion


        #region Constructor

        public ActionFilters()
        {
            InitializeComponent();
            // The action list is empty at this point, so RefreshArrows hides both arrows.
            RefreshArrows();
            // The sizing fields stay hidden until rbAction5 is checked.
            SetRaiseVisility(Visibility.Collapsed);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Rebuilding the items clears any selection, so the step panel and the action group are
        /// hidden to match. Each ListViewItem keeps its sequence in Tag, and items are added in
        /// list order so that row i is filters[i].
        /// </summary>
        void SetSequenceCollection(List<PlayerActionFilterCollection> sequences)
        {
            cnvItems.Visibility = Visibility.Collapsed;
            gbActions.Visibility = Visibility.Collapsed;         

            txtSequenceDescription.Text = "";
            lvSequences.Items.Clear();

            foreach (PlayerActionFilterCollection s in sequences)
                lvSequences.Items.Add(new ListViewItem() { Content = s.Description, Tag = s});

        }

        /// <summary>
        /// Ignores its arguments and always raises anyChange with this control as sender, which is
        /// why callers pass null.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());

        }

        /// <summary>
        /// Rows are added in list order so that a row index equals the index in the ActionSequence
        /// being shown.
        /// </summary>
        void SetActionCollection(List<PlayerActionFilter> actions)
        {
            lvActions.Items.Clear();
            txtActionDescription.Text = "";

            foreach (PlayerActionFilter a in actions)
                lvActions.Items.Add(new ListViewItem() { Content = a.Description, Tag = a });
        }

        /// <summary>
        /// Collects the step objects from the row Tags. The selected row is first overwritten with
        /// the current form state, so unsaved edits to that step are included. GetCurrentFilter
        /// throws when no action type is chosen, which aborts the whole collection.
        /// </summary>
        List<PlayerActionFilter> GetActionCollection()
        {
            List<PlayerActionFilter> toRet = new List<PlayerActionFilter>();

            foreach (ListViewItem a in lvActions.Items)
            {
                if (a == lvActions.SelectedItem)
                {
                    a.Content = txtActionDescription.Text.Trim();
                    a.Tag = GetCurrentFilter();                    
                }

                toRet.Add((PlayerActionFilter)a.Tag);
            }

            return toRet;

        }

        /// <summary>
        /// A nullable IsChecked counts as true only when it holds true, so an indeterminate (null)
        /// box is treated as unchecked.
        /// </summary>
        PlayerActionFilter GetCurrentFilter()
        {
            PlayerActionFilter toRet = new PlayerActionFilter();

            toRet.Description = txtActionDescription.Text.Trim();
            toRet.IsPlayerHadToBeRecipient = cbNoteRecipient.IsChecked.GetValueOrDefault() && cbNoteRecipient.IsChecked.HasValue;
            toRet.IsPlayerHadToNOTBeRecipient = cbNotNoteRecipient.IsChecked.GetValueOrDefault() && cbNotNoteRecipient.IsChecked.HasValue;
            toRet.IsMustBeHero = cbHero.IsChecked.GetValueOrDefault() && cbHero.IsChecked.HasValue;
            toRet.IsPlayerHadToBeLastPreflopRaiser = cbLastPreflopRaiser.IsChecked.GetValueOrDefault() && cbLastPreflopRaiser.IsChecked.HasValue; 

            toRet.Positions = new List<ExactPreflopPosition>();
            // Selecting every position stores an empty list, which PopulatePositions reads back as
            // "all selected". For example, all 10 positions selected stores 0 entries, while
            // picking 3 of the 10 stores those 3.
            if (cbPositions.SelectedItems.Count != cbPositions.Items.Count)
            {
                foreach (ComboBoxEditItem item in cbPositions.SelectedItems)
                    toRet.Positions.Add((ExactPreflopPosition)Enum.Parse(typeof(ExactPreflopPosition), item.Tag.ToString()));
            }

            toRet.PlayerClasses = new List<string>();
            // Uses the same convention as positions: all player types selected is saved as an
            // empty list.
            if (cbPlayerTypes.SelectedItems.Count != cbPlayerTypes.Items.Count)
            {
                foreach (ComboBoxEditItem item in cbPlayerTypes.SelectedItems)
                    toRet.PlayerClasses.Add(item.Tag.ToString());
            }

            // A blank box leaves the property as the new object holds it. Non-numeric text makes
            // int.Parse throw FormatException, which the calling click handlers show as an error
            // message.
            if (txtMinimumDistanceFromButton.Text != "")
                toRet.MinimumDistanceFromButton = int.Parse(txtMinimumDistanceFromButton.Text);

            if (txtMaximumDistanceFromButton.Text != "")
                toRet.MaximumDistanceFromButton = int.Parse(txtMaximumDistanceFromButton.Text);

            if (txtMinimumStack.Text != "")
                toRet.MinimumStackSize = int.Parse(txtMinimumStack.Text);

            if (txtMaximumStack.Text != "")
                toRet.MaximumStackSize = int.Parse(txtMaximumStack.Text);

            // decimal.Parse reads with the current culture, so the decimal separator follows the
            // user's settings.
            if (txtMinSPR.Text != "")
                toRet.MinimumSPR = decimal.Parse(txtMinSPR.Text.Trim());

            if (txtMaxSPR.Text != "")
                toRet.MaximumSPR = decimal.Parse(txtMaxSPR.Text.Trim());

            if (cbActionHadToNotHappen.IsChecked.GetValueOrDefault() && cbActionHadToNotHappen.IsChecked.HasValue)
                toRet.IsActionHadToNotHappen = true;

            if (cbAllin.IsChecked.GetValueOrDefault() && cbAllin.IsChecked.HasValue)
                toRet.IsActionAllin = true;

            if (cbNotAllin.IsChecked.GetValueOrDefault() && cbNotAllin.IsChecked.HasValue)
                toRet.IsActionNotAllin = true;

            if (cbFinalAction.IsChecked.GetValueOrDefault() && cbFinalAction.IsChecked.HasValue)
                toRet.IsFinalAction = true;

            // Throws NonFatalException when no action radio is checked, so a step cannot be built
            // without an action type.
            toRet.ActionType = GetAction();

            // The sizing limits are read only when the fifth radio (Raise, or Bet after a check)
            // is checked.
            if (rbAction5.IsChecked.GetValueOrDefault() && rbAction5.IsChecked.HasValue)
            {
                if (txtMinimumBigBlinds.Text.Trim() != "")
                    toRet.MinimumInBigBlinds = decimal.Parse(txtMinimumBigBlinds.Text.Trim());

                if (txtMaximumBigBlinds.Text.Trim() != "")
                    toRet.MaximumInBigBlinds = decimal.Parse(txtMaximumBigBlinds.Text.Trim());

                if (txtMinimumRatioToPot.Text.Trim() != "")
                    toRet.MinimumPotRatio = decimal.Parse(txtMinimumRatioToPot.Text.Trim());

                if (txtMaximumRatioToPot.Text.Trim() != "")
                    toRet.MaximumPotRatio = decimal.Parse(txtMaximumRatioToPot.Text.Trim());

                if (txtMinimumRatioToLastBet.Text.Trim() != "")
                    toRet.MinimumLastBetRatio = decimal.Parse(txtMinimumRatioToLastBet.Text.Trim());

                if (txtMaximumRatioToLastBet.Text.Trim() != "")
                    toRet.MaximumLastBetRatio = decimal.Parse(txtMaximumRatioToLastBet.Text.Trim());

                if (txtMinimumPercentOfStack.Text.Trim() != "")
                    toRet.MinimumStackPercent = decimal.Parse(txtMinimumPercentOfStack.Text.Trim());

                if (txtMaximumPercentOfStack.Text.Trim() != "")
                    toRet.MaximumStackPercent = decimal.Parse(txtMaximumPercentOfStack.Text.Trim());

            }
            else
            {
                // For any other action, all sizing limits are forced to zero, so values left in
                // the hidden boxes are never saved.
                toRet.MinimumInBigBlinds = 0;
                toRet.MaximumInBigBlinds = 0;
                toRet.MinimumPotRatio = 0;
                toRet.MaximumPotRatio = 0;
                toRet.MinimumLastBetRatio = 0;
                toRet.MaximumLastBetRatio = 0;
                toRet.MinimumStackPercent = 0;
                toRet.MaximumStackPercent = 0;

            }
            

            return toRet;

        }

        /// <summary>
        /// Radios are tested in order 1 to 5 and the first checked one wins. Its Tag, set by
        /// PopulateRadioButtons to a TableActions member name, is parsed back to the enum.
        /// </summary>
        TableActions GetAction()
        {
            if (rbAction1.IsChecked.GetValueOrDefault() == true && rbAction1.IsChecked.HasValue)
                return (TableActions)Enum.Parse(typeof(TableActions), rbAction1.Tag.ToString());
            else if (rbAction2.IsChecked.GetValueOrDefault() == true && rbAction2.IsChecked.HasValue)
                return (TableActions)Enum.Parse(typeof(TableActions), rbAction2.Tag.ToString());
            else if (rbAction3.IsChecked.GetValueOrDefault() == true && rbAction3.IsChecked.HasValue)
                return (TableActions)Enum.Parse(typeof(TableActions), rbAction3.Tag.ToString());
            else if (rbAction4.IsChecked.GetValueOrDefault() == true && rbAction4.IsChecked.HasValue)
                return (TableActions)Enum.Parse(typeof(TableActions), rbAction4.Tag.ToString());
            else if (rbAction5.IsChecked.GetValueOrDefault() == true && rbAction5.IsChecked.HasValue)
                return (TableActions)Enum.Parse(typeof(TableActions), rbAction5.Tag.ToString());
            else
                throw new NonFatalException("An action type has to be selected");

        }

        /// <summary>
        /// The inverse of GetCurrentFilter. A numeric value of 0 is shown as a blank box, so 0 and
        /// "no limit" look the same and a re-save stores whatever a blank box yields.
        /// </summary>
        void SetCurrentFilter(PlayerActionFilter filter)
        {
            // Both lists are rebuilt from scratch, so earlier selections never carry over between
            // steps.
            PopulatePlayerTypes(filter.PlayerClasses);
            PopulatePositions(filter.Positions);

            cbNoteRecipient.IsChecked = filter.IsPlayerHadToBeRecipient;
            cbNotNoteRecipient.IsChecked = filter.IsPlayerHadToNOTBeRecipient;
            cbHero.IsChecked = filter.IsMustBeHero;
            cbLastPreflopRaiser.IsChecked = filter.IsPlayerHadToBeLastPreflopRaiser;

            if (filter.MinimumDistanceFromButton != 0)
                txtMinimumDistanceFromButton.Text = filter.MinimumDistanceFromButton.ToString();
            else
                txtMinimumDistanceFromButton.Text = "";

            if (filter.MaximumDistanceFromButton != 0)
                txtMaximumDistanceFromButton.Text = filter.MaximumDistanceFromButton.ToString();
            else
                txtMaximumDistanceFromButton.Text = "";

            if (filter.MinimumStackSize != 0)
                txtMinimumStack.Text = filter.MinimumStackSize.ToString();
            else
                txtMinimumStack.Text = "";

            if (filter.MaximumStackSize != 0)
                txtMaximumStack.Text = filter.MaximumStackSize.ToString();
            else
                txtMaximumStack.Text = "";

            // SPR is shown with one decimal and re-saved from that text. For example, 1.234
            // displays as "1.2" and is stored back as 1.2.
            if (filter.MinimumSPR != 0)
                txtMinSPR.Text = filter.MinimumSPR.ToString("0.0");
            else
                txtMinSPR.Text = "";

            if (filter.MaximumSPR != 0)
                txtMaxSPR.Text = filter.MaximumSPR.ToString("0.0");
            else
                txtMaxSPR.Text = "";


            cbActionHadToNotHappen.IsChecked = filter.IsActionHadToNotHappen;
            cbAllin.IsChecked = filter.IsActionAllin;
            cbNotAllin.IsChecked = filter.IsActionNotAllin;
            cbFinalAction.IsChecked = filter.IsFinalAction;

            // Must run after PopulateRadioButtons has set the radio tags for this step, because
            // SetAction matches against those tags.
            SetAction(filter.ActionType);


            // Sizing limits are shown with two decimals. For example, 2.5 displays as "2.50".
            if (filter.MinimumInBigBlinds != 0)
                txtMinimumBigBlinds.Text = filter.MinimumInBigBlinds.ToString("0.00");
            else
                txtMinimumBigBlinds.Text = "";

            if (filter.MaximumInBigBlinds != 0)
                txtMaximumBigBlinds.Text = filter.MaximumInBigBlinds.ToString("0.00");
            else
                txtMaximumBigBlinds.Text = "";

            if (filter.MinimumPotRatio != 0)
                txtMinimumRatioToPot.Text = filter.MinimumPotRatio.ToString("0.00");
            else
                txtMinimumRatioToPot.Text = "";

            if (filter.MaximumPotRatio != 0)
                txtMaximumRatioToPot.Text = filter.MaximumPotRatio.ToString("0.00");
            else
                txtMaximumRatioToPot.Text = "";

            if (filter.MinimumLastBetRatio != 0)
                txtMinimumRatioToLastBet.Text = filter.MinimumLastBetRatio.ToString("0.00");
            else
                txtMinimumRatioToLastBet.Text = "";

            if (filter.MaximumLastBetRatio != 0)
                txtMaximumRatioToLastBet.Text = filter.MaximumLastBetRatio.ToString("0.00");
            else
                txtMaximumRatioToLastBet.Text = "";

            if (filter.MinimumStackPercent != 0)
                txtMinimumPercentOfStack.Text = filter.MinimumStackPercent.ToString("0.00");
            else
                txtMinimumPercentOfStack.Text = "";

            if (filter.MaximumStackPercent != 0)
                txtMaximumPercentOfStack.Text = filter.MaximumStackPercent.ToString("0.00");
            else
                txtMaximumPercentOfStack.Text = "";

        }

        /// <summary>
        /// Clears all five radios, then checks the one whose Tag string equals the enum name. If
        /// the action is not among the offered choices, no radio ends up checked. The first three
        /// tests guard against a null Tag because PopulateRadioButtons clears the tags of radios 1
        /// and 2.
        /// </summary>
        void SetAction(TableActions action)
        {
            rbAction1.IsChecked = rbAction2.IsChecked = rbAction3.IsChecked = rbAction4.IsChecked = rbAction5.IsChecked = false;

            if (rbAction1.Tag !=null && rbAction1.Tag.ToString() == action.ToString())
                rbAction1.IsChecked = true;

            if (rbAction2.Tag != null && rbAction2.Tag.ToString() == action.ToString())
                rbAction2.IsChecked = true;

            if (rbAction3.Tag != null && rbAction3.Tag.ToString() == action.ToString())
                rbAction3.IsChecked = true;

            if (rbAction4.Tag.ToString() == action.ToString())
                rbAction4.IsChecked = true;

            if (rbAction5.Tag.ToString() == action.ToString())
                rbAction5.IsChecked = true;

        }

        /// <summary>
        /// Builds one item per active colour definition, skipping repeated descriptions. An empty
        /// selected list selects every item, matching how GetCurrentFilter saves "all".
        /// </summary>
        void PopulatePlayerTypes(List<string> selected)
        {
            cbPlayerTypes.Items.Clear();

            List<string> added = new List<string>();
            
            foreach (ColorDefinition d in GlobalVariables.Model.ColorManager.Definitions.Where(d=>d.IsInactive==false))
            {
                if (!added.Contains(d.Description))
                {
                    added.Add(d.Description);

                    ComboBoxEditItem item = new ComboBoxEditItem();
                    item.Content = d.Description;
                    item.Tag = d.Description;
                    cbPlayerTypes.Items.Add(item);

                    // Each item is marked selected both through IsSelected and by adding it to
                    // SelectedItems.
                    if (selected.Count == 0 || selected.Contains(d.Description))
                    {
                        item.IsSelected = true;
                        cbPlayerTypes.SelectedItems.Add(item);
                    }
                }

            }

        }
        /// <summary>
        /// Offers a fixed set of 10 positions, in seating order. Each Tag must be the exact
        /// ExactPreflopPosition member name, because GetCurrentFilter parses it with Enum.Parse. An
        /// empty selected list selects all of them.
        /// </summary>
        void PopulatePositions(List<ExactPreflopPosition> selected)
        {
            cbPositions.Items.Clear();

            ComboBoxEditItem temp = new ComboBoxEditItem();
            temp.Content = "Small Blind";
            temp.Tag = "SmallBlind";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.SmallBlind))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }

            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Big Blind";
            temp.Tag = "BigBlind";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.BigBlind))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Under The Gun";
            temp.Tag = "UnderTheGun";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.UnderTheGun))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Under The Gun + 1";
            temp.Tag = "UnderTheGunPlusOne";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.UnderTheGunPlusOne))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Under The Gun + 2";
            temp.Tag = "UnderTheGunPlusTwo";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.UnderTheGunPlusTwo))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Middle Position";
            temp.Tag = "MiddlePosition";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.MiddlePosition))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Middle Position 2 ";
            temp.Tag = "MiddlePositionTwo";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.MiddlePositionTwo))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Middle Position 3";
            temp.Tag = "MiddlePositionThree";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.MiddlePositionThree))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Cutoff";
            temp.Tag = "Cutoff";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.Cutoff))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

            temp = new ComboBoxEditItem();
            temp.Content = "Button";
            temp.Tag = "Button";
            if (selected.Count == 0 || selected.Contains(ExactPreflopPosition.Button))
            {
                temp.IsSelected = true;
                cbPositions.SelectedItems.Add(temp);
            }
            cbPositions.Items.Add(temp);

        }

        /// <summary>
        /// Sets the labels and tags of the five radios from the action the step follows. Radio 3 is
        /// Fold, radio 4 is Call or Check, and radio 5 is Raise or Bet. Radios 1 and 2 offer the
        /// blind posts, and their tags are cleared first so that SetAction and GetAction cannot
        /// match a stale blind action. Radios 4 and 5 are never hidden here, and a previous action
        /// that fits no branch leaves the labels as they were.
        /// </summary>
        void PopulateRadioButtons(TableActions previousAction)
        {
            rbAction1.Tag = null;
            rbAction2.Tag = null;

            if (IsPreflop)
            {
                cbLastPreflopRaiser.Visibility = Visibility.Collapsed;
                // Opening the hand preflop offers all five choices, including both blind posts.
                if (previousAction == TableActions.StartHand)
                {
                    rbAction1.Visibility = Visibility.Visible;
                    rbAction2.Visibility = Visibility.Visible;
                    rbAction1.Content = "Post Small Blind";
                    rbAction1.Tag =TableActions.PostSmallBlind.ToString();
                    rbAction2.Content = "Post Big Blind";
                    rbAction2.Tag = TableActions.PostBigBlind.ToString();
                    rbAction3.Content = "Fold";
                    rbAction3.Tag = TableActions.Fold.ToString();
                    rbAction4.Content = "Call";
                    rbAction4.Tag = TableActions.Call.ToString();
                    rbAction5.Content = "Raise";
                    rbAction5.Tag = TableActions.Raise.ToString();

                }
                else if (previousAction == TableActions.PostSmallBlind)
                {
                    rbAction1.Visibility = Visibility.Collapsed;
                    rbAction2.Visibility = Visibility.Visible;
                    rbAction2.Content = "Post Big Blind";
                    rbAction2.Tag = TableActions.PostBigBlind.ToString();
                    rbAction3.Content = "Fold";
                    rbAction3.Tag = TableActions.Fold.ToString();
                    rbAction4.Content = "Call";
                    rbAction4.Tag = TableActions.Call.ToString();
                    rbAction5.Content = "Raise";
                    rbAction5.Tag = TableActions.Raise.ToString();

                }
                else if (previousAction.In(TableActions.Fold, TableActions.Call))
                {
                    rbAction1.Visibility = Visibility.Collapsed;
                    rbAction2.Visibility = Visibility.Collapsed;

                    rbAction3.Content = "Fold";
                    rbAction3.Tag = TableActions.Fold.ToString();
                    rbAction4.Content = "Call";
                    rbAction4.Tag = TableActions.Call.ToString();
                    rbAction5.Content = "Raise";
                    rbAction5.Tag = TableActions.Raise.ToString();


                }
                else if (previousAction == TableActions.PostBigBlind)
                {
                    rbAction1.Visibility = Visibility.Collapsed;
                    rbAction2.Visibility = Visibility.Collapsed;

                    rbAction3.Content = "Fold";
                    rbAction3.Tag = TableActions.Fold.ToString();
                    rbAction4.Content = "Call";
                    rbAction4.Tag = TableActions.Call.ToString();
                    rbAction5.Content = "Raise";
                    rbAction5.Tag = TableActions.Raise.ToString();


                }
                else if (previousAction == TableActions.Raise)
                {
                    rbAction1.Visibility = Visibility.Collapsed;
                    rbAction2.Visibility = Visibility.Collapsed;

                    rbAction3.Content = "Fold";
                    rbAction3.Tag = TableActions.Fold.ToString();
                    rbAction4.Content = "Call";
                    rbAction4.Tag = TableActions.Call.ToString();
                    rbAction5.Content = "Raise";
                    rbAction5.Tag = TableActions.Raise.ToString();
                }
                
            }

            // Postflop, the last-preflop-raiser condition applies, so that box is shown.
            if (!IsPreflop)
            {
                cbLastPreflopRaiser.Visibility = Visibility.Visible;
                // With no bet to face (start of the street or after a check), only check and bet
                // are offered on radios 4 and 5.
                if (previousAction.In(TableActions.StartHand, TableActions.Check))
                {
                    rbAction1.Visibility = Visibility.Collapsed;
                    rbAction2.Visibility = Visibility.Collapsed;
                    rbAction3.Visibility = Visibility.Collapsed;
                    
                    rbAction4.Content = "Check";
                    rbAction4.Tag = TableActions.Check.ToString();
                    rbAction5.Content = "Bet";
                    rbAction5.Tag = TableActions.Bet.ToString();

                }
                
                // Once facing a bet, the choices are fold, call or raise; a fold leaves the bet standing.
                if (previousAction.In (TableActions.Bet, TableActions.Raise, TableActions.Call, TableActions.Fold))
                {
                    rbAction1.Visibility = Visibility.Collapsed;
                    rbAction2.Visibility = Visibility.Collapsed;
                    rbAction3.Visibility = Visibility.Visible;
                    rbAction3.Content = "Fold";
                    rbAction3.Tag = TableActions.Fold.ToString();
                    rbAction4.Content = "Call";
                    rbAction4.Tag = TableActions.Call.ToString();
                    rbAction5.Content = "Raise";
                    rbAction5.Tag = TableActions.Raise.ToString();
                }
                
            }

        }

        /// <summary>
        /// Shows or hides every sizing label and box together, so the sizing inputs appear only
        /// alongside the fifth action.
        /// </summary>
        void SetRaiseVisility(Visibility value)
        {
            lblAmountInBlinds.Visibility =
            lblPercentOfPot.Visibility =
            lblRatio.Visibility =
            lblPercentOfStack.Visibility =
            txtMinimumBigBlinds.Visibility =
            txtMaximumBigBlinds.Visibility =
            txtMinimumRatioToPot.Visibility =
            txtMaximumRatioToPot.Visibility =
            txtMinimumRatioToLastBet.Visibility =
            txtMaximumRatioToLastBet.Visibility =
            txtMinimumPercentOfStack.Visibility =
            txtMaximumPercentOfStack.Visibility =
            lblMinimum.Visibility =
            lblMaximum.Visibility = value;
                
        }

        /// <summary>
        /// The arrows appear only with two or more steps: up is hidden on the first row and down on
        /// the last. For example, with 3 rows and index 0 selected, only down shows. With 3 rows
        /// and no selection (index -1), up is hidden because -1 &gt; 0 is false, and down shows
        /// because -1 &lt; 2 is true.
        /// </summary>
        private void RefreshArrows()
        {
            if (lvActions.Items.Count > 1)
            {
                if (lvActions.SelectedIndex > 0)
                    btnUp.Visibility = Visibility.Visible;
                else
                    btnUp.Visibility = Visibility.Collapsed;

                if (lvActions.SelectedIndex < lvActions.Items.Count - 1)
                    btnDown.Visibility = Visibility.Visible;
                else
                    btnDown.Visibility = Visibility.Collapsed;

                return;
            }

            btnDown.Visibility = Visibility.Collapsed;
            btnUp.Visibility = Visibility.Collapsed;

            
        }

        /// <summary>
        /// Fills the quick-select list with one checkbox per global sequence for ExactStreet,
        /// sorted by description. Each checkbox carries the model sequence in Tag. A street value
        /// outside the four cases leaves the list empty, and an empty list collapses the control.
        /// </summary>
        void LoadQuickSelect()
        {
            try
            {
                cbQuickSelect.Items.Clear();
                List<PlayerActionFilterCollection> sequences = new List<PlayerActionFilterCollection>();

                switch (ExactStreet)
                {
                    case ActionStreets.PreFlop:
                        sequences = GlobalVariables.Model.PreflopGlobalSequences;
                        break;
                    case ActionStreets.Flop:
                        sequences = GlobalVariables.Model.FlopGlobalSequences;
                        break;
                    case ActionStreets.Turn:
                        sequences = GlobalVariables.Model.TurnGlobalSequences;
                        break;
                    case ActionStreets.River:
                        sequences = GlobalVariables.Model.RiverGlobalSequences;
                        break;

                }

                foreach (PlayerActionFilterCollection r in sequences.OrderBy(r => r.Description))
                {
                    CheckBox cb = new CheckBox();
                    cb.Tag = r;
                    cb.Margin = new Thickness(15, 15, 0, 0);
                    cb.Checked += new RoutedEventHandler(cb_Checked);
                    cb.Unchecked += new RoutedEventHandler(cb_Unchecked);
                    cb.Content = r.Description;

                    cbQuickSelect.Items.Add(cb);
                }

                if (sequences.Count == 0 )
                    this.cbQuickSelect.Visibility = System.Windows.Visibility.Collapsed;


            }
            catch (Exception e)
            {
                // Any error while loading is reported through ErrorHandler, and the list stays as
                // far as it got.
                ErrorHandler eh = new ErrorHandler(false, e, "Loading quick select");
                eh.Show();

            }

        }

        #endregion

        /// <summary>
        /// Removes the first sequence whose description matches the unticked box, including any
        /// edits the user made to it. If none matches, First throws and the empty catch ignores it.
        /// </summary>
        private void cb_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = (CheckBox)sender;
                PlayerActionFilterCollection afc = (PlayerActionFilterCollection)cb.Tag;

                PlayerActionFilterCollection toRemove = filters.First(f => f.Description == afc.Description);

                filters.Remove(toRemove);

                SetSequenceCollection(filters);

            }
            catch { } ;


        }

        /// <summary>
        /// Adds the object returned by Clone rather than the model's own sequence. The add is
        /// skipped when a sequence with that description already exists, which is the case for
        /// boxes ticked by the Filters setter.
        /// </summary>
        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = (CheckBox)sender;
                PlayerActionFilterCollection toAdd = (PlayerActionFilterCollection)cb.Tag;
                PlayerActionFilterCollection toAddClone = (PlayerActionFilterCollection)toAdd.Clone();

                if (filters.Where(f => f.Description == toAddClone.Description).Count() == 0)
                {
                    filters.Add(toAddClone);
                    SetSequenceCollection(filters);
                }

            }
            catch { };

        }


        /// <summary>
        /// Moves the selected step up by one and carries along the form's unsaved edits. For
        /// example, with [A,B,C] and B at index 1: RemoveAt(1) gives [A,C], Insert(0, B) gives
        /// [B,A,C], and row 0 is then selected.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selectedActionIndex = lvActions.SelectedIndex;

                // Built before anything is removed, so a missing action type throws here and
                // leaves the sequence untouched.
                PlayerActionFilter currentFilter = GetCurrentFilter();
                filters[lvSequences.SelectedIndex].ActionSequence.RemoveAt(lvActions.SelectedIndex);
                // lvActions.SelectedIndex still holds the old index here, because the view is only
                // rebuilt on the next line.
                filters[lvSequences.SelectedIndex].ActionSequence.Insert(lvActions.SelectedIndex - 1, currentFilter);
                SetActionCollection(filters[lvSequences.SelectedIndex].ActionSequence);

                // The index is saved before the rebuild, because SetActionCollection clears the
                // selection.
                lvActions.SelectedIndex = selectedActionIndex - 1;

                AnyChange(this, new RoutedEventArgs());
            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Moves the selected step down by one with its unsaved form edits. For example, with
        /// [A,B,C] and B at index 1: RemoveAt(1) gives [A,C], Insert(2, B) gives [A,C,B], and row 2
        /// is selected. RefreshArrows hides this button on the last row.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int selectedActionIndex = lvActions.SelectedIndex;

                PlayerActionFilter currentFilter = GetCurrentFilter();
                filters[lvSequences.SelectedIndex].ActionSequence.RemoveAt(lvActions.SelectedIndex);
                filters[lvSequences.SelectedIndex].ActionSequence.Insert(lvActions.SelectedIndex + 1, currentFilter);
                SetActionCollection(filters[lvSequences.SelectedIndex].ActionSequence);

                lvActions.SelectedIndex = selectedActionIndex + 1;

                AnyChange(this, new RoutedEventArgs());

            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    
        private void txtSequenceDescription_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Selecting a step works out which action it follows, sets up the radio choices for that,
        /// and then loads the step into the form.
        /// </summary>
        private void lvActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lvActions.SelectedItem == null)
                {
                    cnvItems.Visibility = Visibility.Collapsed;
                    btnSaveAction.IsEnabled = false;
                    txtActionDescription.Text = "";
                }
                else
                {
                    cnvItems.Visibility = Visibility.Visible;
                    btnSaveAction.IsEnabled = true;
                    TableActions previousAction = TableActions.StartHand;

                    // Walks backwards and skips Calls, stopping at the first non-Call action. For
                    // example, with [Raise, Call, Call, X] and X selected, it yields Raise. If
                    // every earlier step is a Call, the result is Call. The first row keeps
                    // StartHand.
                    if (lvActions.SelectedIndex > 0)
                    {
                        for (int x = lvActions.SelectedIndex - 1; x >= 0; x--)
                        {
                            previousAction = filters[lvSequences.SelectedIndex].ActionSequence[x].ActionType;

                            if (previousAction != TableActions.Call)
                                break;

                        }
                    }


                    // Must run before SetCurrentFilter, because SetAction matches the stored
                    // action against the tags set here.
                    PopulateRadioButtons(previousAction);

                    // Guards against a row with no matching step in the sequence.
                    if (filters[lvSequences.SelectedIndex].ActionSequence.Count > lvActions.SelectedIndex)
                    {
                        txtActionDescription.Text = filters[lvSequences.SelectedIndex].ActionSequence[lvActions.SelectedIndex].Description;
                        SetCurrentFilter(filters[lvSequences.SelectedIndex].ActionSequence[lvActions.SelectedIndex]);
                    }


                }

                RefreshArrows();
            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }
        }

        /// <summary>
        /// Selecting a sequence hides the step form until a step is picked, and enables saving only
        /// while a sequence is selected. The Filters getter relies on that to decide whether to
        /// commit.
        /// </summary>
        private void lvSequences_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                cnvItems.Visibility = Visibility.Collapsed;

                if (lvSequences.SelectedItem == null)
                {
                    gbActions.Visibility = Visibility.Collapsed;
                    btnSaveSequence.IsEnabled = false;
                    txtSequenceDescription.Text = "";
                }
                else
                {
                    gbActions.Visibility = Visibility.Visible;
                    btnSaveSequence.IsEnabled = true;
                    txtSequenceDescription.Text = filters[lvSequences.SelectedIndex].Description;
                }

                // The row index doubles as the index into filters, so the step list shown belongs
                // to the selected sequence.
                if (lvSequences.SelectedIndex > -1)
                    SetActionCollection(filters[lvSequences.SelectedIndex].ActionSequence);

            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }

        }

        /// <summary>
        /// A new sequence needs a non-blank, trimmed description that exactly matches no existing
        /// one (the comparison is case-sensitive). It is added with no steps and then selected.
        /// </summary>
        private void btnSaveNewSequence_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtSequenceDescription.Text.Trim() == "")
                {
                    MessageBox.Show("Action sequences must have descriptions");
                    return;
                }

                foreach (PlayerActionFilterCollection sequence in filters)
                {
                    if (sequence.Description == txtSequenceDescription.Text.Trim())
                    {
                        MessageBox.Show("You already have an action sequence named " + sequence.Description);
                        return;
                    }
                }

                filters.Add(new PlayerActionFilterCollection()
                {
                    Description = txtSequenceDescription.Text.Trim(),
                    ActionSequence = new List<PlayerActionFilter>()
                });

                SetSequenceCollection(filters);

                // The new sequence is last in both filters and the view, so selecting the last row
                // selects it and raises the sequence selection handler.
                lvSequences.SelectedIndex = lvSequences.Items.Count - 1;

                AnyChange(null, null);

            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }

        }

        /// <summary>
        /// Writes the form's description and step list, including the selected step's unsaved
        /// edits, into the selected sequence. With no sequence selected, itm is null and the error
        /// lands in the catch.
        /// </summary>
        private void btnSaveSequence_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtSequenceDescription.Text.Trim() == "")
                {
                    MessageBox.Show("Action sequences must have descriptions");
                    return;
                }

                ListViewItem itm = (ListViewItem)lvSequences.SelectedItem;
                itm.Content = txtSequenceDescription.Text.Trim();
                itm.Tag = GetActionCollection();

                // The view row and the filters entry end up holding the same step list.
                filters[lvSequences.SelectedIndex].ActionSequence = (List<PlayerActionFilter>)itm.Tag;
                filters[lvSequences.SelectedIndex].Description = txtSequenceDescription.Text.Trim();

                AnyChange(null, null);

            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }

        }

        /// <summary>
        /// Replaces the selected step with a new filter built from the form. A missing action type
        /// or a bad number shows an error and changes nothing.
        /// </summary>
        private void btnSaveAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListViewItem itm = (ListViewItem)lvActions.SelectedItem;
                itm.Content = txtActionDescription.Text.Trim();
                itm.Tag = GetCurrentFilter();
                filters[lvSequences.SelectedIndex].ActionSequence[lvActions.SelectedIndex] = (PlayerActionFilter)itm.Tag;


                AnyChange(null, null);
            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }

        }

        /// <summary>
        /// A new step needs a non-blank description that is unique within the selected sequence. It
        /// starts with only that description set and is then selected so the form loads it.
        /// </summary>
        private void btnSaveNewAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtActionDescription.Text.Trim() == "")
                {
                    MessageBox.Show("Actions must have descriptions");
                    return;
                }


                foreach (PlayerActionFilter action in  filters[lvSequences.SelectedIndex].ActionSequence)
                {
                    if (action.Description == txtActionDescription.Text.Trim())
                    {
                        MessageBox.Show("You already have an action named " + action.Description);
                        return;
                    }
                }


                filters[lvSequences.SelectedIndex].ActionSequence.Add(new PlayerActionFilter()
                {
                    Description = txtActionDescription.Text.Trim(),
                });

                SetActionCollection(filters[lvSequences.SelectedIndex].ActionSequence);

                // Selecting the new last row raises the step selection handler, which sets up the
                // radios and form for it.
                lvActions.SelectedIndex = lvActions.Items.Count - 1;
                AnyChange(null, null);


            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }

        }

        /// <summary>
        /// Tests the radio's current state instead of assuming it was checked, so the same method
        /// can show or hide the sizing fields whichever way it changed.
        /// </summary>
        private void rbAction5_Checked(object sender, RoutedEventArgs e)
        {
            if (rbAction5.IsChecked.GetValueOrDefault() && rbAction5.IsChecked.HasValue)
                // show raise settings
                SetRaiseVisility(Visibility.Visible);
            else
                // hide raise settings
                SetRaiseVisility(Visibility.Collapsed);
                
        }

        /// <summary>
        /// Deletes the selected step after a Yes/No confirmation. The view is then rebuilt from the
        /// list, so row indexes stay aligned with the sequence.
        /// </summary>
        private void btnDeleteAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lvActions.SelectedItem == null)
                {
                    MessageBox.Show("No action is selected");
                    return;
                }

                if (MessageBox.Show("Are you sure you want to delete this action?", "Delete?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;


                filters[lvSequences.SelectedIndex].ActionSequence.RemoveAt(lvActions.SelectedIndex);

                SetActionCollection(filters[lvSequences.SelectedIndex].ActionSequence);


                AnyChange(null, null);
            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }
        }

        /// <summary>
        /// The all-in and not-all-in boxes are kept mutually exclusive: ticking one clears the
        /// other.
        /// </summary>
        private void cbAllin_Checked(object sender, RoutedEventArgs e)
        {
            cbNotAllin.IsChecked = false;

        }

        private void cbNotAllin_Checked(object sender, RoutedEventArgs e)
        {
            cbAllin.IsChecked = false;
        }

        /// <summary>
        /// Deletes the selected sequence after confirmation. SetSequenceCollection rebuilds the
        /// list and hides the action group and step form.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (lvSequences.SelectedItem == null)
                {
                    MessageBox.Show("No action sequence is selected");
                    return;
                }

                if (MessageBox.Show("Are you sure you want to delete this action sequence?", "Delete?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;


                filters.RemoveAt(lvSequences.SelectedIndex);
                
                SetSequenceCollection(filters);

                AnyChange(null, null);
                
            }
            catch (Exception ed)
            {
                MessageBox.Show("Error: " + ed.Message);
            }

        }

        /// <summary>
        /// An action that must not happen cannot also be the final action, so that box is cleared
        /// and hidden until this one is unticked.
        /// </summary>
        private void cbActionHadToNotHappen_Checked(object sender, RoutedEventArgs e)
        {
            cbFinalAction.IsChecked = false;
            cbFinalAction.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void cbActionHadToNotHappen_Unchecked(object sender, RoutedEventArgs e)
        {
            cbFinalAction.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The recipient and not-recipient boxes are kept mutually exclusive.
        /// </summary>
        private void cbNotNoteRecipient_Checked(object sender, RoutedEventArgs e)
        {
            cbNoteRecipient.IsChecked = false;
        }

        private void cbNoteRecipient_Checked(object sender, RoutedEventArgs e)
        {
            cbNotNoteRecipient.IsChecked = false;

        }

        /// <summary>
        /// Opens the help page with the system's default handler. Any failure to start it is
        /// ignored.
        /// </summary>
        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = @"http://help.example/Filtering-player-actions.ashx";
                process.Start();
            }
            catch { }
        }

        /// <summary>
        /// Keys on the label because radio 3 only reads "Fold" once PopulateRadioButtons has set
        /// it, so the text here must match that label exactly. A fold cannot be all-in or final, so
        /// those boxes are cleared and hidden.
        /// </summary>
        private void rbAction3_Checked(object sender, RoutedEventArgs e)
        {
            if (rbAction3.Content.ToString() == "Fold")
            {
                cbFinalAction.IsChecked = false;
                cbFinalAction.Visibility = System.Windows.Visibility.Collapsed;
                cbNotAllin.Visibility = Visibility.Collapsed;
                cbNotAllin.IsChecked = false;
                cbAllin.Visibility = Visibility.Collapsed;
                cbAllin.IsChecked = false;
            }

        }
        /// <summary>
        /// Restores those boxes when the fold choice is left, but does not restore their previous
        /// ticks.
        /// </summary>
        private void rbAction3_Unchecked(object sender, RoutedEventArgs e)
        {
            if (rbAction3.Content.ToString() == "Fold")
            {
                cbFinalAction.Visibility = System.Windows.Visibility.Visible;
                cbAllin.Visibility = Visibility.Visible;
                cbNotAllin.Visibility = Visibility.Visible;
            }
        }

        private void cbQuickSelect_DropDownClosed(object sender, EventArgs e)
        {

        }

    }
}
