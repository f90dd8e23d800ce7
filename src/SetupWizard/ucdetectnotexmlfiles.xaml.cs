/*
 * Wizard panel that finds two notes XML files, one read by FullTiltNotes and one by
 * PokerStarsNotes, and records their paths in settings. The constructor runs one detection routine
 * for each. Each routine fills its path box and turns its status label green or red, and the
 * browse buttons let the user pick a file instead. A file counts as valid only if its LoadFile
 * call does not throw, and IsCanProceed repeats that check before the paths are stored and saved.
 * Each routine catches every exception and reports "not detected", so detection never throws out
 * of the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using Microsoft.Win32;
using DorbeRex.Business.Synchronization;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for ucDetectNoteXMLFiles.xaml
    /// </summary>
    public partial class ucDetectNoteXMLFiles : BaseWizardPanel
    {
        /// <summary>
        /// Read once; DetectStarsNotesFile branches on its major version.
        /// </summary>
        private OperatingSystem os = Environment.OSVersion;
        /// <summary>
        /// Set only by the Tilt search; stays null when neither install folder exists.
        /// </summary>
        private DirectoryInfo ftpHomeDir;
        private DirectoryInfo starsHomeDir;

        public ucDetectNoteXMLFiles()
        {
            InitializeComponent();
            
            DetectFullTiltNotesFile();
            DetectStarsNotesFile();
        }

        /// <summary>
        /// If both boxes are blank after trimming, the user must confirm, and nothing is saved.
        /// Each non-blank path is loaded again to prove it still parses, and any failure shows an
        /// error and returns false. If the Tilt path loads but the Stars path fails, FtpNotes has
        /// already been assigned in memory but Save is not called. Save runs only when every
        /// non-blank path loads.
        /// </summary>
        public override bool IsCanProceed()
        {
            if (this.txtStarsNoteFile.Text.Trim() == "" && this.txtTiltNoteFile.Text.Trim() == "")
            {
                if (MessageBox.Show("You have not configured any options for color coding.  Continue?", "Continue", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    return true;
                }
                return false;
            }
            if (this.txtTiltNoteFile.Text != "")
            {
                try
                {
                    FullTiltNotes tilt = FullTiltNotes.LoadFile(this.txtTiltNoteFile.Text.Trim());
                    GlobalVariables.Model.Settings.FtpNotes = this.txtTiltNoteFile.Text.Trim();
                }
                catch
                {
                    MessageBox.Show("The full tilt poker notes file you have entered is invalid", "Error", MessageBoxButton.OK, 
                        MessageBoxImage.Hand);
                    return false;
                }
            }
            if (this.txtStarsNoteFile.Text != "")
            {
                try
                {
                    PokerStarsNotes stars = PokerStarsNotes.LoadFile(this.txtStarsNoteFile.Text.Trim());
                    GlobalVariables.Model.Settings.StarsNotes = this.txtStarsNoteFile.Text.Trim();
                }
                catch
                {
                    MessageBox.Show("The PokerStars notes file you have entered is invalid", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    return false;
                }
            }

            GlobalVariables.Model.Settings.Save();
            return true;
        }

        /// <summary>
        /// A non-empty saved FtpNotes path is used as is, without loading it. Otherwise "c:\program
        /// files" is tried before "c:\program files (x86)", and each *.xml file there is tried in
        /// turn. If neither folder exists, ftpHomeDir is null, GetFiles throws, and the outer catch
        /// sets the red label.
        /// </summary>
        private void DetectFullTiltNotesFile()
        {
            try
            {
                string file ="";
                if (GlobalVariables.Model.Settings.FtpNotes != "")
                {
                    file = GlobalVariables.Model.Settings.FtpNotes;
                }
                else
                {
                    if (Directory.Exists(@"c:\program files\full tilt poker"))
                    {
                        this.ftpHomeDir = new DirectoryInfo(@"c:\program files\full tilt poker");
                    }
                    else if (Directory.Exists(@"c:\program files (x86)\full tilt poker"))
                    {
                        this.ftpHomeDir = new DirectoryInfo(@"c:\program files (x86)\full tilt poker");
                    }
                    FileInfo[] fis = this.ftpHomeDir.GetFiles("*.xml");
                    foreach (FileInfo fi in fis)
                    {
                        // EndsWith matches any name ending in these words (for example
                        // "myserver.xml"), and all such files are skipped.
                        if (!fi.Name.EndsWith("server.xml") && !fi.Name.EndsWith("client.xml"))
                        {
                            try
                            {
                                FullTiltNotes notes = FullTiltNotes.LoadFile(fi.FullName);
                                file = fi.FullName;

                                // The first file that loads is kept, so when several parse, the
                                // order GetFiles returns decides which one wins.
                                break;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (file != "")
                {
                    this.lblTiltAutoDetect.Foreground = Brushes.Green;
                    this.lblTiltAutoDetect.Content = "Your Full Tilt Poker notes file was auto detected";
                    this.txtTiltNoteFile.Text = file;
                    
                }
                else
                {
                    this.lblTiltAutoDetect.Foreground = Brushes.Red;
                    this.lblTiltAutoDetect.Content = "Your Full Tilt Poker notes file could not be detected";
                }
            }
            catch
            {
                this.lblTiltAutoDetect.Foreground = Brushes.Red;
                this.lblTiltAutoDetect.Content = "Your Full Tilt Poker notes file could not be detected";
            }
        }
        private void DetectStarsNotesFile()
        {
            try
            {
                string file="";
                string homedir="";
                string username;
                if (os.Version.Major == 5) // xp
                {
                    if (Directory.Exists(@"c:\program files\pokerstars"))
                    {
                        homedir = @"c:\program files\pokerstars";
                    }
                    else if (Directory.Exists(@"c:\program files (x86)\pokerstars"))
                    {
                        homedir = @"c:\program files (x86)\pokerstars";
                    }
                }
                else
                {
                    username = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                    string[] parts = username.Split('\\');
                    username = parts[parts.Length - 1];
                    homedir = @"c:\users\" + username + @"\AppData\Local\PokerStars\";
                }
                if (Directory.Exists(homedir))
                {
                    FileInfo[] fis = new DirectoryInfo(homedir).GetFiles("*.xml");
                    foreach (FileInfo fi in fis)
                    {
                        if (!fi.Name.EndsWith("server.xml") && !fi.Name.EndsWith("client.xml"))
                        {
                            try
                            {
                                PokerStarsNotes notes = PokerStarsNotes.LoadFile(fi.FullName);
                                file = fi.FullName;

                                break;
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // The chosen file is loaded a second time. If that throws, the box is cleared and
                // the label turns red.
                if (file != "")
                {
                    try
                    {
                        PokerStarsNotes notes = PokerStarsNotes.LoadFile(file);
                        this.lblStarsAutoDetect.Foreground = Brushes.Green;
                        this.lblStarsAutoDetect.Content = "Your PokerStars notes file was auto detected";
                        this.txtStarsNoteFile.Text = file;
                    }
                    catch
                    {
                        this.lblStarsAutoDetect.Foreground = Brushes.Red;
                        this.lblStarsAutoDetect.Content = "Your PokerStars notes file could not be detected";
                        this.txtStarsNoteFile.Text = "";
                    }
                }
                else
                {
                    this.lblStarsAutoDetect.Foreground = Brushes.Red;
                    this.lblStarsAutoDetect.Content = "Your PokerStars notes file could not be detected";
                }
            }
            catch
            {
                this.lblStarsAutoDetect.Foreground = Brushes.Red;
                this.lblStarsAutoDetect.Content = "Your PokerStars notes file could not be detected";
            }
        }

        /// <summary>
        /// A picked file is accepted only after LoadFile succeeds, and its path goes straight into
        /// settings without Save; saving happens in IsCanProceed. After an invalid pick the text
        /// box keeps its previous value.
        /// </summary>
        private void btnStarsBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.Filter = "Xml Documents|*.xml";
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    PokerStarsNotes notes = PokerStarsNotes.LoadFile(ofd.FileName);
                    this.txtStarsNoteFile.Text = ofd.FileName;
                    GlobalVariables.Model.Settings.StarsNotes = this.txtStarsNoteFile.Text.Trim();
                }
                catch
                {
                    MessageBox.Show("The PokerStars notes file you have selected is invalid", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Same flow as the PokerStars browse handler, but validates with FullTiltNotes and updates
        /// FtpNotes.
        /// </summary>
        private void btnTiltBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.Filter = "Xml Documents|*.xml";
            if (ofd.ShowDialog() == true)
            {
                try
                {
                    FullTiltNotes tilt = FullTiltNotes.LoadFile(ofd.FileName);
                    this.txtTiltNoteFile.Text = ofd.FileName;
                    GlobalVariables.Model.Settings.FtpNotes = this.txtTiltNoteFile.Text.Trim();
                }
                catch
                {
                    MessageBox.Show("The full tilt poker notes file you have selected is invalid", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
        }
    }
}
