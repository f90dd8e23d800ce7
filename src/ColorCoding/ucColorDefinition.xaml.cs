/*
 * Edits one color definition in a WPF user control. The constructor fills the note-definition
 * check boxes, the color lists and the badge list. SetSelectedDefinition copies a saved definition
 * into the controls, and GetSelectedDefinition builds a definition back from them. The Stars
 * colors are read from a notes file on a thread-pool thread and applied later on the UI thread, so
 * a Stars index set before they arrive is kept as a string and matched once the list fills. Edits
 * go through AnyChange, which marks the control changed and appends '*' to Caption, except while
 * isLoading is true. The badge list can hold one custom file badge at position 1, which shifts the
 * built-in badge indexes by one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using RennoRio.Business;
using RennoRio.Controls;
using AsWrMain = DorbeRex.Business;

using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using System;
using DorbeRex.Business.Synchronization;
using System.Windows.Threading;

namespace DorbeRex.Contents.ColorCoding
{
    /// <summary>
    /// Interaction logic for ucColorDefinition.xaml
    /// </summary>
    public partial class ucColorDefinition : UserControl
    {
        /// <summary>
        /// While true, AnyChange ignores control events, so filling the controls from code does not
        /// mark the definition as changed. It is set in the constructor and at the start of
        /// SetSelectedDefinition, and it is cleared only at the end of SetSelectedDefinition.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Path of a custom badge image chosen from a file. While it is non-empty, that badge sits
        /// at position 1 of allBadges, and GetSelectedDefinition saves this path instead of a
        /// built-in badge index.
        /// </summary>
        public string BadgeFile { get; set; }
        /// <summary>
        /// Set to true whenever a custom badge file is set, either by SetBadgeValue or by the file
        /// dialog. No code here sets it back to false.
        /// </summary>
        public bool WasBadgeFileSet { get; set; }

        private string caption;
        /// <summary>
        /// Title of the editor: the description and subdescription joined by " - ", plus a trailing
        /// '*' while there are unsaved edits. Every assignment raises captionChanged, including the
        /// assignments made by IsChanged and AnyChange.
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                if (captionChanged != null)
                    captionChanged(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> captionChanged;

        private bool isChanged;
        /// <summary>
        /// Setting this to false strips every '*' from Caption, which clears the unsaved marker
        /// that AnyChange adds. AnyChange writes the backing field directly, so setting true here
        /// leaves Caption as it is.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            set
            {
                isChanged = value;
                if (!value)
                    Caption = Caption.Replace("*", "");
            }
        }

        /// <summary>
        /// Identity of the loaded definition. SetSelectedDefinition stores it, and
        /// GetSelectedDefinition copies it back so the rebuilt definition keeps the same ID.
        /// </summary>
        Guid ID;

        /// <summary>
        /// Badge choices in display order. Index 0 is "None", then an optional custom file badge,
        /// then the 38 built-in badges, and "File..." comes last.
        /// </summary>
        private ObservableCollection<AsWrMain.Badge> allBadges;

        public event EventHandler<RoutedEventArgs> anyChange;
        public bool IsNew;

        public ucColorDefinition()
        {
            try
            {
                // isLoading stays true after the constructor finishes, so AnyChange ignores events
                // until SetSelectedDefinition completes.
                isLoading = true;

                Logger.WriteLog("Initializing color definition editor", false);
                InitializeComponent();

                Logger.WriteLog("Loading definitions", false);
                LoadDefinitions();

                // cbStars stays hidden until the Stars colors arrive from LoadStarsColors, which
                // shows it on the UI thread.
                cbStars.Visibility = System.Windows.Visibility.Hidden;

                Logger.WriteLog("step 3", false);
                // Reading the notes file runs on a thread-pool thread. Any later change to cbStars
                // is posted back through the Dispatcher.
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadStarsColors), null);
                LoadTiltColors();

                statRanges1.SetHm2Stats(GlobalVariables.Model.HM2Stats);

                // The on-game color list is hidden when no on-game notes setting is configured.
                if (string.IsNullOrEmpty(GlobalVariables.Model.Settings.OnGameNotes))
                {
                    cbOnGame.Visibility = System.Windows.Visibility.Hidden;
                    lblOnGame.Visibility = System.Windows.Visibility.Hidden;
                }
                Logger.WriteLog("step 4", false);
                // Badges are loaded only when the model is embedded. Otherwise the badge controls
                // are hidden, and SetSelectedDefinition skips SetBadgeValue for the same reason.
                if (GlobalVariables.Model.IsEmbedded)
                {
                    Logger.WriteLog("step 5", false);
                    LoadBadges();
                }
                else
                {
                    Logger.WriteLog("step 6", false);
                    lblBadge.Visibility = System.Windows.Visibility.Hidden;
                    cbBadge.Visibility = System.Windows.Visibility.Hidden;
                }

                // Only the prefix and subdescription text boxes are hooked here. The other lists
                // hook AnyChange when they are filled.
                txtPrefix.TextChanged += AnyChange;
                txtSubdescription.TextChanged += AnyChange;
                Logger.WriteLog("step 7", false);
            }
            catch (NonFatalException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                var window = new RennoRio.Controls.ErrorHandler(false, ex, "pnlColorDefinition");
                window.ShowDialog();
            }
        }



        /// <summary>
        /// Stars color entries, filled on the UI thread by LoadStarsColors. SetSelectedDefinition
        /// searches this list to select a saved Stars index.
        /// </summary>
        List<ColorHolder> holder = new List<ColorHolder>();
        private void LoadTiltColors()
        {
            // The entry at position 0 has Index "-1" and means no color. GetSelectedDefinition
            // maps position 0, or no selection, to -1. The other entries carry indexes "0" through
            // "12".
            var colors = new List<ColorHolder>
            {
                new ColorHolder() {Index = "-1", Color = new SolidColorBrush(Colors.Transparent)},

                new ColorHolder() { Index = "0", Color = new SolidColorBrush(Color.FromArgb(255, 225, 0, 255)) },
                new ColorHolder() { Index = "1", Color = new SolidColorBrush(Color.FromArgb(255, 226, 5, 197)) },
                new ColorHolder() { Index = "2", Color = new SolidColorBrush(Color.FromArgb(255, 255, 29, 1)) },
                new ColorHolder() { Index = "3", Color = new SolidColorBrush(Color.FromArgb(255, 255, 128, 1)) },
                new ColorHolder() { Index = "4", Color = new SolidColorBrush(Color.FromArgb(255, 255, 195, 0)) },
                new ColorHolder() { Index = "5", Color = new SolidColorBrush(Color.FromArgb(255, 255, 235, 20)) },
                new ColorHolder() { Index = "6", Color = new SolidColorBrush(Color.FromArgb(255, 220, 255, 7)) },
                new ColorHolder() { Index = "7", Color = new SolidColorBrush(Color.FromArgb(255, 106, 255, 28)) },
                new ColorHolder() { Index = "8", Color = new SolidColorBrush(Color.FromArgb(255, 37, 220, 162)) },
                new ColorHolder() { Index = "9", Color = new SolidColorBrush(Color.FromArgb(255, 4, 248, 255)) },
                new ColorHolder() { Index = "10", Color = new SolidColorBrush(Color.FromArgb(255, 0, 191, 255)) },
                new ColorHolder() { Index = "11", Color = new SolidColorBrush(Color.FromArgb(255, 0, 97, 222)) },
                new ColorHolder() { Index = "12", Color = new SolidColorBrush(Color.FromArgb(255, 130, 20, 255)) }
            };

            cbFullTilt.ItemsSource = colors;
            cbFullTilt.SelectionChanged += AnyChange;
        }

        private string ConvertStarsColor(PokerStarsNotes psn, string index)
        {
            // Looks up the label's color and left-pads it with '0' to six hex digits. The caller
            // passes indexes taken from the same labels list, so First always finds a match.
            string hex = psn.labels.First(l => l.index == index).color.PadLeft(6, '0');

            // Reverses the order of the three two-digit pairs so the result can be read as
            // #RRGGBB. For example, "12AB" pads to "0012AB" and becomes "AB" + "12" + "00" =
            // "AB1200".
            return hex.Substring(4) + hex.Substring(2, 2) + hex.Substring(0, 2);
        }

        /// <summary>
        /// Runs on a thread-pool thread, queued by the constructor. Only the file read happens
        /// here, and every control access is posted to the UI thread through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private void LoadStarsColors(object o)
        {
            // With no Stars notes file configured, the Stars label, list and loading label are all
            // hidden and nothing is loaded.
            if (string.IsNullOrEmpty(GlobalVariables.Model.Settings.StarsNotes))
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                     new Action(() =>
                     {
                         lblStars.Visibility = Visibility.Hidden;
                         cbStars.Visibility = Visibility.Hidden;
                         lblStarsLoading.Visibility = Visibility.Hidden;
                     }));
                return;
            }

            PokerStarsNotes psn;
            try
            {
                psn = PokerStarsNotes.LoadFile(GlobalVariables.Model.Settings.StarsNotes);
            }
            catch (Exception ex)
            {
                // A notes file that cannot be read is reported on the UI thread, and the
                // PokerStars list is hidden as when no notes file is set.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                     new Action(() =>
                     {
                         lblStars.Visibility = Visibility.Hidden;
                         lblStarsLoading.Visibility = Visibility.Hidden;
                         if (ex is NonFatalException)
                             MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                         else
                             new RennoRio.Controls.ErrorHandler(false, ex, "loading PokerStars colors").ShowDialog();
                     }));
                return;
            }

            // The brushes are created inside the posted action, so they are built on the UI thread
            // that owns the combo box.
            BrushConverter bc = new BrushConverter();
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    foreach (var l in psn.labels)
                        holder.Add(new ColorHolder { Color = (Brush)bc.ConvertFrom("#" + ConvertStarsColor(psn, l.index)), Index = l.index });

                    // The current selection is saved before ItemsSource is set. WPF requires Items
                    // to be empty before ItemsSource can be assigned, and that reset drops the
                    // selection.
                    object value = cbStars.SelectedValue;
                    cbStars.Items.Clear();
                    cbStars.ItemsSource = holder;
                    cbStars.SelectedValue = value;

                    lblStars.Visibility = Visibility.Visible;
                    cbStars.Visibility = Visibility.Visible;
                    lblStarsLoading.Visibility = Visibility.Hidden;

                    // If SetSelectedDefinition ran before this list filled, it stored the index as
                    // a string. That string is matched to the ColorHolder with the same Index. For
                    // example, a saved "3" selects the holder whose Index is "3".
                    if(value != null && value.GetType() == typeof(string))
                    {
                        foreach(var h in holder)
                        {
                            if(h.Index == value.ToString())
                                cbStars.SelectedValue = h;
                        }
                    }
                    else
                        cbStars.SelectedValue = value;

                    // The handler is attached only after the selection is restored, so restoring
                    // it does not mark the definition as changed.
                    cbStars.SelectionChanged += AnyChange;
                }));
        }

        private void LoadBadges()
        {
            // "None" at position 0 maps to BadgeIndex -1. Built-in badge i sits at position i + 1,
            // and "File..." is appended last, at position 39 while no custom file badge is
            // inserted.
            allBadges = new ObservableCollection<DorbeRex.Business.Badge>();
            allBadges.Add(new DorbeRex.Business.Badge()
            {
                ImageSource = null,
                ShowImage = false,
                Text = "None",
                ShowText = true
            });
            // Reads entries 0 through 37 of BadgeMappings. The loop assumes the mapping list has
            // at least 38 entries.
            for (int i = 0; i < 38; i++)
            {
                allBadges.Add(new DorbeRex.Business.Badge()
                {
                    ImageSource = "/DorbeRex.Business;component/Badges/" + GlobalVariables.Model.BadgeMappings[i].ImageSource,
                    ShowImage = true,
                    Text = "",
                    ShowText = false
                });
            }
            allBadges.Add(new DorbeRex.Business.Badge()
            {
                ImageSource = null,
                ShowImage = false,
                Text = "File...",
                ShowText = true
            });

            cbBadge.ItemsSource = allBadges;
            cbBadge.SelectedIndex = 0;
        }

        /// <summary>
        /// Adds one check box per active note definition to the canvas. The box's Uid is "cb" plus
        /// the name without spaces, and its Tag is the definition's output. GetSelectedDefinition
        /// and SetSelectedDefinition find the boxes by the "cb" prefix and compare their Tag
        /// values.
        /// </summary>
        private void LoadDefinitions()
        {
            // The boxes are spaced 20 apart starting at 20, and the panel grows by 25 per box from
            // a height of 25. For example, three definitions give tops of 20, 40 and 60 and a
            // height of 100.
            var top = 20;
            pnlDefinitions.Height = 25;
            foreach (var def in GlobalController.NoteDefinitions.Where(d => d.IsActive))
            {
                try
                {
                    var c = new CheckBox();
                    c.Uid = "cb" + def.Name.Replace(" ", "");
                    Canvas.SetLeft(c, 20);
                    Canvas.SetTop(c, top);
                    c.Content = def.Name;
                    c.Height = 20;
                    c.Width = 200;
                    c.Tag = def.Output;
                    c.Checked += AnyChange;
                    c.Unchecked += AnyChange;

                    pnlDefinitions.Height += 25;
                    pnlDefinitions.Children.Add(c);

                    top += 20;
                }
                catch (NonFatalException ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    var window = new RennoRio.Controls.ErrorHandler(false, ex, "loading definition " + def.Name);
                    window.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Reading this property rebuilds a definition from the controls each time, and it can
        /// throw NonFatalException. Writing it loads the controls.
        /// </summary>
        public RennoRio.Business.ColorDefinition SelectedDefinition
        {
            get { return GetSelectedDefinition(); }
            set { SetSelectedDefinition(value); }
        }

        public RennoRio.Business.ColorDefinition GetSelectedDefinition()
        {
            var definition = new RennoRio.Business.ColorDefinition();
            // The thread culture is switched to en-US and is not restored by this method, so it
            // stays en-US after the call returns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            //StatRange stuff
            definition = statRanges1.SelectedStats;
            definition.RequiredDorbeRex = statRanges1.SelectedReads;
            // At least one game size must be selected. Otherwise a NonFatalException is thrown
            // before any other field is set.
            if (definition.GameSizes.Count == 0)
                throw new NonFatalException("No game sizes are selected.  Please go to the 'compiled statistics' tab and select at least one game size");

            definition.ID = ID;
            // The index is taken only when a ColorHolder is selected. A string left from
            // SetSelectedDefinition, or no selection, leaves StarsColorIndex as it came from
            // statRanges1.
            if(cbStars.SelectedValue != null && cbStars.SelectedValue.GetType() == typeof(ColorHolder))
                definition.StarsColorIndex = int.Parse(((ColorHolder)cbStars.SelectedValue).Index);

            definition.OnGameColorIndex = cbOnGame.SelectedIndex;
            definition.ColorStatRanges = statRanges1.SelectedColorRanges;
            definition.Description = txtDescription.Text.Trim();
            definition.Prefix = txtPrefix.Text.Trim();
            // A blank subdescription is derived from the selected game sizes, checked in order.
            // For example, HU and SH give "2-6 players". FR and HU without SH fall through to the
            // FR-only case and give "9max". No size matching any rule gives "".
            if (txtSubdescription.Text.Trim() == "")
            {
                string subdescription = "";
                if (statRanges1.SelectedStats.GameSizes.Contains(GameSizes.FR) && statRanges1.SelectedStats.GameSizes.Contains(GameSizes.HU) && statRanges1.SelectedStats.GameSizes.Contains(GameSizes.SH))
                    subdescription = "2-10 players";
                else if (statRanges1.SelectedStats.GameSizes.Contains(GameSizes.HU) && statRanges1.SelectedStats.GameSizes.Contains(GameSizes.SH))
                    subdescription = "2-6 players";
                else if (statRanges1.SelectedStats.GameSizes.Contains(GameSizes.FR) && statRanges1.SelectedStats.GameSizes.Contains(GameSizes.SH))
                    subdescription = "6-10 players";
                else if (statRanges1.SelectedStats.GameSizes.Contains(GameSizes.FR))
                    subdescription = "9max";
                else if (statRanges1.SelectedStats.GameSizes.Contains(GameSizes.SH))
                    subdescription = "6max";
                else if(statRanges1.SelectedStats.GameSizes.Contains(GameSizes.HU))
                    subdescription = "heads up";

                definition.SubDescription = subdescription;
            }
            else
                definition.SubDescription = txtSubdescription.Text.Trim();
            
            definition.VIPList = new List<string>();
            if (txtPlayerList.Text.Trim() != "")
            {
                // The text is split on '\n' and each line is trimmed, which also removes '\r'.
                // Blank lines between names are kept as empty entries.
                var splits = txtPlayerList.Text.Split(new [] { '\n' });
                foreach (var s in splits)
                    definition.VIPList.Add(s.Trim());
            }
            // int.Parse throws a FormatException when the priority box is empty or not a number.
            definition.Priority = int.Parse(txtPriority.Text);
            definition.IsExemptForColorCoding = cbExemptFromColorCoding.IsChecked ?? false;
            definition.IsHoldem = cbHoldem.IsChecked ?? false;
            definition.IsOmaha = cbOmaha.IsChecked ?? false;

            definition.NotesTaken.Clear();
            // Each child is cast to Control, so pnlDefinitions is expected to hold only controls.
            // Each checked "cb" box adds its Tag output to NotesTaken.
            foreach (Control c in pnlDefinitions.Children)
            { 
                if (c.Uid.StartsWith("cb"))
                {
                    if (((CheckBox)c).IsChecked ?? false)
                        definition.NotesTaken.Add(c.Tag.ToString());
                }
            }

            if (cbFullTilt.SelectedIndex == 0 || cbFullTilt.SelectedItem == null)
                definition.FullTiltColorIndex = -1;
            else
                definition.FullTiltColorIndex = int.Parse(((ColorHolder)cbFullTilt.SelectedItem).Index);

            // Badge position 0 means no badge. Otherwise a custom file takes precedence, and if
            // there is none the built-in index is SelectedIndex - 1. For example, position 5 saves
            // BadgeIndex 4, which SetBadgeValue later turns back into position 5.
            if (cbBadge.SelectedIndex == 0)
            {
                definition.BadgeFile = "";
                definition.BadgeIndex = -1;
            }
            else
            {
                if (!string.IsNullOrEmpty(this.BadgeFile))
                {
                    definition.BadgeFile = this.BadgeFile;
                    definition.BadgeIndex = -1;
                }
                else
                {
                    definition.BadgeIndex = cbBadge.SelectedIndex - 1;
                    definition.BadgeFile = "";
                }
            }

            // Rebuilding Caption drops any '*' marker and raises captionChanged.
            Caption = definition.Description + " - " + definition.SubDescription;

            return definition;
        }

        public void SetSelectedDefinition(RennoRio.Business.ColorDefinition definition)
        {
            // The caller's culture is saved here and restored in finally, even when filling the
            // controls throws.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                Logger.WriteLog("step a", false);
                ID = definition.ID;
                Caption = definition.Description + " - " + definition.SubDescription;
                // Caption is assigned before this line, but the Caption setter never calls
                // AnyChange, so no '*' is added at that point.
                isLoading = true;
                Logger.WriteLog("step b", false);
                txtDescription.Text = definition.Description;
                txtPrefix.Text = definition.Prefix;
                txtSubdescription.Text = definition.SubDescription;
                Logger.WriteLog("step c", false);
                if (GlobalVariables.Model.IsEmbedded)
                    SetBadgeValue(definition.BadgeIndex, definition.BadgeFile);

                txtPlayerList.Text = "";
                // Names are joined with "\r\n", and the trailing one is trimmed afterwards.
                // GetSelectedDefinition splits them back on '\n'.
                foreach (var p in definition.VIPList)
                    txtPlayerList.Text += p + "\r\n";
                Logger.WriteLog("step d", false);
                txtPlayerList.Text = txtPlayerList.Text.Trim();
                txtPriority.Text = definition.Priority.ToString();
                cbExemptFromColorCoding.IsChecked = definition.IsExemptForColorCoding;
                cbHoldem.IsChecked = definition.IsHoldem;
                cbOmaha.IsChecked = definition.IsOmaha;
                Logger.WriteLog("step e", false);
                // Once the Stars colors have loaded, the matching holder is selected. If they have
                // not loaded, the index is stored as a string, and LoadStarsColors resolves it
                // when the list fills.
                if (cbStars.Items.Count > 0)
                {
                    foreach (var h in holder)
                    {
                        if (h.Index == definition.StarsColorIndex.ToString())
                            cbStars.SelectedValue = h;
                    }
                }

                if (cbStars.SelectedValue == null)
                    cbStars.SelectedValue = definition.StarsColorIndex.ToString();
                cbOnGame.SelectedIndex = definition.OnGameColorIndex;

                // A saved -1 leaves cbFullTilt's selection unchanged. Any other value selects the
                // entry whose Index text matches it.
                if (definition.FullTiltColorIndex != -1)
                {
                    foreach (ColorHolder c in cbFullTilt.Items)
                    {
                        if (c.Index == definition.FullTiltColorIndex.ToString())
                        {
                            cbFullTilt.SelectedValue = c;
                            break;
                        }
                    }
                }
                
                // SelectedStats is set before the note definitions and reads are passed to
                // statRanges1.
                statRanges1.SelectedStats = definition;
                statRanges1.SetAllNoteDefinitions(GlobalController.NoteDefinitions);
                Logger.WriteLog("step f", false);
                statRanges1.SelectedReads = definition.RequiredDorbeRex;

                if(definition.ColorStatRanges != null)
                    statRanges1.SelectedColorRanges = definition.ColorStatRanges;

                Logger.WriteLog("step g", false);
                // Assumes every child of pnlDefinitions is a CheckBox, which holds because
                // LoadDefinitions adds only CheckBoxes. A box is ticked when its note output
                // equals a saved entry, and unticked otherwise.
                foreach (CheckBox c in pnlDefinitions.Children)
                {
                    if (c.Uid.StartsWith("cb"))
                    {
                        bool found = false;
                        Logger.WriteLog("step h", false);
                        // The inner loop does not stop at the first match. The box ends up checked
                        // if any saved output equals its Tag.
                        foreach (var output in definition.NotesTaken)
                        {
                            if (c.Tag.ToString() == output)
                            {
                                c.IsChecked = true;
                                found = true;
                            }
                        }

                        Logger.WriteLog("step i", false);
                        if (!found)
                            c.IsChecked = false;
                    }
                }

                // A second pass also checks the boxes whose Uid equals "cb" plus a saved entry
                // with its spaces removed, so an entry that matches a definition name, not only
                // its output, ticks that box.
                foreach (var label in definition.NotesTaken)
                {
                    Logger.WriteLog("step j", false);
                    if (RennoRio.Controls.UIHelper.FindChild(pnlDefinitions, "cb" + label.Replace(" ", ""), typeof(CheckBox)) != null)
                        ((CheckBox)RennoRio.Controls.UIHelper.FindChild(pnlDefinitions, "cb" + label.Replace(" ", ""), typeof(CheckBox))).IsChecked = true;
                }
                Logger.WriteLog("step k", false);

                isLoading = false;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Marks the definition changed, unless isLoading is true, and adds a single '*' to
        /// Caption. It is shared by the text boxes, the check boxes and the color lists, and
        /// cbBadge_SelectionChanged calls it directly.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (!isLoading)
            {
                isChanged = true;
                if (!Caption.Contains("*"))
                    Caption = Caption + "*";
            }
        }

        private void imgHelp_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // The page address is passed as the file to start, which hands it to the shell to
                // open. Any failure to start it is ignored.
                System.Diagnostics.Process browser = new System.Diagnostics.Process();
                browser.StartInfo.FileName = "http://www.rennorio.com/videos/creating-updating-color-definitions/creating-updating-color-definitions.html";
                browser.Start();
            }
            catch { }
        }

        /// <summary>
        /// A custom file badge is inserted at position 1, so built-in badges shift by one while
        /// BadgeFile is set. GetSelectedDefinition checks BadgeFile before using SelectedIndex - 1
        /// for that reason. The handler is detached first and attached once after the selection,
        /// so loading does not raise a change or open the file dialog.
        /// </summary>
        public void SetBadgeValue(int index, string fileName)
        {
            cbBadge.SelectionChanged -= cbBadge_SelectionChanged;
            // A built-in index i selects position i + 1, one past "None".
            if (index >= 0)
            {
                cbBadge.SelectedIndex = index + 1;
            }
            else if (fileName != "")
            {
                // The file badge is inserted at position 1 and selected, which moves every
                // built-in badge one position down.
                this.BadgeFile = fileName;
                allBadges.Insert(1, new AsWrMain.Badge()
                {
                    ImageSource = this.BadgeFile,
                    ShowImage = true,
                    ShowText = false,
                    Text = ""
                });
                cbBadge.SelectedIndex = 1;

                this.WasBadgeFileSet = true;
            }

            // The handler is attached here after its removal at the top, so calling SetBadgeValue
            // more than once still leaves a single subscription.
            cbBadge.SelectionChanged += new SelectionChangedEventHandler(cbBadge_SelectionChanged);
        }

        private void cbBadge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The definition is marked changed before the pick is examined, so a cancelled
                // "File..." pick also marks it changed outside loading.
                AnyChange(this, new RoutedEventArgs());

                AsWrMain.Badge badge = (AsWrMain.Badge)e.AddedItems[0];

                // Picking "File..." opens a dialog. On OK, a 16x16-or-smaller image is inserted at
                // position 1 and selected. On cancel or a larger image, the previous item is
                // selected again. The handler is detached around these selections so they do not
                // re-enter this method and reopen the dialog.
                if (badge.Text == "File...")
                {
                    Forms.OpenFileDialog ofd = new Forms.OpenFileDialog();
                    ofd.Filter = "PNG Files (.png)|*.png|All Files (*.*)|*.*";
                    if (ofd.ShowDialog() == Forms.DialogResult.OK)
                    {
                        Drawing.Bitmap b = new Drawing.Bitmap(ofd.FileName);
                        if (b.Height > 16 || b.Width > 16)
                        {
                            // The previous item is selected again, as on cancel.
                            cbBadge.SelectionChanged -= cbBadge_SelectionChanged;
                            // e.RemovedItems[0] is the badge that was selected before "File...",
                            // and its current position is looked up so the selection returns to
                            // it.
                            cbBadge.SelectedIndex = allBadges.IndexOf((AsWrMain.Badge)e.RemovedItems[0]);
                            cbBadge.SelectionChanged += new SelectionChangedEventHandler(cbBadge_SelectionChanged);
                            // This exception is caught below and shown as a message box, after the
                            // earlier selection has been restored.
                            throw new Exception("Badge images can be no larger than 16x16");
                        }

                        // A custom badge picked before is replaced, so only one is ever inserted.
                        if (!string.IsNullOrEmpty(this.BadgeFile))
                            allBadges.RemoveAt(1);
                        this.BadgeFile = ofd.FileName;
                        allBadges.Insert(1, new AsWrMain.Badge()
                        {
                            ImageSource = this.BadgeFile,
                            ShowImage = true,
                            ShowText = false,
                            Text = ""
                        });
                        this.WasBadgeFileSet = true;
                        cbBadge.SelectionChanged -= cbBadge_SelectionChanged;
                        cbBadge.SelectedIndex = 1;
                        cbBadge.SelectionChanged += new SelectionChangedEventHandler(cbBadge_SelectionChanged);
                    }
                    else
                    {
                        cbBadge.SelectionChanged -= cbBadge_SelectionChanged;
                        cbBadge.SelectedIndex = allBadges.IndexOf((AsWrMain.Badge)e.RemovedItems[0]);
                        cbBadge.SelectionChanged += new SelectionChangedEventHandler(cbBadge_SelectionChanged);
                    }
                }
                else
                {
                    // Choosing any other badge while a custom file is set removes the file badge
                    // at position 1 and clears BadgeFile. GetSelectedDefinition then saves a
                    // built-in index again.
                    if (!string.IsNullOrEmpty(this.BadgeFile))
                    {
                        allBadges.RemoveAt(1);
                        this.BadgeFile = "";

                        cbBadge.SelectionChanged -= cbBadge_SelectionChanged;
                        cbBadge.SelectionChanged += new SelectionChangedEventHandler(cbBadge_SelectionChanged);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in this handler, including the oversized-image error, is shown as
                // a plain message and goes no further.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
