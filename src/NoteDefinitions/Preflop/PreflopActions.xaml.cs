/*
 * Backs a panel of preflop-action checkboxes and reads or writes its state through properties.
 * SelectedActions maps checkboxes named "cb" plus an action name to and from
 * RennoRio.Business.PreflopActions values. An empty list stands for "every action", which both the
 * getter and the setter rely on. Paired text boxes hold the manual open-raise and reraise bounds.
 * Image clicks open a detail panel for one action, and any wired control change is relayed through
 * the anyChange event.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using RennoRio;
using RennoRio.Controls;
using RennoRio.Security;
using RennoRio.Business;

using DorbeRex.Business;


#endregion

namespace DorbeRex.Contents.NoteDefinitions.Preflop
{
    public partial class PreflopActions : UserControl
    {
        #region Event EventHandlers

        #region anyChange

        /// <summary>
        /// Raised with this control as sender and fresh RoutedEventArgs whenever a control wired to
        /// AnyChange fires.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        #endregion

        #endregion

        #region Properties

        #region SelectedActions

        /// <summary>
        /// Delegates to GetSelectedActions and SetSelectedActions, so reading it scans MainGrid
        /// each time rather than returning stored state.
        /// </summary>
        public List<RennoRio.Business.PreflopActions> SelectedActions
        {
            get { return GetSelectedActions(); }
            set { SetSelectedActions(value); }
        }

        #endregion

        #region OpenRaise

        public bool IsManualOpenRaise
        {
            get
            {
                return cbManualOpenRaise.IsChecked == true;
            }
        }

        /// <summary>
        /// A blank box reads as 0; other text goes through decimal.Parse, so non-numeric input
        /// throws. Setting 1.5 shows "1.500" and ticks the manual box, while setting 0 leaves the
        /// checkbox as it was.
        /// </summary>
        public decimal MinimumManualOpenRaise
        {
            get
            {
                if (txtMinimumOpenRaise.Text.Trim() == "")
                    return 0;

                return decimal.Parse(txtMinimumOpenRaise.Text.Trim());
            }
            set
            {
                txtMinimumOpenRaise.Text = value.ToString("0.000");

                if (value > 0)
                    cbManualOpenRaise.IsChecked = true;
            }
        }

            /// <summary>
            /// Passed on to each pnlBolt opened from imgCallNBet_MouseDown.
            /// </summary>
            public CaddyModel Model { get; set; }


        /// <summary>
        /// Same rules as the minimum: blank reads as 0, the value is formatted to three decimals,
        /// and a positive value ticks cbManualOpenRaise.
        /// </summary>
        public decimal MaximumManualOpenRaise
        {
            get
            {
                if (txtMaximumOpenRaise.Text.Trim() == "")
                    return 0;

                return decimal.Parse(txtMaximumOpenRaise.Text.Trim());
            }
            set
            {
                txtMaximumOpenRaise.Text = value.ToString("0.000");

                if(value>0)
                    cbManualOpenRaise.IsChecked = true;
            }
        }

        #endregion

        public bool IsManualReraise
        {
            get
            {
                return cbManualReraise.IsChecked == true;
            }
        }

        /// <summary>
        /// Returns 0 when the manual box is unchecked or the text is blank. An indeterminate
        /// checkbox (null) is not false, so it falls through to parsing.
        /// </summary>
        public decimal MaximumManualReraise
        {
            get
            {
                if (cbManualReraise.IsChecked == false)
                    return 0;

                if (txtMaximumPreflopRaiseRatio.Text.Trim() == "")
                    return 0;

                return decimal.Parse(txtMaximumPreflopRaiseRatio.Text.Trim());
            }
            set
            {
                txtMaximumPreflopRaiseRatio.Text = value.ToString("0.000");

                if (value > 0)
                    cbManualReraise.IsChecked = true;
            }
        }



        /// <summary>
        /// Same gating as the maximum. Setting a positive value ticks cbManualReraise, but 0 does
        /// not untick it.
        /// </summary>
        public decimal MinimumManualReraise
        {
            get
            {
                if (cbManualReraise.IsChecked == false)
                    return 0;

                if (txtMinimumPreflopRaiseRatio.Text.Trim() == "")
                    return 0;

                return decimal.Parse(txtMinimumPreflopRaiseRatio.Text.Trim());
            }
            set
            {
                txtMinimumPreflopRaiseRatio.Text = value.ToString("0.000");

                if (value > 0)
                    cbManualReraise.IsChecked = true;
            }
        }


        #region Exclusive

        public bool IsExclusive
        {
            get
            {
                return cbExclusive.IsChecked == true;
            }
            set
            {
                if (value)
                    cbExclusive.IsChecked = true;
                
                else
                    cbExclusive.IsChecked = false;
            }
        }

        #endregion

        #region IsHidePosts

        /// <summary>
        /// Any assigned value, true or false, hides and unchecks both post checkboxes and their
        /// images. Once unchecked and collapsed, they are skipped when GetSelectedActions computes
        /// allSelected.
        /// </summary>
        public bool IsHidePosts
        {
            set
            {
                imgPostSmall.Visibility = Visibility.Collapsed;
                cbPostSmall.Visibility = Visibility.Collapsed;
                cbPostSmall.IsChecked = false;
                cbPostBig.IsChecked = false;
                
                imgPostBig.Visibility = Visibility.Collapsed;
                cbPostBig.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #endregion

        public PreflopActions()
        {
            InitializeComponent();
        }

        #region Event Handlers

        #region ActionSeek

        /// <summary>
        /// Empty handler kept for an event hookup.
        /// </summary>
        private void ActionSeek(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        #endregion

        #region AnyChange

        /// <summary>
        /// Forwards changes from individual controls as one control-level notification.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange.Invoke(this, new RoutedEventArgs());
        }

        #endregion

        #region Select and UnSelect all

        /// <summary>
        /// Only direct MainGrid children whose exact type is CheckBox are touched. cbNone is left
        /// unchanged.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement child in MainGrid.Children)
            {
                if (child.GetType() == typeof(CheckBox))
                {
                    if(((CheckBox)child).Name != "cbNone")
                        ((CheckBox)child).IsChecked=true;
                }
            }
        }

        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement child in MainGrid.Children)
            {
                if (child.GetType() == typeof(CheckBox))
                {
                    if(((CheckBox)child).Name != "cbNone")
                        ((CheckBox)child).IsChecked=false;
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        #region SetSelectedActions


        /// <summary>
        /// An empty list with manual open raise off means "all actions": every "cb" box except
        /// cbNone gets ticked.
        /// </summary>
        private void SetSelectedActions(List<RennoRio.Business.PreflopActions> actions)
        {
            if (actions.Count == 0 && !IsManualOpenRaise)
            {
                foreach (UIElement child in MainGrid.Children)
                {
                    if (child.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)child;

                        if (cb.Name.StartsWith("cb") && cb.Name != "cbNone")
                            cb.IsChecked = true;
                    }

                    // Runs for every child in the loop, not just checkboxes, so cbNone always ends
                    // up unchecked in this branch.
                    cbNone.IsChecked = false;
                }


            }

            else
            {
                // An empty list while manual open raise is on reaches this branch, leaving every
                // box unchecked.
                foreach (UIElement child in MainGrid.Children)
                {
                    if (child.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)child;

                        if(cb.Name.StartsWith("cb"))
                            cb.IsChecked = false;
                    }
                }

                foreach (RennoRio.Business.PreflopActions a in actions)
                {
                    // A value named X maps to checkbox "cbX". This assumes a matching checkbox
                    // exists for each value, since cb is dereferenced without a check.
                    CheckBox cb = (CheckBox)(UIHelper.FindChild(MainGrid, "cb" + a.ToString(), typeof(CheckBox)));
                    cb.IsChecked = true;
                }
            }
        }

        #endregion

        #region GetSelectedActions

        private List<RennoRio.Business.PreflopActions> GetSelectedActions()
        {
            List<RennoRio.Business.PreflopActions> actions = new List<RennoRio.Business.PreflopActions>();

            // Stays true only if every visible, unchecked "cb" box has content containing "fold".
            // Fold boxes therefore do not block "all selected".
            bool allSelected = true;

            foreach (UIElement child in MainGrid.Children)
            {
                if (child.GetType() == typeof(CheckBox))
                {
                    CheckBox cb = (CheckBox)child;

                    if (cb.Name.StartsWith("cb"))
                    {
                        if (cb.IsChecked == true)
                        {
                            // Strips the "cb" prefix and parses the rest case-insensitively, so a
                            // checked cbNone yields PreflopActions.None.
                            actions.Add((RennoRio.Business.PreflopActions)Enum.Parse(typeof(RennoRio.Business.PreflopActions), cb.Name.Substring(2), true));
                        }

                        else if(cb.Visibility==Visibility.Visible && cb.Content.ToString().ToLower().Contains("fold")==false)
                            allSelected=false;
                    }
                }
            }

            // When everything counts as selected, the list collapses to empty, which
            // SetSelectedActions reads back as "all". None is kept only if cbNone is ticked.
            if (allSelected)
            {
                actions.Clear();

                if (cbNone.IsChecked == true)
                    actions.Add(RennoRio.Business.PreflopActions.None);
            }

            return actions;
        }

        #endregion

        #endregion

        private void imgCallNBet_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Drops the first three characters of the image name, so "imgX" gives "X". That
                // text serves as both the enum name and the checkbox suffix.
                string action = ((Image)sender).Name.Substring(3);

                RennoRio.Business.PreflopActions selectedAction = (RennoRio.Business.PreflopActions)Enum.Parse(typeof(RennoRio.Business.PreflopActions), action, true);

                CheckBox cb = (CheckBox)(UIHelper.FindChild(MainGrid, "cb" + action, typeof(CheckBox)));

                // Opens the panel for that action, labelled with the checkbox caption, as a new
                // item in the main page's document group.
                pnlBolt bolt = new pnlBolt(Model, selectedAction, cb.Content.ToString());
                GlobalVariables.MainPage.documentGroup1.Items.Add(bolt);
            }

            catch { }
        }

        private void imgHelp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Starts a process on a web address so the shell opens it in the default handler.
                // Errors are ignored.
                System.Diagnostics.Process webProcess;
                webProcess = new System.Diagnostics.Process();
                webProcess.StartInfo.FileName = "http://www.videohelp.example/videos/preflop-actions/preflop-actions.html";
                webProcess.Start();
            }

            catch { }
        }
    }
}
