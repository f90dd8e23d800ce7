/*
 * Setup wizard shell that shows one panel at a time in ContentsGrid. It walks a fixed sequence:
 * intro, database connection, database choice, color-coding file detection, safe point, games
 * played, then definition download. Next asks the current BaseWizardPanel whether it may proceed
 * before advancing, and Back steps through the earlier screens in reverse. The IDs picked on the
 * games screen are kept in definitionsToDownload and passed to the download panel, and that
 * panel's completion raises wizardClosing. The Settings property reads and writes the
 * application-wide model settings directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DorbeRex.Business;
using RennoRio.Business;
using RennoRio.Controls;

namespace DorbeRex.Contents.SetupWizard
{
    public partial class ucWizardContainer : UserControl
    {
        /// <summary>
        /// Only chooses the final message. True gives a short message with a "Ready" caption; false
        /// also tells the user that OK leads to the main screen.
        /// </summary>
        public bool IsPromptForStartImport { get; set; }
        
        /// <summary>
        /// Passes straight through to GlobalVariables.Model.Settings, so assigning it replaces the
        /// settings for the whole application.
        /// </summary>
        public CaddySettings Settings 
        {
            get { return GlobalVariables.Model.Settings; }
            set { GlobalVariables.Model.Settings = value; }
        }
        
        public event EventHandler<EventArgs> wizardClosing;
        public event EventHandler<EventArgs> wizardCancel;

        /// <summary>
        /// This class never assigns it, so whatever a host sets here is what the games-played panel
        /// receives.
        /// </summary>
        public CaddyModel Model { get; set; }
        
        private WizardStates wizardState;
        /// <summary>
        /// Total shown in the step label: 7 normally, or 6 when the application runs in reporting
        /// mode.
        /// </summary>
        private int screens = 7;
        private int currentScreen = 1;

        private Dictionary<long, List<long>> definitionsToDownload;

        public ucWizardContainer()
        {
            InitializeComponent();

            if (GlobalController.ApplicationMode == ApplicationMode.REPORTING)
            {
                screens = 6;
            }

            SetWizardState(WizardStates.Intro);


        }

        /// <summary>
        /// A new panel is built on every call, so going back and then forward again shows a fresh
        /// instance without the previous panel's state.
        /// </summary>
        private void SetWizardState(WizardStates state)
        {
            wizardState = state;

            // Clearing first keeps exactly one child in the grid, which btnNext_Click reads as
            // Children[0].
            ContentsGrid.Children.Clear();

            switch (state)
            {
                case WizardStates.Intro:
                    ContentsGrid.Children.Add(new ucIntro());
                    wizardState = WizardStates.Intro;
                    lblStepDescription.Content = "Step 1 of " + screens.ToString();
                    btnBack.Visibility = Visibility.Hidden;
                    break;

                case WizardStates.DatabaseConnection:
                    ContentsGrid.Children.Add(new ucDatabaseConnection());
                    wizardState = WizardStates.DatabaseConnection;
                    lblStepDescription.Content = "Step 2 of " + screens.ToString();
                    btnBack.Visibility = Visibility.Visible;
                    break;

                case WizardStates.ChooseDatabases:
                    ContentsGrid.Children.Add(new ucChooseDatabases());
                    wizardState = WizardStates.ChooseDatabases;
                    lblStepDescription.Content = "Step 3 of " + screens.ToString();
                    btnBack.Visibility = Visibility.Visible;
                    break;

                case WizardStates.FindColorCodingFiles:
                    ContentsGrid.Children.Add(new ucDetectNoteXMLFiles());
                    wizardState = WizardStates.FindColorCodingFiles;
                    lblStepDescription.Content = "Step 4 of " + screens.ToString();
                    btnBack.Visibility = Visibility.Visible;
                    break;

                case WizardStates.ChooseGamesPlayed:
                    ContentsGrid.Children.Add(new ucChooseGamesPlayed(Model));
                    wizardState = WizardStates.ChooseGamesPlayed;
                    lblStepDescription.Content = "Step 6 of " + screens.ToString();
                    btnBack.Visibility = Visibility.Visible;
                    break;

                // Receives this container so the panel can lock and unlock Next and Back while its
                // archive runs; it is shown as step 5, before the games screen.
                case WizardStates.CreateSafePoint:
                    ContentsGrid.Children.Add(new ucSafePoint(this));
                    wizardState = WizardStates.CreateSafePoint;
                    lblStepDescription.Content = "Step 5 of " + screens.ToString();
                    btnBack.Visibility = Visibility.Visible;
                    break;

                // Final screen: Back and Cancel are hidden and Next is disabled, so only the
                // download's completion moves on. The label repeats the total, for example "Step 7
                // of 7", or "Step 6 of 6" in reporting mode.
                case WizardStates.DownloadDefinitions:
                    ucDownloadDefinitions download = new ucDownloadDefinitions(definitionsToDownload);
                    download.processingComplete += new EventHandler<EventArgs>(downloader_processingComplete);
                    ContentsGrid.Children.Add(download);
                    wizardState = WizardStates.ChooseGamesPlayed;
                    lblStepDescription.Content = "Step " + screens.ToString() + " of " + screens.ToString();
                    btnBack.Visibility = Visibility.Hidden;
                    btnCancel.Visibility = Visibility.Hidden;
                    btnNext.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Raised by the download panel once its worker finishes, whether it succeeded or failed.
        /// It shows a closing message and then lets the host close the wizard.
        /// </summary>
        void downloader_processingComplete(object sender, EventArgs e)
        {
            if (IsPromptForStartImport)
            {
                MessageBox.Show("Your definitions have been downloaded and DorbeRex is ready for use", "Ready");
            }
            else
            {
                MessageBox.Show("Your definitions have been downloaded and DorbeRex is ready for use.  Click OK to go to the DorbeRex main screen.");
            }

            if (wizardClosing != null)
                wizardClosing(this, new EventArgs());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The single child is cast to BaseWizardPanel, so a child of any other type throws
                // and is reported by the catch below.
                BaseWizardPanel panel = (BaseWizardPanel)ContentsGrid.Children[0];

                if (panel.IsCanProceed())
                {
                    switch (wizardState)
                    {
                        case WizardStates.Intro:
                            SetWizardState(WizardStates.DatabaseConnection);
                            break;

                        case WizardStates.DatabaseConnection:
                            SetWizardState(WizardStates.ChooseDatabases);
                            break;

                        case WizardStates.ChooseDatabases:
                            SetWizardState(WizardStates.FindColorCodingFiles);
                            break;

                        case WizardStates.FindColorCodingFiles:
                            SetWizardState(WizardStates.CreateSafePoint);
                            break;

                        case WizardStates.CreateSafePoint:
                            SetWizardState(WizardStates.ChooseGamesPlayed);
                            break;

                        case WizardStates.ChooseGamesPlayed:
                            // The selected IDs must be read here, before SetWizardState clears the
                            // grid and removes the games panel.
                            definitionsToDownload = ((ucChooseGamesPlayed)ContentsGrid.Children[0]).GetAllSelectedIDs();

                            SetWizardState(WizardStates.DownloadDefinitions);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler d = new ErrorHandler(false, ex, "click next in wizard");
                d.ShowDialog();
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // There are no cases for Intro, CreateSafePoint or the download screen. From
                // ChooseGamesPlayed, Back skips the safe point and returns to color-coding file
                // detection.
                switch (wizardState)
                {
                    case WizardStates.DatabaseConnection:
                        SetWizardState(WizardStates.Intro);
                        break;

                    case WizardStates.ChooseDatabases:
                        SetWizardState(WizardStates.DatabaseConnection);
                        break;
                    case WizardStates.FindColorCodingFiles:
                        SetWizardState(WizardStates.ChooseDatabases);
                        break;  

                    case WizardStates.ChooseGamesPlayed:
                        SetWizardState(WizardStates.FindColorCodingFiles);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler d = new ErrorHandler(false, ex, "click back in wizard");
                d.ShowDialog();
            }
        }

        /// <summary>
        /// Only raises wizardCancel for the host; it does not stop any background work itself.
        /// </summary>
        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            if (wizardCancel != null)
                wizardCancel(this, new EventArgs());

        }
    }
}
