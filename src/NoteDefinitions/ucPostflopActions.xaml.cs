/*
 * Lets the user pick a set of postflop actions from checkboxes spread over five action canvases
 * and MainGrid, plus an exclusive flag and an optional manual bet range, and converts that state
 * to and from a List<PostflopActions>. Each checkbox is named "cb" followed by an enum member
 * name, and SetSelected and GetSelected rely on that naming in both directions. A selection
 * covering every non-fold action is stored as an empty list: setting an empty list ticks
 * everything, and reading a fully ticked control yields an empty list. Group and global buttons
 * tick or clear boxes, clicking an image opens a pnlBolt panel in the main page, and AnyChange
 * passes changes on through anyChange.
 */
using RennoRio.Business;
using RennoRio.Controls;
using DorbeRex.Business;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorbeRex.Contents.NoteDefinitions
{
    public partial class ucPostflopActions : UserControl
    {
        #region Constructors

        public ucPostflopActions()
        {
            // Builds the XAML tree; every named checkbox, text box and canvas used below is null
            // until this runs.
            this.InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by AnyChange with this control as sender and a fresh RoutedEventArgs, so
        /// listeners never see which child changed.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        #endregion

        #region Properties

        /// <summary>
        /// Reads and writes go through GetSelected and SetSelected, so each get rescans the
        /// checkboxes and each set rewrites them; an empty list stands for a fully ticked control,
        /// fold boxes aside.
        /// </summary>
        public List<PostflopActions> SelectedActions
        {
            get { return this.GetSelected(); }
            set { this.SetSelected(value); }
        }

        public bool IsExclusive
        {
            // IsChecked is a nullable bool, so an indeterminate checkbox reads as false.
            get { return cbExclusive.IsChecked == true; }
            set { cbExclusive.IsChecked = value; }
        }

        public decimal MinimumManualBet
        {
            get
            {
                // Returns 0 when the box is blank or cbManualBet is unticked; an indeterminate
                // cbManualBet (null) is not equal to false, so the text is still parsed.
                // decimal.Parse uses the current culture and throws FormatException on text such
                // as "abc".
                if (txtMinimumManual.Text.Trim() == "" || cbManualBet.IsChecked == false) return 0;
                else return decimal.Parse(txtMinimumManual.Text.Trim());
            }
            set
            {
                // Written with two decimals, e.g. 2.5 becomes "2.50", with the current culture's
                // separator. A positive value ticks cbManualBet, but 0 leaves it as it was, so
                // setting 0 does not switch manual betting off.
                txtMinimumManual.Text = value.ToString("0.00");
                if (value > 0) cbManualBet.IsChecked = true;
            }
        }

        /// <summary>
        /// Same rules as MinimumManualBet, applied to txtMaximumManual.
        /// </summary>
        public decimal MaximumManualBet
        {
            get
            {
                if (txtMaximumManual.Text.Trim() == "" || cbManualBet.IsChecked == false) return 0;
                else return decimal.Parse(txtMaximumManual.Text.Trim());
            }
            set
            {
                txtMaximumManual.Text = value.ToString("0.00");
                if (value > 0) cbManualBet.IsChecked = true;
            }
        }

        public bool IsManualBet
        {
            get { return cbManualBet.IsChecked == true; }
            // Setting false unticks cbManualBet, which makes both bet getters return 0 while the
            // text boxes keep their contents.
            set
            {
                if (value)
                {
                    cbManualBet.IsChecked = true;
                }
                else
                {
                    cbManualBet.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Passed unchanged into each pnlBolt created by imgRaiseNOverBet_MouseDown; nothing else
        /// in this control reads it.
        /// </summary>
        public CaddyModel Model { get; set; }

        #endregion

        #region Button events

        /// <summary>
        /// Ticks every direct CheckBox child with the cb prefix in the five action canvases and
        /// MainGrid, skipping cbNone, then unticks cbNone. The exact type test skips CheckBox
        /// subclasses, and boxes nested inside other panels are not visited.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvBets.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                }
            }

            foreach (UIElement u in this.cnvCalls.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                }
            }

            foreach (UIElement u in this.cnvChecks.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                }
            }

            foreach (UIElement u in this.cnvRaises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                }
            }

            foreach (UIElement u in this.cnvReraises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                }
            }

            foreach (UIElement u in this.MainGrid.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                }
            }

            cbNone.IsChecked = false;
        }

        /// <summary>
        /// Clears the same set of boxes that Select all ticks; cbNone keeps its state.
        /// </summary>
        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvBets.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = false;
                }
            }

            foreach (UIElement u in this.cnvCalls.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = false;
                }
            }

            foreach (UIElement u in this.cnvChecks.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = false;
                }
            }

            foreach (UIElement u in this.cnvRaises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = false;
                }
            }

            foreach (UIElement u in this.cnvReraises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = false;
                }
            }

            foreach (UIElement u in this.MainGrid.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = false;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forwards a change from a child control to anyChange listeners, replacing the sender with
        /// this control.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null) anyChange(this, new RoutedEventArgs());
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// An empty list ticks everything; any other list clears all boxes and then ticks one box
        /// per listed action, so the control holds exactly the listed actions that have a box.
        /// </summary>
        private void SetSelected(List<PostflopActions> values)
        {
            if (values.Count == 0)
            {
                // Every action canvas is ticked, as Select all does, so the selection reads back
                // as all actions.
                this.btnSelectAll_Click(null, null);
                foreach (UIElement u in this.MainGrid.Children)
                {
                    if (u.GetType() == typeof(CheckBox))
                    {
                        CheckBox c = (CheckBox)u;
                        if (c.Name.StartsWith("cb") && c.Name != "cbNone") c.IsChecked = true;
                    }
                }

                cbNone.IsChecked = false;
                return;
            }

            // Clearing first stops boxes ticked earlier from surviving into the new selection;
            // cbNone is not cleared by this call.
            this.btnUnselectAll_Click(null, null);

            // Each box is found as "cb" plus the enum name, trying the containers in a fixed order
            // and stopping at the first hit. An action with no matching box is skipped without
            // error, e.g. an action whose box sits in cnvCalls is tried in cnvBets first, then
            // found and ticked.
            foreach (PostflopActions a in values)
            {
                CheckBox cb = (CheckBox)UIHelper.FindChild(this.cnvBets, "cb" + a, typeof(CheckBox));
                if (cb != null)
                {
                    cb.IsChecked = true;
                    continue;
                }
                cb = (CheckBox)UIHelper.FindChild(this.cnvCalls, "cb" + a, typeof(CheckBox));
                if (cb != null)
                {
                    cb.IsChecked = true;
                    continue;
                }
                cb = (CheckBox)UIHelper.FindChild(this.cnvChecks, "cb" + a, typeof(CheckBox));
                if (cb != null)
                {
                    cb.IsChecked = true;
                    continue;
                }
                cb = (CheckBox)UIHelper.FindChild(this.cnvRaises, "cb" + a, typeof(CheckBox));
                if (cb != null)
                {
                    cb.IsChecked = true;
                    continue;
                }
                cb = (CheckBox)UIHelper.FindChild(this.cnvReraises, "cb" + a, typeof(CheckBox));
                if (cb != null)
                {
                    cb.IsChecked = true;
                    continue;
                }
                cb = (CheckBox)UIHelper.FindChild(this.MainGrid, "cb" + a, typeof(CheckBox));
                if (cb != null)
                {
                    cb.IsChecked = true;
                    continue;
                }
            }
        }

        /// <summary>
        /// Scans the direct CheckBox children of all six containers, collecting ticked actions and
        /// tracking whether every relevant box is ticked.
        /// </summary>
        private List<PostflopActions> GetSelected()
        {
            List<PostflopActions> list = new List<PostflopActions>();

            bool allChecked = true;

            List<Canvas> canvasList = new List<Canvas>() { this.cnvBets, this.cnvCalls, this.cnvChecks, this.cnvRaises, this.cnvReraises, this.MainGrid };

            foreach (Canvas canvas in canvasList)
            {
                foreach (UIElement u in canvas.Children)
                {
                    if (u.GetType() == typeof(CheckBox))
                    {
                        CheckBox c = (CheckBox)u;
                        // Every cb-prefixed box in these containers needs a name whose remainder
                        // parses as a PostflopActions member, ignoring case, or Enum.Parse throws
                        // ArgumentException.
                        if (c.Name.StartsWith("cb"))
                        {
                            if (c.IsChecked == true)
                            {
                                list.Add((PostflopActions)Enum.Parse(typeof(PostflopActions), c.Name.Substring(2), true));
                            }
                            else
                            {
                                // An unticked box whose caption contains "fold" in any case does
                                // not clear allChecked, so fold boxes may stay unticked while the
                                // control still counts as fully ticked.
                                if (!c.Content.ToString().ToLower().Contains("fold")) allChecked = false;
                            }
                        }
                    }
                }
            }

            // A fully ticked control collapses to an empty list, the same form SetSelected accepts
            // for all actions; e.g. every box ticked except one fold box gives [] rather than the
            // full list.
            if (allChecked) list.Clear();

            // With cbNone ticked and an empty list, whether nothing was ticked or the list was
            // cleared by allChecked, the result becomes the single value PostflopActions.All.
            if (cbNone.IsChecked == true && list.Count == 0)
            {
                list.Add(PostflopActions.All);
                return list;
            }

            return list;
        }

        /// <summary>
        /// Ticks by name the 25 boxes cb&lt;size&gt;Raise&lt;size&gt;Bet, five raise prefixes by
        /// five bet suffixes, rather than scanning a canvas; the chained assignment sets each of
        /// them to true.
        /// </summary>
        private void btnSelectAllRaises_Click(object sender, RoutedEventArgs e)
        {
            this.cbMinRaiseMinBet.IsChecked = this.cbMinRaiseSmallBet.IsChecked = this.cbMinRaiseMediumBet.IsChecked = this.cbMinRaisePotBet.IsChecked = this.cbMinRaiseOverBet.IsChecked = this.cbSmallRaiseMinBet.IsChecked = this.cbSmallRaiseSmallBet.IsChecked = this.cbSmallRaiseMediumBet.IsChecked = this.cbSmallRaisePotBet.IsChecked = this.cbSmallRaiseOverBet.IsChecked = this.cbMediumRaiseMinBet.IsChecked = this.cbMediumRaiseSmallBet.IsChecked = this.cbMediumRaiseMediumBet.IsChecked = this.cbMediumRaisePotBet.IsChecked = this.cbMediumRaiseOverBet.IsChecked = this.cbPotRaiseMinBet.IsChecked = this.cbPotRaiseSmallBet.IsChecked = this.cbPotRaiseMediumBet.IsChecked = this.cbPotRaisePotBet.IsChecked = this.cbPotRaiseOverBet.IsChecked = this.cbOverRaiseMinBet.IsChecked = this.cbOverRaiseSmallBet.IsChecked = this.cbOverRaiseMediumBet.IsChecked = this.cbOverRaisePotBet.IsChecked = this.cbOverRaiseOverBet.IsChecked = true;
        }

        #endregion

        #region Bolt events

        private void imgRaiseNOverBet_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any failure, such as an image name that is not an enum member or no matching box in
            // MainGrid (cb is then null), is discarded by the empty catch, so the click has no
            // effect.
            try
            {
                // The image name without its first three characters must be both a PostflopActions
                // name and the suffix of a cb box in MainGrid; e.g. an image named imgX pairs with
                // cbX.
                string titleName = ((Image)sender).Name.Substring(3);
                PostflopActions action = (PostflopActions)Enum.Parse(typeof(PostflopActions), titleName, true);
                CheckBox cb = (CheckBox)UIHelper.FindChild(this.MainGrid, "cb" + titleName, typeof(CheckBox));
                // The box caption is passed to pnlBolt along with Model and the parsed action.
                pnlBolt pnl = new pnlBolt(this.Model, action, cb.Content.ToString());

                // The panel opens by being added to the main page's document group.
                GlobalVariables.MainPage.documentGroup1.Items.Add(pnl);
            }
            catch { }
        }

        #endregion

        #region Check events

        /// <summary>
        /// Unlike Select all, the group buttons ignore names and set every direct CheckBox child of
        /// their one canvas.
        /// </summary>
        private void btnSelectChecks_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvChecks.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clears every direct CheckBox child of cnvChecks, whatever its name.
        /// </summary>
        private void btnUnselectChecks_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvChecks.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = false;
                }
            }
        }

        #endregion

        #region Bet events

        /// <summary>
        /// Ticks every direct CheckBox child of cnvBets, whatever its name.
        /// </summary>
        private void btnSelectBets_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvBets.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clears every direct CheckBox child of cnvBets.
        /// </summary>
        private void btnUnselectBets_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvBets.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = false;
                }
            }
        }

        #endregion

        #region Call events

        /// <summary>
        /// Ticks every direct CheckBox child of cnvCalls.
        /// </summary>
        private void btnSelectCalls_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvCalls.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clears every direct CheckBox child of cnvCalls.
        /// </summary>
        private void btnUnselectCalls_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvCalls.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = false;
                }
            }
        }

        #endregion

        #region Raise events

        /// <summary>
        /// Clears every direct CheckBox child of cnvRaises by scanning, while
        /// btnSelectAllRaises_Click ticks raise boxes by their fixed names instead.
        /// </summary>
        private void btnUnselectRaises_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvRaises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = false;
                }
            }
        }

        #endregion

        #region Reraise events

        /// <summary>
        /// Ticks every direct CheckBox child of cnvReraises.
        /// </summary>
        private void btnSelectReraises_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvReraises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clears every direct CheckBox child of cnvReraises.
        /// </summary>
        private void btnUnselectReraises_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement u in this.cnvReraises.Children)
            {
                if (u.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox)u;
                    c.IsChecked = false;
                }
            }
        }

        #endregion
    }
}
