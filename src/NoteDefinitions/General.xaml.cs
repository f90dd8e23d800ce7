/*
 * Drives a note-definition tab that shows one of two sets of controls depending on the application
 * mode, and raises anyChange when the user edits something. In the mode that shows badges, the
 * constructor fills a badge list: "None" at slot 0, 38 images from the model's badge mappings, and
 * a final "File..." entry. A custom PNG chosen from disk is inserted at slot 1. A caller restores
 * a saved badge through SetBadgeValue, which is also where the badge selection handler is
 * attached. BadgeFile and WasBadgeFileSet expose the chosen custom file to the caller.
 */
namespace DorbeRex.Contents.NoteDefinitions
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using RennoRio.Business;
    using DorbeRex.Business;
    using System.Diagnostics;

    public partial class General : UserControl
    {
        /// <summary>
        /// Backing list for cbBadge. Only LoadBadges creates it, so it stays null when the other
        /// mode is active.
        /// </summary>
        private ObservableCollection<Badge> allBadges;

        /// <summary>
        /// Raised with this control as sender, both by the XAML-wired AnyChange handler and by
        /// every badge selection change.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        public ReadDescription Definition { get; set; }
        public string BadgeFile { get; set; }
        /// <summary>
        /// Set true whenever a custom badge file is applied and never reset here, so it only
        /// reports that a file was chosen at some point.
        /// </summary>
        public bool WasBadgeFileSet { get; set; }

        public General()
        {
            this.InitializeComponent();
            this.SetLongToolTips();

            // The two branches hide complementary sets of controls, and only this mode builds the
            // badge list.
            if (GlobalController.ApplicationMode == ApplicationMode.DorbeRexpo)
            {
                this.imgCyborgNote.Visibility = System.Windows.Visibility.Visible;
                this.imgSngWizard.Visibility = System.Windows.Visibility.Visible;
                this.rbSngWizard.Visibility = System.Windows.Visibility.Visible;
                this.cbCyborgNote.Visibility = System.Windows.Visibility.Visible;
                this.imgPriority.Visibility = System.Windows.Visibility.Visible;
                this.txtPriority.Visibility = System.Windows.Visibility.Visible;
                this.lblPriority.Visibility = System.Windows.Visibility.Visible;
                this.cbHoldem.Visibility = System.Windows.Visibility.Hidden;
                this.cbOmaha.Visibility = System.Windows.Visibility.Hidden;
                this.cnvLimitType.Visibility = System.Windows.Visibility.Hidden;
                this.limitBorder.Visibility = System.Windows.Visibility.Hidden;
                this.LoadBadges();
            }
            else
            {
                this.imgCyborgNote.Visibility = System.Windows.Visibility.Hidden;
                this.cbCyborgNote.Visibility = System.Windows.Visibility.Hidden;
                this.imgPriority.Visibility = System.Windows.Visibility.Hidden;
                this.txtPriority.Visibility = System.Windows.Visibility.Hidden;
                this.lblPriority.Visibility = System.Windows.Visibility.Hidden;
                this.imgSngWizard.Visibility = System.Windows.Visibility.Hidden;
                this.rbSngWizard.Visibility = System.Windows.Visibility.Hidden;
                this.cbBadge.Visibility = System.Windows.Visibility.Hidden;
                this.lblBadge.Visibility = System.Windows.Visibility.Hidden;
                this.image6.Visibility = System.Windows.Visibility.Hidden;
                this.gameTypes.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Maps a stored badge to the combo. A non-negative index selects slot index + 1 because
        /// slot 0 is "None"; for example, index 3 selects slot 4, which holds BadgeMappings[3]. A
        /// negative index with a non-empty file name inserts that file as a custom badge at slot 1
        /// instead. The selection handler is attached only after these selections are made.
        /// </summary>
        public void SetBadgeValue(int index, String fileName)
        {
            if (index >= 0)
            {
                cbBadge.SelectedIndex = index + 1;
            }
            else if (fileName != "")
            {
                BadgeFile = fileName;
                allBadges.Insert(1, new Badge() { ImageSource = BadgeFile, ShowImage = true, ShowText = false, Text = "" });
                cbBadge.SelectedIndex = 1;
                this.WasBadgeFileSet = true;
            }
            cbBadge.SelectionChanged += this.cbBadge_SelectionChanged;
        }

        /// <summary>
        /// Builds the list as None at slot 0, then slots 1 to 38 from the first 38 badge mappings
        /// prefixed with the resource path, then File... at slot 39, and finally selects None.
        /// </summary>
        private void LoadBadges()
        {
            allBadges = new ObservableCollection<Badge>();
            allBadges.Add(new Badge() { ShowImage = false, ShowText = true, Text = "None" });

            for (int i = 0; i < 38; i++)
            {
                allBadges.Add(new Badge()
                {
                    ImageSource = "/DorbeRex.Business;component/Badges/" + GlobalVariables.Model.BadgeMappings[i].ImageSource,
                    ShowImage = true,
                    Text = "",
                    ShowText = false
                });
            }

            allBadges.Add(new Badge() { ShowImage = false, ShowText = true, Text = "File..." });
            cbBadge.ItemsSource = allBadges;
            cbBadge.SelectedIndex = 0;
        }

        /// <summary>
        /// Shared handler for XAML controls that re-raises the event as anyChange with a fresh
        /// RoutedEventArgs.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (this.anyChange != null)
            {
                this.anyChange(this, new RoutedEventArgs());
            }
        }

        private void SetLongToolTips()
        {
            this.imgMissedOpportunities.ToolTip = "Missed opportunities are when the final action or range is not correct.  So if you specify that a player must raise pre flop\r\n" +
                                  "and bet flop, it is not considered a missed opportunity if the player doesn't raise preflop but it is considered an opportunity\r\n" +
                                  "if he missed the flop bet.  This concept is the same for ranges.  If a player needs to have AA pre flop and top set on the flop\r\n" +
                                  "it is only a missed opportunity if the player does have AA but missed top set";
        }

        /// <summary>
        /// Each click opens another non-modal Variables window.
        /// </summary>
        private void btnVariables_Click(object sender, RoutedEventArgs e)
        {
            var vars = new Variables();
            vars.Show();
        }

        /// <summary>
        /// Raises anyChange first, then reacts to the newly selected item. Picking File... lets the
        /// user choose an image from disk. Any exception, including a failed size check, ends in a
        /// message box.
        /// </summary>
        private void cbBadge_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.anyChange != null)
                {
                    this.anyChange(this, new RoutedEventArgs());
                }
                // Takes the first added item; if AddedItems is empty, the index throws and the
                // catch reports it.
                Badge badge = (Badge)e.AddedItems[0];

                if (badge.Text == "File...")
                {
                    System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
                    fd.Filter = "PNG Files (.png)|*.png|All Files (*.*)|*.*";

                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var bitmap = new System.Drawing.Bitmap(fd.FileName);
                        // An image wider or taller than 16 pixels is rejected before the list
                        // changes; for example, a 16x20 image throws and the combo stays on
                        // File....
                        if (bitmap.Height > 16 || bitmap.Width > 16)
                        {
                            throw new Exception("Badge images can be no larger than 16x16");
                        }
                        // A custom badge already in the list is replaced, so there is never more
                        // than one.
                        if (!string.IsNullOrEmpty(this.BadgeFile))
                            this.allBadges.RemoveAt(1);
                        // Once a custom badge is present, the slots shift: the custom badge is at
                        // 1, the built-in badges at 2 to 39, and File... at 40.
                        BadgeFile = fd.FileName;
                        allBadges.Insert(1, new Badge() { ImageSource = BadgeFile, ShowImage = true, ShowText = false, Text = "" });
                        this.WasBadgeFileSet = true;

                        // Detaching the handler around this programmatic selection keeps it from
                        // running again for slot 1.
                        cbBadge.SelectionChanged -= this.cbBadge_SelectionChanged;
                        cbBadge.SelectedIndex = 1;
                        cbBadge.SelectionChanged += this.cbBadge_SelectionChanged;
                    }
                    else
                    {
                        cbBadge.SelectionChanged -= this.cbBadge_SelectionChanged;
                        // Cancelling the dialog returns the combo to the previously selected item,
                        // found by its position in the list.
                        cbBadge.SelectedIndex = allBadges.IndexOf((Badge)e.RemovedItems[0]);
                        cbBadge.SelectionChanged += this.cbBadge_SelectionChanged;
                    }
                }
                else
                {
                    // Choosing any badge other than File... discards the custom badge at slot 1
                    // and clears BadgeFile.
                    if (!string.IsNullOrEmpty(this.BadgeFile))
                    {
                        this.allBadges.RemoveAt(1);
                        this.BadgeFile = "";
                        cbBadge.SelectionChanged -= this.cbBadge_SelectionChanged;
                        cbBadge.SelectionChanged += this.cbBadge_SelectionChanged;
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Opens a help page by starting a process with a web address, which the shell handles. Any
        /// failure to launch is ignored.
        /// </summary>
        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var p = new Process();
                p.StartInfo.FileName = "http://www.vendor-site.example/videos/general-tab/general-tab.html";
                p.Start();
            }
            catch (Exception)
            {
            }
        }
    }
}
