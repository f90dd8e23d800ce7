/*
 * Filter settings panel that loads the shared settings into its controls when built and writes
 * them back on save. The constructor runs UserControl_Loaded with isLoading set, so filling the
 * controls does not mark the panel as changed. After that, every edit goes through AnyChange,
 * which sets IsChanged, adds "*" to the caption and raises anyChange. Save turns the controls back
 * into settings strings and persists them, and btnSave_Click closes the panel only when Save
 * cleared IsChanged. Cash stake check boxes are built at load time from the distinct stakes of
 * every database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorbeRex.Business;
using RennoRio.Controls;
using RennoRio.Business;
using DevExpress.Xpf.Docking;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlFilters.xaml
    /// </summary>
    public partial class pnlFilters : DevExpress.Xpf.Docking.DocumentPanel
    {
        /// <summary>
        /// Filled from the model's database list on load; LoadCashStakes reads stakes from each of
        /// these databases.
        /// </summary>
        List<RennoRio.Business.Database.AbstractPostgre> databases = new List<RennoRio.Business.Database.AbstractPostgre>();
                 
        public pnlFilters()
        {
            // The flag is set before InitializeComponent and the load, and cleared only after
            // both, so the Checked and Unchecked events raised while filling the controls return
            // early in AnyChange.
            isLoading = true;
            InitializeComponent();
            UserControl_Loaded(null, null);
            isLoading = false;
        }

        public void Save()
        {
            try
            {
                // The range covers whole days: a chosen minimum of 3 March becomes 00:00:00 and a
                // chosen maximum of 5 March becomes 23:59:59, so hands from both end days are
                // included.
                GlobalVariables.Model.Settings.MinimumDate = new DateTime(dtpMinimumDate.DateTime.Year, dtpMinimumDate.DateTime.Month, dtpMinimumDate.DateTime.Day, 0, 0, 0);
                GlobalVariables.Model.Settings.MaximumDate = new DateTime(dtpMaximumDate.DateTime.Year, dtpMaximumDate.DateTime.Month, dtpMaximumDate.DateTime.Day, 23, 59, 59);
                GlobalVariables.Model.Settings.IsProcessHoldem = (bool)cbHoldem.IsChecked;
                GlobalVariables.Model.Settings.IsProcessOmaha = (bool)cbOmaha.IsChecked;
                string vip = "";
                string black_list = "";

                // Lines are split on '\n' and then trimmed, which also removes the '\r' of "\r\n"
                // endings; blank lines are skipped, so "a\r\n\r\nb\r\n" is stored as "a;b".
                string[] vips = txtVIPList.Text.Split('\n');
                string[] black_lists = txtBlackList.Text.Split('\n');

                foreach( string line in vips )
                    if(line.Trim() != "")
                        vip += line.Trim() + ";";
                
                if(vip.Length > 0)
                    vip = vip.Substring(0, vip.Length - 1);
                GlobalVariables.Model.Settings.VipList = vip;

                foreach (string line in black_lists)
                    if (line.Trim() != "")
                        black_list += line.Trim() + ";";
                
                if (black_list.Length > 0)
                    black_list = black_list.Substring(0, black_list.Length - 1);
                GlobalVariables.Model.Settings.BlackList = black_list;

                // The last character is dropped because the selected sites string is treated as
                // ending with a separator; an empty string is stored as it is.
                string sites = siteFilters.SelectedSites;
                if (sites.Length > 0)
                    sites = sites.Substring(0, sites.Length - 1);

                GlobalVariables.Model.Settings.SiteList = sites;
                GlobalVariables.Model.Settings.UseFilters = (bool)rbUseFilters.IsChecked;
                GlobalVariables.Model.Settings.IncludeTournamentHands = (bool)cbTournament.IsChecked;

                // stakes
                string list = "";
                bool one_checked = false;
                // Each stake box is named "cb" plus the stake in hundredths, so Substring(2) gets
                // the number back, e.g. "cb25" gives "25", and two checked boxes give "25;50".
                foreach (UIElement element in pnlStakes.Children)
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)element;
                        if ((bool)cb.IsChecked)
                        {
                            list += cb.Name.Substring(2) + ";";
                            one_checked = true;
                        }
                    }

                if ((bool)rbUseFilters.IsChecked)
                {
                    // When filters are on and cash hands are wanted but no stake is checked, the
                    // method returns before Settings.Save, so IsChanged stays true and
                    // btnSave_Click keeps the panel open. The settings fields assigned above have
                    // already been changed in memory.
                    if (!one_checked)
                        if ((bool)cbCashHands.IsChecked)
                        {
                            MessageBox.Show("You must either select some cash stakes or unselect the cash hands check box", "Error");
                            return;
                        }
                }

                if (list.Length > 0)
                    list = list.Substring(0, list.Length - 1);

                GlobalVariables.Model.Settings.StakesList = list;
                GlobalVariables.Model.Settings.IncludeCashHands = (bool)cbCashHands.IsChecked;
                // After the first save, the load no longer checks every stake box and the cash
                // hands box by default.
                GlobalVariables.Model.Settings.HasSeenFilterWarning = true;

                // int.Parse throws on text that is not a number, and that exception reaches the
                // general handler below. In that case Settings.Save is never called and the
                // caption keeps its "*".
                GlobalVariables.Model.Settings.MinimumSample = int.Parse(txtMinimumHands.Text);
                GlobalVariables.Model.Settings.MaximumSample = int.Parse(txtMaximumHands.Text);

                GlobalVariables.Model.Settings.Save();
                IsChanged = false;
                // Removes the unsaved-changes mark that AnyChange added.
                Caption = Caption.Replace("*", "");
            }
            catch (NonFatalException err)
            {
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception err)
            {
                ErrorHandler e = new ErrorHandler(false, err, "Save Filters");
                e.ShowDialog();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                databases = GlobalVariables.Model.Databases;
                // With no databases, there are no stakes to list and nothing to filter, so the
                // whole filter group is disabled and none of the controls are filled.
                if (databases.Count == 0)
                {
                    MessageBox.Show("You have no databases selected currently.  Please go to File->Settings from the main screen to select a database.", "Error");
                    gbFilters.IsEnabled = false;
                    return;
                }

                try
                {
                    // A date equal to DateTime.MinValue counts as never set and is widened to ten
                    // years on either side of now. If reading the dates throws, both are reset to
                    // that range.
                    if (GlobalVariables.Model.Settings.MaximumDate == DateTime.MinValue)
                        GlobalVariables.Model.Settings.MaximumDate = DateTime.Now.AddYears(10);
                    if (GlobalVariables.Model.Settings.MinimumDate == DateTime.MinValue)
                        GlobalVariables.Model.Settings.MinimumDate = DateTime.Now.AddYears(-10);
                }
                catch (Exception ex)
                {
                    GlobalVariables.Model.Settings.MaximumDate = DateTime.Now.AddYears(10);
                    GlobalVariables.Model.Settings.MinimumDate = DateTime.Now.AddYears(-10);
                }

                if (GlobalVariables.Model.Settings.UseFilters == true)
                {
                    gbFilters.IsEnabled = true;
                    rbUseFilters.IsChecked = true;
                }
                else
                { 
                    rbDontUseFilters.IsChecked = true;
                    gbFilters.IsEnabled = false;
                }

                cbHoldem.IsChecked = GlobalVariables.Model.Settings.IsProcessHoldem;
                cbOmaha.IsChecked = GlobalVariables.Model.Settings.IsProcessOmaha;


                dtpMinimumDate.DateTime = GlobalVariables.Model.Settings.MinimumDate;
                dtpMaximumDate.DateTime = GlobalVariables.Model.Settings.MaximumDate;
                // The text of the pickers is also set, to the short date form, so the shown text
                // matches the DateTime value.
                dtpMinimumDate.Text = GlobalVariables.Model.Settings.MinimumDate.ToShortDateString();
                dtpMaximumDate.Text = GlobalVariables.Model.Settings.MaximumDate.ToShortDateString();

                // Reverses the joining done in Save: "a;b" fills the box with "a\r\nb\r\n". An
                // empty list adds a single blank line, which Save skips again.
                string[] vips = GlobalVariables.Model.Settings.VipList.Split(';');
                string[] black_lists = GlobalVariables.Model.Settings.BlackList.Split(';');

                foreach (string line in vips)
                    this.txtVIPList.Text += line + "\r\n";

                foreach (string line in black_lists)
                    this.txtBlackList.Text += line + "\r\n";
                
                siteFilters.SelectedSites = GlobalVariables.Model.Settings.SiteList;
                txtMinimumHands.Text = GlobalVariables.Model.Settings.MinimumSample.ToString();
                txtMaximumHands.Text = GlobalVariables.Model.Settings.MaximumSample.ToString();

                LoadCashStakes();


                // Until the first save, the stakes group and the cash hands box start enabled and
                // checked whatever IncludeCashHands holds.
                gbStakes.IsEnabled = (GlobalVariables.Model.Settings.IncludeCashHands || !(GlobalVariables.Model.Settings.HasSeenFilterWarning));
                cbCashHands.IsChecked = (GlobalVariables.Model.Settings.IncludeCashHands || !(GlobalVariables.Model.Settings.HasSeenFilterWarning));
                btnSelectAll.IsEnabled = (bool)cbCashHands.IsChecked;

                string stakes_string = GlobalVariables.Model.Settings.StakesList;
                string[] stakes_split = stakes_string.Split(';');
                List<string> stakes = new List<string>(stakes_split);
                // Stakes are sorted ascending so the boxes are listed from the lowest stake up.
                List<decimal> cash_stakes_list = new List<decimal>(cashStakes.OrderBy(s => s));

                // Clears any boxes from an earlier load so a stake is not listed twice.
                pnlStakes.Children.Clear();

                int count = 0;
                // The count starts at 1, so the first box sits at top 20. The height starts at 20
                // and grows by 20 per stake, so with 3 stakes it is 80 and the last box, at top
                // 60, still has its 20-pixel row.
                pnlStakes.Height = 20;

                // used to show "Unselect All" when every stake box starts out checked
                bool all_checked = true;

                // Subscribed once, whatever the number of stakes, so one site change raises
                // AnyChange once.
                siteFilters.anyChange += new EventHandler<RoutedEventArgs>(this.AnyChange);

                foreach (decimal stake in cash_stakes_list)
                {
                    count++;

                    // The stake is turned into whole hundredths for the box name and the stored
                    // list, e.g. 0.25 becomes 25 and 2 becomes 200; any fraction below a hundredth
                    // is cut off by the cast.
                    decimal st = stake * 100;
                    int stake_int = (int)st;

                    CheckBox cb = new CheckBox();
                    cb.Content = stake.ToString("0.00") + " BB";
                    cb.Name = "cb" + stake_int;
                    cb.Checked += new RoutedEventHandler(this.AnyChange);
                    cb.Unchecked += new RoutedEventHandler(this.AnyChange);

                    Canvas.SetLeft(cb, 10);
                    Canvas.SetTop(cb, (20 * count));

                    pnlStakes.Height += 20;

                    // The stored list holds the same hundredths strings, so a stake saved as "25"
                    // matches the box for 0.25.
                    if (stakes.Contains(stake_int.ToString()) || !GlobalVariables.Model.Settings.HasSeenFilterWarning)
                        cb.IsChecked = true;
                    else
                        all_checked = false;

                    pnlStakes.Children.Add(cb);
                }

                if (all_checked)
                    btnSelectAll.Content = "Unselect All";

                cbTournament.IsChecked = GlobalVariables.Model.Settings.IncludeTournamentHands;
            }
            catch (NonFatalException err)
            {
                MessageBox.Show(err.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception err)
            {
                ErrorHandler handler = new ErrorHandler(false, err, "filters loaded");
                handler.ShowDialog();
            }
        }

        private void LoadCashStakes()
        {
            // Rebuilt on each load as the union of the stakes of all databases, with each value
            // kept once and in the order first seen; sorting is done by the caller.
            cashStakes = new List<decimal>();

            foreach (RennoRio.Business.Database.AbstractPostgre database in databases)
            {
                List<decimal> stakes_db = database.GetStakes();

                foreach (decimal stake in stakes_db)
                    if (!cashStakes.Contains(stake))
                        cashStakes.Add(stake);
            }
        }

        /// <summary>
        /// Set by AnyChange and cleared only by a Save that reaches the end; btnSave_Click reads it
        /// to decide whether to close.
        /// </summary>
        public bool IsChanged = false;

        /// <summary>
        /// Raised by AnyChange with this panel as sender, after the panel has been marked changed.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        private bool isLoading;
        private List<decimal> cashStakes;

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
            // Save clears IsChanged only when it succeeds; after an error the panel stays open
            // with the user's edits.
            if (IsChanged) return;
            // Removes the first document in the main document group whose caption is "Filters", if
            // there is one.
            SetClosed(true);

            if (GlobalVariables.MainPage.documentGroup1.Items.Where(i => i.Caption == "Filters").Count() > 0)
                GlobalVariables.MainPage.documentGroup1.Items.Remove(GlobalVariables.MainPage.documentGroup1.Items.Where(i => i.Caption == "Filters").First());            
        }

        private void cbCashHands_Checked(object sender, RoutedEventArgs e)
        {
            gbStakes.IsEnabled = true;
            AnyChange(null, null);
        }

        private void cbCashHands_Unchecked(object sender, RoutedEventArgs e)
        {
            gbStakes.IsEnabled = false;
            AnyChange(null, null);
        }

        private void rbUseFilters_Checked(object sender, RoutedEventArgs e)
        {
            gbFilters.IsEnabled = true;
            AnyChange(null, null);
        }

        private void rbUseFilters_Unchecked(object sender, RoutedEventArgs e)
        {
            gbFilters.IsEnabled = false;
            AnyChange(null, null);
        }

        private void CashChange(object sender, RoutedEventArgs e)
        {
            // The stakes group and the Select All button both follow the cash hands box, so stakes
            // can't be edited while cash hands are excluded.
            gbStakes.IsEnabled = (bool)cbCashHands.IsChecked;
            btnSelectAll.IsEnabled = (bool)cbCashHands.IsChecked;
            AnyChange(sender, e);
        }

        private void AnyChange(object sender, RoutedEventArgs e)
        {
            // Ignores the events raised while the constructor fills the controls.
            if (isLoading) return;
            IsChanged = true;
            // Only one "*" is added however many edits come in, so removing "*" in Save restores
            // the caption.
            if (!Caption.Contains("*"))
                Caption += "*";
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The button's label holds the toggle state. Each box whose checked state changes
            // raises AnyChange through the handlers attached in UserControl_Loaded.
            if (btnSelectAll.Content.ToString() == "Select All")
            {
                btnSelectAll.Content = "Unselect All";
                foreach (UIElement element in pnlStakes.Children)
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)element;
                        cb.IsChecked = true;
                    }
            }
            else
            {
                btnSelectAll.Content = "Select All";
                foreach (UIElement element in pnlStakes.Children)
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox cb = (CheckBox)element;
                        cb.IsChecked = false;
                    }
            }
        }

        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any error from starting the help page is swallowed, so a click on the help image
            // never shows an error.
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "http://www.videohelp.example/videos/filters/filters.html";
                p.Start();
            }
            catch { }
        }

    }
}
