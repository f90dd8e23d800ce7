/*
 * Lets the user keep two lists of numeric partition ranges on a ReadDescription: one for player
 * counts and one for average stack. Add and edit open frmAddEditPartition, then test the result
 * against every other range in the same list. If the bounds touch or cross, an error box is shown
 * and the change is refused. Definition must be assigned before any button is used, because every
 * handler reads its range lists. After each accepted add, edit or remove the control raises
 * anyChange; cancelled dialogs and refused overlaps raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RennoRio.Business;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// Interaction logic for Partitioning.xaml
    /// </summary>
    public partial class Partitioning : UserControl
    {
        /// <summary>
        /// Holds both range lists; the handlers change its collections directly, so every change
        /// lands on the caller's object.
        /// </summary>
        public ReadDescription Definition { get; set; }

        /// <summary>
        /// Raised with this control as sender after a range is added, edited or removed; not raised
        /// when the dialog is cancelled or an overlap is refused.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        public Partitioning()
        {
            InitializeComponent();
        }

        private void btnAddGameSize_Click(object sender, RoutedEventArgs e)
        {
            frmAddEditPartition frm = new frmAddEditPartition();
            if (frm.ShowDialog() == true)
            {
                foreach (PartitionRange existing in Definition.PlayerPartitionRanges)
                {
                    // The four clauses use inclusive bounds and ask whether the existing range
                    // contains the new minimum, has its maximum inside the new range, has its
                    // minimum inside the new range, or contains the new maximum. Shared endpoints
                    // count: existing 1–5 refuses new 5–9 through the first clause, while new 6–9
                    // fails all four and is accepted.
                    if ((existing.Minimum <= frm.Range.Minimum && existing.Maximum >= frm.Range.Minimum)
                        || (existing.Maximum <= frm.Range.Maximum && existing.Maximum >= frm.Range.Minimum) 
                        || (existing.Minimum >= frm.Range.Minimum && existing.Minimum <= frm.Range.Maximum) 
                        || (existing.Maximum >= frm.Range.Maximum && existing.Minimum <= frm.Range.Maximum))
                    {
                        MessageBox.Show("Cannot add this partition as it overlaps with an existing partition", "Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        // Returning on the first clash leaves the list untouched and skips the
                        // change event.
                        return;
                    }
                }
                // Reached only when no existing range clashes, so the list stays free of overlaps
                // as long as additions come through here.
                Definition.PlayerPartitionRanges.Add(frm.Range);
                if (anyChange != null)
                    anyChange(this, new RoutedEventArgs());
            }
        }

        private void btnEditGameSize_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selection; the SelectionChanged handler below disables this button whenever
            // nothing is selected.
            PartitionRange pr = (PartitionRange)lbGameSizePartitions.SelectedItem;
            // Copies the bounds before the dialog opens, so pr can be put back if the edited
            // values clash.
            PartitionRange prOrg = new PartitionRange { Maximum = pr.Maximum, Minimum = pr.Minimum };
            frmAddEditPartition frm = new frmAddEditPartition(pr);
            if (frm.ShowDialog() == true)
            {
                foreach (PartitionRange existing in Definition.PlayerPartitionRanges)
                {
                    // Reference comparison skips the range being edited, so it is not tested
                    // against itself.
                    if (existing != pr)
                    {
                        if ((existing.Minimum <= frm.Range.Minimum && existing.Maximum >= frm.Range.Minimum)
                            || (existing.Maximum <= frm.Range.Maximum && existing.Maximum >= frm.Range.Minimum)
                            || (existing.Minimum >= frm.Range.Minimum && existing.Minimum <= frm.Range.Maximum)
                            || (existing.Maximum >= frm.Range.Maximum && existing.Minimum <= frm.Range.Maximum))
                        {
                            // Restores the selected range's bounds from the copy, so a refused
                            // edit leaves pr as it was before the dialog opened.
                            pr.Maximum = prOrg.Maximum;
                            pr.Minimum = prOrg.Minimum;
                            MessageBox.Show("Cannot add this partition as it overlaps with an existing partition",
                                            "Error",
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
                if (anyChange != null)
                    anyChange(this, new RoutedEventArgs());
            }
        }

        private void btnRemoveGameSize_Click(object sender, RoutedEventArgs e)
        {
            // Removes the selected instance and then raises the change event; this button is
            // enabled only while an item is selected.
            Definition.PlayerPartitionRanges.Remove((PartitionRange)lbGameSizePartitions.SelectedItem);
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Same add-and-check flow as for player ranges, but against AverageStackPartitionRanges;
        /// overlaps are checked only within one list, so the two lists may cover the same values.
        /// </summary>
        private void btnAddAverageStack_Click(object sender, RoutedEventArgs e)
        {
            frmAddEditPartition frm = new frmAddEditPartition();
            if (frm.ShowDialog() == true)
            {
                foreach (PartitionRange existing in Definition.AverageStackPartitionRanges)
                {
                    if ((existing.Minimum <= frm.Range.Minimum && existing.Maximum >= frm.Range.Minimum) 
                        || (existing.Maximum <= frm.Range.Maximum && existing.Maximum >= frm.Range.Minimum) 
                        || (existing.Minimum >= frm.Range.Minimum && existing.Minimum <= frm.Range.Maximum) 
                        || (existing.Maximum >= frm.Range.Maximum && existing.Minimum <= frm.Range.Maximum))
                    {
                        MessageBox.Show("Cannot add this partition as it overlaps with an existing partition", "Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                Definition.AverageStackPartitionRanges.Add(frm.Range);
                if (anyChange != null)
                    anyChange(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Mirrors the player-range edit: it takes a copy, skips pr itself in the check, and
        /// restores pr's bounds on a clash.
        /// </summary>
        private void btnEditAverageStack_Click(object sender, RoutedEventArgs e)
        {
            PartitionRange pr = (PartitionRange)lbAverageStackPartitions.SelectedItem;
            PartitionRange prOrg = new PartitionRange { Maximum = pr.Maximum, Minimum = pr.Minimum };
            frmAddEditPartition frm = new frmAddEditPartition(pr);
            if (frm.ShowDialog() == true)
            {
                foreach (PartitionRange existing in Definition.AverageStackPartitionRanges)
                {
                    if (existing != pr)
                    {
                        // Same inclusive four-clause overlap test as in the add handlers.
                        if ((existing.Minimum <= frm.Range.Minimum && existing.Maximum >= frm.Range.Minimum) 
                            || (existing.Maximum <= frm.Range.Maximum && existing.Maximum >= frm.Range.Minimum) 
                            || (existing.Minimum >= frm.Range.Minimum && existing.Minimum <= frm.Range.Maximum) 
                            || (existing.Maximum >= frm.Range.Maximum && existing.Minimum <= frm.Range.Maximum))
                        {
                            pr.Maximum = prOrg.Maximum;
                            pr.Minimum = prOrg.Minimum;
                            MessageBox.Show("Cannot add this partition as it overlaps with an existing partition",
                                            "Error",
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
                if (anyChange != null)
                    anyChange(this, new RoutedEventArgs());
            }
        }

        private void btnRemoveAverageStack_Click(object sender, RoutedEventArgs e)
        {
            Definition.AverageStackPartitionRanges.Remove((PartitionRange)lbAverageStackPartitions.SelectedItem);
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Edit and remove both act on the selected item, so they are enabled exactly when an item
        /// is selected and disabled when the selection clears.
        /// </summary>
        private void lbGameSizePartitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbGameSizePartitions.SelectedItem != null)
            {
                btnEditGameSize.IsEnabled = true;
                btnRemoveGameSize.IsEnabled = true;
            }
            else
            {
                btnEditGameSize.IsEnabled = false;
                btnRemoveGameSize.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same enable rule for the average-stack buttons, so their handlers can cast SelectedItem
        /// without finding it empty.
        /// </summary>
        private void lbAverageStackPartitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbAverageStackPartitions.SelectedItem != null)
            {
                btnEditAverageStack.IsEnabled = true;
                btnRemoveAverageStack.IsEnabled = true;
            }
            else
            {
                btnEditAverageStack.IsEnabled = false;
                btnRemoveAverageStack.IsEnabled = false;
            }
        }
    }
}
