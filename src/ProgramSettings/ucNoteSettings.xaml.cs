/*
 * A WPF settings panel that copies the note options of a CaddyModel's Settings into check boxes
 * and writes them back, and that lets the user reorder two lists: note groupings and sort
 * priorities. Setting Model fills the check boxes while isLoading is raised, then fills both
 * lists. Save copies the check box states back, mirrors three of them into GlobalController, and
 * may queue a separator pending task. Reordering either list saves at once and raises anyChange.
 * Model must be set before Save, the handlers or the refresh image are used, because they all read
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DorbeRex.Business;
using System.Data;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using RennoRio.Business;
using RennoRio.Controls;

namespace DorbeRex.Contents.ProgramSettings
{
    public partial class ucNoteSettings
    {
        #region properties

        /// <summary>
        /// The only reader is cbHighlightHem_Checked, which skips its warning while this is true.
        /// The Model setter holds it true while it assigns IsChecked values.
        /// </summary>
        private bool isLoading = false; // use to disable events while loading
        /// <summary>
        /// Set by cbSeparateGroups_Checked and read by Save to decide whether a separator task may
        /// be queued.
        /// </summary>
        private bool isSeparateGroupsChanged = false;

        /// <summary>
        /// Backing field. Some members use it directly and others use Model, and both reach the
        /// same object.
        /// </summary>
        private CaddyModel model;
        public CaddyModel Model
        {
            get { return model; }
            set
            {
                model = value;

                // Assigning IsChecked below can fire Checked handlers, and this flag keeps the
                // highlight warning from showing during that load.
                isLoading = true;

                // The sorting group box is only shown for embedded models.
                if (!Model.IsEmbedded)
                {
                    gbSorting.Visibility = Visibility.Hidden;
                }

                cbProcessHero.IsChecked = Model.Settings.IsProcessHeroReads;
                cbShowPercentages.IsChecked = Model.Settings.IsShowPercentage;
                cbPrintNetBigBlinds.IsChecked = Model.Settings.IsPrintNetBigBlinds;
                cbPrintAverageBigBlinds.IsChecked = Model.Settings.IsPrintAverageBigBlinds;
                cbIsPrintPreflopRangeStoveStyle.IsChecked = Model.Settings.IsPrintPreflopRangeStoveStyle;
                cbPt3Compression.IsChecked = Model.Settings.PT3Compression;
                cbHighlightHem.IsChecked = Model.Settings.HighlightNotes;
                cbSortNotesByStreet.IsChecked = Model.Settings.SortNotesByStreet;
                cbSeparateGroups.IsChecked = Model.Settings.AddSpaceBetweenGroups;
                // The handlers are attached after the initial IsChecked assignment, so loading the
                // stored value does not count as a user change. Checked and Unchecked share one
                // handler, so either direction sets the flag.
                cbSeparateGroups.Checked += new RoutedEventHandler(cbSeparateGroups_Checked);
                cbSeparateGroups.Unchecked += new RoutedEventHandler(cbSeparateGroups_Checked);
                cbPrintValuesForImplicits.IsChecked = Model.Settings.IsPrintValuesForImplicits;
                cbIsShowHM2MainNoteTab.IsChecked = Model.Settings.IsShowHM2MainNoteTab;
                cbIsShowPoolStrengthInSpark.IsChecked = model.Settings.IsShowPoolStrengthInSpark;
                cbIsUseSessionNotes.IsChecked = Model.Settings.IsUseSessionNotes;
                cbIsCombineSessionNotesAcrossTables.IsChecked = model.Settings.IsCombineSessionNotesAcrossTables;               
               
                // Combining session notes across tables only makes sense with session notes on.
                // This applies at load the same rule that AnyChange enforces later.
                if (!model.Settings.IsUseSessionNotes)
                {
                    cbIsCombineSessionNotesAcrossTables.IsEnabled = false;
                }

                // Done while isLoading is still true, so list setup runs as part of the load.
                LoadGroupings();

                isLoading = false;

                // this removes the controls styles (we over ride control styles with V10 styles so this removes that
                UIHelper.SetAllStylesNull(this.Content as FrameworkElement);
                }
        }

        #endregion

        /// <summary>
        /// Raised after every edit so the host can react, for example by enabling its own save.
        /// Callers check it for null first because it may have no subscribers.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>
        /// Hides check boxes by application mode. Default4Bet hides PT3 compression, highlighting,
        /// sort by street and group separation, and every other mode hides the two session note
        /// boxes. Any failure is shown in a message box rather than thrown.
        /// </summary>
        public ucNoteSettings()
        {
            try
            {
                InitializeComponent();

                if (GlobalController.ApplicationMode == ApplicationMode.Default4Bet)
                {
                    cbPt3Compression.Visibility = Visibility.Hidden;
                    imgPT3Compression.Visibility = Visibility.Hidden;
                    cbHighlightHem.Visibility = Visibility.Hidden;
                    cbSortNotesByStreet.Visibility = Visibility.Hidden;
                    cbSeparateGroups.Visibility = Visibility.Hidden;
                }
                else
                {
                    cbIsUseSessionNotes.Visibility = Visibility.Hidden;
                    cbIsCombineSessionNotesAcrossTables.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error!");
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so comparing it with true turns both false and an
        /// indeterminate null into false.
        /// </summary>
        public void Save()
        {
            try
            {
                Model.Settings.IsProcessHeroReads = cbProcessHero.IsChecked == true;
                Model.Settings.IsShowPercentage = cbShowPercentages.IsChecked == true;
                Model.Settings.IsPrintNetBigBlinds = cbPrintNetBigBlinds.IsChecked == true;
                Model.Settings.IsPrintAverageBigBlinds = cbPrintAverageBigBlinds.IsChecked == true;
                // These three options are also copied into GlobalController, so code that reads
                // the global values sees the change without reloading settings.
                GlobalController.IsPrintNetBigBlinds = Model.Settings.IsPrintNetBigBlinds;
                GlobalController.IsPrintAverageBigBlinds = Model.Settings.IsPrintAverageBigBlinds;
                Model.Settings.IsPrintPreflopRangeStoveStyle = cbIsPrintPreflopRangeStoveStyle.IsChecked == true;
                GlobalController.IsPrintPreflopRangeStoveStyle = Model.Settings.IsPrintPreflopRangeStoveStyle;
                Model.Settings.PT3Compression = cbPt3Compression.IsChecked == true;
                Model.Settings.HighlightNotes = cbHighlightHem.IsChecked == true;
                Model.Settings.SortNotesByStreet = cbSortNotesByStreet.IsChecked == true;
                Model.Settings.AddSpaceBetweenGroups = cbSeparateGroups.IsChecked == true;
                Model.Settings.IsPrintValuesForImplicits = cbPrintValuesForImplicits.IsChecked == true;
                Model.Settings.IsShowHM2MainNoteTab = cbIsShowHM2MainNoteTab.IsChecked == true;
                model.Settings.IsShowPoolStrengthInSpark = cbIsShowPoolStrengthInSpark.IsChecked == true;
                Model.Settings.IsUseSessionNotes = cbIsUseSessionNotes.IsChecked == true;
                Model.Settings.IsCombineSessionNotesAcrossTables = cbIsCombineSessionNotesAcrossTables.IsChecked == true;

                // A separator task is queued only when group separation was toggled, no
                // NeedsSeparatorProcessing task is already pending, and the mode is Default. The
                // test keeps the task from being queued twice. The notice dialog is skipped once
                // the user has chosen not to see it again.
                if (isSeparateGroupsChanged)
                {
                    if (GlobalVariables.PendingTaskManager.PendingTasks.Where(t => t.TaskType == ProcessTaskTypes.NeedsSeparatorProcessing).Count() == 0
                        && GlobalController.ApplicationMode == ApplicationMode.Default)
                    {
                        if (!Model.Settings.DontShowPendingTaskAdded)
                        {
                            MessageBoxEx msg = new MessageBoxEx();
                            msg.Title = "Pending Task Added";
                            msg.txtInfo.Text = "A pending task has been added to your start page.  When you are finished making updates please go to the start page and perform the pending tasks so your data remains correct";
                            msg.ShowDialog();

                            if (msg.cbDontShowAgain.IsChecked == true)
                            {
                                // The opt-out is saved at once so it holds even if the caller
                                // never saves the rest of the settings.
                                Model.Settings.DontShowPendingTaskAdded = true;
                                Model.Settings.Save();
                            }
                        }

                        // queue up a group separator
                        GlobalVariables.PendingTaskManager.PendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.NeedsSeparatorProcessing, true, Sites.Default));
                        // Called after adding the task so the pending task manager picks up the
                        // change.
                        GlobalVariables.PendingTaskManager.ForceTasksModified();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is reported with its stack trace rather than thrown, so the caller
                // cannot tell that the save failed.
                MessageBox.Show(ex.Message + " " + ex.StackTrace + " " + ex.ToString(), "Error");
            }
        }

        /// <summary>
        /// The warning shows only for user clicks, not during the load. AnyChange runs in both
        /// cases so the session note rule and the anyChange event still apply.
        /// </summary>
        void cbHighlightHem_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                MessageBox.Show("This will put a red color behind your notes.  However, you will lose HEM autorating!  Please be sure that this is what you want", "Achtung!");
            }
            AnyChange(this, new RoutedEventArgs());
        }

        #region groupings

        /// <summary>
        /// Rebuilds both list boxes from stored state. Groupings come from OrderedPrefixes sorted
        /// by ascending value, so {A:1, B:0} lists as B, A. Priorities keep the order of
        /// PriorityList. The first item of each list is selected when the list is not empty, so the
        /// move buttons have a target.
        /// </summary>
        private void LoadGroupings()
        {
            lbGroupings.Items.Clear();

            Logger.WriteLog("Adding groupings to list");

            foreach (KeyValuePair<string, int> o in GlobalController.OrderedPrefixes.OrderBy(o => o.Value))
            {
                Logger.WriteLog("Adding grouping to list: " + o.Key);
                lbGroupings.Items.Add(o.Key);
            }

            if (lbGroupings.Items.Count > 0)
            {
                lbGroupings.SelectedIndex = 0;
            }

            lbSort.Items.Clear();

            Logger.WriteLog("Adding priorities to list");

            foreach (string desc in Model.Settings.PriorityList)
            {
                Logger.WriteLog("Adding priority to list: " + desc);
                lbSort.Items.Add(desc);
            }

            if (lbSort.Items.Count > 0)
            {
                lbSort.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Writes the current list order back. OrderedPrefixes is renumbered 0..n-1 and Groupings
        /// becomes a list with a semicolon after each item. For the items B, A this gives {B:0,
        /// A:1} and "B;A;". The items start as dictionary keys, so they are unique and Add will not
        /// throw.
        /// </summary>
        private void UpdateGroupings()
        {
            int i = 0;

            GlobalController.OrderedPrefixes.Clear();
            Model.Settings.Groupings = string.Empty;

            foreach (object o in lbGroupings.Items)
            {
                Model.Settings.Groupings += o.ToString() + ";";
                GlobalController.OrderedPrefixes.Add(o.ToString(), i++);
            }

            Model.Settings.Save();
        }

        /// <summary>
        /// Replaces PriorityList with a new list in on-screen order and saves it at once.
        /// </summary>
        private void UpdateSorting()
        {
            Model.Settings.PriorityList = new List<string>();

            foreach (object o in lbSort.Items)
            {
                Model.Settings.PriorityList.Add(o.ToString());
            }

            Model.Settings.Save();
        }
        /// <summary>
        /// Moves the selected grouping up one place. For [A,B,C] with B at index 1, the result is
        /// [B,A,C] with index 0 selected. The text and index are captured before RemoveAt because
        /// removing the item drops it from the selection.
        /// </summary>
        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            if (lbGroupings.SelectedItem == null)
            {
                return;
            }

            // get the current value
            string grouping = lbGroupings.SelectedItem.ToString();
            int currentIndex = lbGroupings.SelectedIndex;

            // can't go up :-)
            if (currentIndex == 0)
            {
                return;
            }

            lbGroupings.Items.RemoveAt(lbGroupings.SelectedIndex);

            // move the value up
            lbGroupings.Items.Insert(currentIndex - 1, grouping);
            lbGroupings.SelectedIndex = currentIndex - 1;

            // Saves right away instead of waiting for Save.
            UpdateGroupings();

            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }
            // Unlike Save, this queues a separator task in any application mode and shows no
            // dialog. It still skips the task when one is already pending.
            if (GlobalVariables.PendingTaskManager.PendingTasks.Where(t => t.TaskType == ProcessTaskTypes.NeedsSeparatorProcessing).Count() == 0)
            {
                        // queue up a group separator
                        GlobalVariables.PendingTaskManager.PendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.NeedsSeparatorProcessing, true, Sites.Default));
                        GlobalVariables.PendingTaskManager.ForceTasksModified();
                    }
        }

        /// <summary>
        /// Same move as btnUp_Click but on the priority list. Priority order does not queue a
        /// separator task.
        /// </summary>
        private void btnSortUp_Click(object sender, RoutedEventArgs e)
        {
            if (lbSort.SelectedItem == null)
            {
                return;
            }

            // get the current value
            string priority = lbSort.SelectedItem.ToString();
            int currentIndex = lbSort.SelectedIndex;

            // can't go up :-)
            if (currentIndex == 0)
            {
                return;
            }

            lbSort.Items.RemoveAt(lbSort.SelectedIndex);

            // move the value up
            lbSort.Items.Insert(currentIndex - 1, priority);
            lbSort.SelectedIndex = currentIndex - 1;

            UpdateSorting();

            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Moves the selected grouping down one place. With three items and index 2 selected, the
        /// guard returns because the item is already last.
        /// </summary>
        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            if (lbGroupings.SelectedItem == null)
            {
                return;
            }

            string grouping = lbGroupings.SelectedItem.ToString();
            int currentIndex = lbGroupings.SelectedIndex;

            // The last index is Count - 1, so an item there cannot move down.
            if (currentIndex == lbGroupings.Items.Count - 1)
            {
                return;
            }

            lbGroupings.Items.RemoveAt(lbGroupings.SelectedIndex);

            lbGroupings.Items.Insert(currentIndex + 1, grouping);
            lbGroupings.SelectedIndex = currentIndex + 1;

            UpdateGroupings();

            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }

            // Same conditions as in btnUp_Click: a task is queued only if none is already pending.
            if (GlobalVariables.PendingTaskManager.PendingTasks.Where(t => t.TaskType == ProcessTaskTypes.NeedsSeparatorProcessing).Count() == 0)
            {
                // queue up a group separator
                GlobalVariables.PendingTaskManager.PendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.NeedsSeparatorProcessing, true, Sites.Default));
                GlobalVariables.PendingTaskManager.ForceTasksModified();
            }
        }

        /// <summary>
        /// Mirror of btnSortUp_Click going downward. It saves through UpdateSorting.
        /// </summary>
        private void btnSortDown_Click(object sender, RoutedEventArgs e)
        {
            if (lbSort.SelectedItem == null)
            {
                return;
            }

            string priority = lbSort.SelectedItem.ToString();
            int currentIndex = lbSort.SelectedIndex;

            if (currentIndex == lbSort.Items.Count - 1)
            {
                return;
            }

            lbSort.Items.RemoveAt(lbSort.SelectedIndex);

            lbSort.Items.Insert(currentIndex + 1, priority);
            lbSort.SelectedIndex = currentIndex + 1;

            UpdateSorting();

            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }

        #endregion


        /// <summary>
        /// Shared handler that keeps the dependent check box consistent before raising anyChange.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            // if not using session notes then uncheck and disable
            if (cbIsUseSessionNotes.IsChecked == false)
            {
                cbIsCombineSessionNotesAcrossTables.IsEnabled = false;
                // The box is cleared as well as disabled, so Save cannot store the combine option
                // as on while session notes are off.
                cbIsCombineSessionNotesAcrossTables.IsChecked = false;
            }
            else
            {
                cbIsCombineSessionNotesAcrossTables.IsEnabled = true;
            }

            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }

        void cbSeparateGroups_Checked(object sender, RoutedEventArgs e)
        {
            isSeparateGroupsChanged = true;
            if (anyChange != null)
            {
                anyChange(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// want to allow the user to refresh the groups, so if they delete or add new reads, we'll see it here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRefresh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // "M" is always kept, even when no active definition uses it.
            List<string> categories = new List<string>() { "M" };

            // Collects each distinct category of the active note definitions. The Contains check
            // keeps the list free of duplicates.
            foreach (ReadDescription d in model.ActiveNoteDefinitions)
            {
                if (!categories.Contains(d.Category))
                {
                    categories.Add(d.Category);
                }
            }

            // The join keeps only the OrderedPrefixes entries whose key is still a category. It
            // does not add new categories. Because categories has no duplicates, each key comes
            // through at most once, so dic.Add will not throw.
            var results =
            from o in GlobalController.OrderedPrefixes
            join d in categories on o.Key equals d
            select o;

            Dictionary<string, int> dic = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> d in results)
            {
                dic.Add(d.Key, d.Value);
            }

            // The kept values are not renumbered. {M:0, X:1, Y:2} without X becomes {M:0, Y:2},
            // and LoadGroupings still orders it correctly. Nothing is saved to Settings here until
            // a later reorder calls UpdateGroupings.
            GlobalController.OrderedPrefixes = dic;

            LoadGroupings();
        }

        /// <summary>
        /// uncheck the other checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPrintNetBigBlinds_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecking the other box raises its Unchecked event, not Checked, so the two
            // handlers do not call each other.
            cbPrintAverageBigBlinds.IsChecked = false;
            AnyChange(sender, e);
        }

        /// <summary>
        /// uncheck the other checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbPrintAverageBigBlinds_Checked(object sender, RoutedEventArgs e)
        {
            // Mirror of cbPrintNetBigBlinds_Checked, so at most one of the two big blind options
            // is on at a time.
            cbPrintNetBigBlinds.IsChecked = false;
            AnyChange(sender, e);
        }
    }
}
