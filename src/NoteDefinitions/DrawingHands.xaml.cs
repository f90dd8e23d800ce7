/*
 * Presents hand classifications as check boxes in MainGrid, each named "cb" followed by a
 * HandClassifications member name, and converts between those boxes and a list of classifications.
 * Reading SelectedClassifications parses the names of the checked boxes and also recomputes
 * IsAllSelected. Setting it clears every box, ticks the ones that match the list, and hooks the
 * two straight-outs text boxes to anyChange. The buttons and the public ClearAll and SelectAll
 * methods share one scan, which touches only direct children of MainGrid whose exact type is
 * CheckBox and whose name starts with "cb".
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RennoRio.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for DrawingHands.xaml
    /// </summary>
    public partial class DrawingHands : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised through AnyChange with this control as sender, so listeners see this control
        /// rather than the inner element that changed.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>
        /// Updated only as a side effect of reading SelectedClassifications, so it keeps its last
        /// value until the getter runs again.
        /// </summary>
        public bool IsAllSelected { get; private set; }

        public DrawingHands()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The incoming arguments are dropped and a fresh RoutedEventArgs is sent, and nothing is
        /// raised while no listener is attached.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        public List<HandClassifications> SelectedClassifications
        {
            get
            {
                // Each read builds a new list, so changes made to the returned list do not reach
                // the check boxes.
                return GetClassifications();
            }
            set
            {
                // Runs before the handlers are hooked, so the text boxes raise anyChange only for
                // edits made after the first set, and a null value throws here before any hooking
                // happens.
                SetClassifications(value);
                // The text box handlers are removed before they are added, so however often the
                // selection is set, one edit raises anyChange once.
                txtMaximumStraightOuts.TextChanged -= new TextChangedEventHandler(AnyChange);
                txtMinimumStraightOuts.TextChanged -= new TextChangedEventHandler(AnyChange);
                txtMaximumStraightOuts.TextChanged += new TextChangedEventHandler(AnyChange);
                txtMinimumStraightOuts.TextChanged += new TextChangedEventHandler(AnyChange);
            }
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement item in MainGrid.Children)
            {
                // Exact type comparison, so a control derived from CheckBox is skipped.
                if (item.GetType() == typeof(CheckBox))
                {
                    var cb = (CheckBox)item;
                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = true;
                    }
                }
            }
        }

        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement item in MainGrid.Children)
            {
                if (item.GetType() == typeof(CheckBox))
                {
                    var cb = (CheckBox)item;
                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = false;
                    }
                }
            }
        }

        private List<HandClassifications> GetClassifications()
        {
            List<HandClassifications> classifications = new List<HandClassifications>();
            // Starts true and is cleared by any unchecked "cb" box, so with no such boxes it stays
            // true while the returned list is empty.
            IsAllSelected = true;
            foreach (UIElement item in MainGrid.Children)
            {
                if (item.GetType() == typeof(CheckBox))
                {
                    var cb = (CheckBox)item;

                    if (cb.Name.StartsWith("cb"))
                    {
                        // A null (indeterminate) IsChecked counts as unchecked and clears
                        // IsAllSelected.
                        if (cb.IsChecked.GetValueOrDefault() == true)
                        {
                            // The text after "cb" must name a HandClassifications member, matched
                            // without regard to case: a box named cbX adds member X, and any other
                            // name makes Enum.Parse throw.
                            classifications.Add((HandClassifications)Enum.Parse(typeof(HandClassifications), cb.Name.Substring(2), true));
                        }
                        else
                        {
                            IsAllSelected = false;
                        }
                    }
                }
            }

            return classifications;
        }

        private void SetClassifications(List<HandClassifications> values)
        {
            // Every box is cleared first, so classifications missing from values end up unchecked
            // instead of keeping their old state.
            foreach (UIElement item in MainGrid.Children)
            {
                if (item.GetType() == typeof(CheckBox))
                {
                    var cb = (CheckBox)item;
                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = false;
                    }
                }
            }

            foreach (HandClassifications item in values)
            {
                // Values with no matching box are skipped, and a duplicate value only ticks the
                // same box again.
                if (UIHelper.FindChild(MainGrid, "cb" + item.ToString(), typeof(CheckBox)) != null)
                {
                    ((CheckBox)UIHelper.FindChild(MainGrid, "cb" + item.ToString(), typeof(CheckBox))).IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Same effect as the unselect button, for callers outside the control.
        /// </summary>
        public void ClearAll()
        {
            foreach (UIElement item in MainGrid.Children)
            {
                if (item.GetType() == typeof(CheckBox))
                {
                    var cb = (CheckBox)item;

                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same effect as the select-all button, for callers outside the control.
        /// </summary>
        public void SelectAll()
        {
            foreach (UIElement item in MainGrid.Children)
            {
                if (item.GetType() == typeof(CheckBox))
                {
                    var cb = (CheckBox)item;
                    if (cb.Name.StartsWith("cb"))
                    {
                        cb.IsChecked = true;
                    }
                }
            }
        }
    }
}
