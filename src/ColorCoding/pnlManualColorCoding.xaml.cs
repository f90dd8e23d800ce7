/*
 * Hosts a multi-step wizard for manual color coding, whose step controls sit in one panel and are
 * switched by toggling their Visibility. One player list is created here and handed to every step.
 * Players found by search, pasted or imported from CSV therefore collect in the same list that the
 * data-entry and write steps later read. Next moves forward through only the sources ticked on the
 * first step and checks each step before leaving it. Back always returns to source selection.
 */
using System;
using System.Collections.Generic;
using RennoRio.Business;
using RennoRio.Controls;
using DorbeRex.Business;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Docking;
using DorbeRex.Contents.ColorCoding.ManualWizard;

namespace DorbeRex.Contents.ColorCoding
{
    public partial class pnlManualColorCoding : DocumentPanel
    {
        /// <summary>
        /// Wizard steps. selectedScreen records which one is visible and picks the branch both
        /// navigation handlers take.
        /// </summary>
        private enum Screens
        {
            SelectSources,
            CSV,
            PasteList,
            PlayerSearch,
            SetPlayerData,
            WriteFile,
        }

        private Screens selectedScreen;
        /// <summary>
        /// Shared by reference with every step control, so an addition made in one step is seen by
        /// all the others.
        /// </summary>
        private List<Player> selectedPlayers;

        private void DocumentPanel_Initialized(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The shared list and the model are handed to the step controls before any step is shown.
        /// writeFile receives the list but not the model.
        /// </summary>
        public pnlManualColorCoding(CaddyModel model)
        {
            InitializeComponent();
            selectedPlayers = new List<Player>();
            csv.SelectedPlayers = selectedPlayers;
            pasteList.SelectedPlayers = selectedPlayers;
            playerSearch.SelectedPlayers = selectedPlayers;
            setPlayerData.SelectedPlayers = selectedPlayers;
            writeFile.SelectedPlayers = selectedPlayers;

            selectedScreen = Screens.SelectSources;

            csv.Model = model;
            pasteList.Model = model;
            playerSearch.Model = model;
            setPlayerData.Model = model;
        }

        /// <summary>
        /// Advances one step, in the fixed order search, paste list, CSV, player data, write,
        /// skipping unticked sources. With paste and CSV ticked the path is SelectSources,
        /// PasteList, CSV, SetPlayerData, WriteFile. A failed check returns early and leaves the
        /// current step visible.
        /// </summary>
        private void imgNext_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switch (selectedScreen)
                {
                    case Screens.SelectSources:
                        // At least one of the three source boxes must be ticked before leaving the
                        // first step.
                        if (!true.In(selectSources.cbCopyPaste.IsChecked.Value, selectSources.cbCSV.IsChecked.Value, selectSources.cbSearch
                            .IsChecked.Value))
                        {
                            System.Windows.MessageBox.Show("You need to select at least one source");
                            return;
                        }
                        // Back becomes available once the user is past the first step.
                        selectSources.Visibility = System.Windows.Visibility.Hidden;
                        imgBack.Visibility = System.Windows.Visibility.Visible;
                        lblBack.Visibility = System.Windows.Visibility.Visible;
                        // Only the first ticked source, in search, paste, CSV order, is opened
                        // here. The later ones are reached from that step's own Next branch.
                        if (selectSources.cbSearch.IsChecked == true)
                        {
                            playerSearch.Visibility = System.Windows.Visibility.Visible;
                            selectedScreen = Screens.PlayerSearch;
                            break;
                        }
                        if (selectSources.cbCopyPaste.IsChecked == true)
                        {
                            pasteList.Visibility = System.Windows.Visibility.Visible;
                            selectedScreen = Screens.PasteList;
                            break;
                        }
                        if (selectSources.cbCSV.IsChecked == true)
                        {
                            csv.Visibility = System.Windows.Visibility.Visible;
                            selectedScreen = Screens.CSV;
                            break;
                        }
                        break;

                    case Screens.PlayerSearch:
                        // The search step writes into the shared list, so this count covers every
                        // player picked so far.
                        if (playerSearch.SelectedPlayers.Count == 0)
                        {
                            System.Windows.MessageBox.Show("You must select at least one player");
                            return;
                        }
                        playerSearch.Visibility = System.Windows.Visibility.Hidden;
                        if (selectSources.cbCopyPaste.IsChecked == true)
                        {
                            pasteList.Visibility = System.Windows.Visibility.Visible;
                            selectedScreen = Screens.PasteList;
                            break;
                        }

                        if (selectSources.cbCSV.IsChecked == true)
                        {
                            csv.Visibility = System.Windows.Visibility.Visible;
                            selectedScreen = Screens.CSV;
                            break;
                        }

                        // When no other source is ticked, the wizard goes straight to data entry.
                        // PopulateSelected is called whenever this step is shown, once the list is
                        // final.
                        setPlayerData.Visibility = System.Windows.Visibility.Visible;
                        setPlayerData.PopulateSelected();
                        selectedScreen = Screens.SetPlayerData;
                        break;

                    case Screens.PasteList:
                        // The list returned by UpdateSelectedPlayers must be non-empty to move on.
                        // Otherwise the user stays on the paste step.
                        if (pasteList.UpdateSelectedPlayers().Count == 0)
                        {
                            System.Windows.MessageBox.Show("You must select at least one player");
                            return;
                        }
                        if (selectSources.cbCSV.IsChecked == true)
                        {
                            csv.Visibility = System.Windows.Visibility.Visible;
                            selectedScreen = Screens.CSV;
                        }
                        else
                        {
                            setPlayerData.Visibility = System.Windows.Visibility.Visible;
                            setPlayerData.PopulateSelected();
                            selectedScreen = Screens.SetPlayerData;
                        }
                        pasteList.Visibility = System.Windows.Visibility.Hidden;
                        break;

                    case Screens.CSV:
                        // Reaching CSV means search and paste, if ticked, are already done, so
                        // data entry always comes next.
                        if (csv.SelectedPlayers.Count == 0)
                        {
                            System.Windows.MessageBox.Show("You must select at least one player");
                            return;
                        }
                        csv.Visibility = System.Windows.Visibility.Hidden;
                        setPlayerData.Visibility = System.Windows.Visibility.Visible;
                        setPlayerData.PopulateSelected();
                        selectedScreen = Screens.SetPlayerData;
                        break;
                    case Screens.SetPlayerData:
                        if (setPlayerData.SelectedPlayers.Count == 0)
                        {
                            System.Windows.MessageBox.Show("No players are selected");
                            return;
                        }
                        // PersistSelectedData runs before the step is left. Once WriteFile is
                        // shown, both navigation images and labels are hidden, so no later step is
                        // reachable from here.
                        setPlayerData.PersistSelectedData();
                        setPlayerData.Visibility = System.Windows.Visibility.Hidden;
                        writeFile.Visibility = System.Windows.Visibility.Visible;
                        selectedScreen = Screens.WriteFile;
                        imgBack.Visibility = System.Windows.Visibility.Hidden;
                        imgNext.Visibility = System.Windows.Visibility.Hidden;
                        lblBack.Visibility = System.Windows.Visibility.Hidden;
                        lblNext.Visibility = System.Windows.Visibility.Hidden;
                        break;



                }
            }
            catch (NonFatalException nfe)
            {
                // A NonFatalException is shown as a plain error box. Any other exception opens the
                // error dialog below.
                System.Windows.MessageBox.Show(nfe.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                // The current step is included in the error context.
                ErrorHandler eh = new ErrorHandler(false, ex, "imgNext_MouseDown selected screen " + selectedScreen);
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Every intermediate step returns straight to source selection and hides Back again. The
        /// shared player list is not cleared, so players gathered earlier stay in it. WriteFile has
        /// no case because navigation is hidden on that step.
        /// </summary>
        private void imgBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switch (selectedScreen)
                {
                    case Screens.CSV:
                        selectSources.Visibility = System.Windows.Visibility.Visible;
                        imgBack.Visibility = System.Windows.Visibility.Hidden;
                        lblBack.Visibility = System.Windows.Visibility.Hidden;
                        selectedScreen = Screens.SelectSources;
                        csv.Visibility = System.Windows.Visibility.Hidden;
                        break;

                    case Screens.PlayerSearch:
                        selectSources.Visibility = System.Windows.Visibility.Visible;
                        imgBack.Visibility = System.Windows.Visibility.Hidden;
                        lblBack.Visibility = System.Windows.Visibility.Hidden;
                        selectedScreen = Screens.SelectSources;
                        playerSearch.Visibility = System.Windows.Visibility.Hidden;
                        break;

                    case Screens.PasteList:
                        selectSources.Visibility = System.Windows.Visibility.Visible;
                        imgBack.Visibility = System.Windows.Visibility.Hidden;
                        lblBack.Visibility = System.Windows.Visibility.Hidden;
                        selectedScreen = Screens.SelectSources;
                        pasteList.Visibility = System.Windows.Visibility.Hidden;
                        break;

                    case Screens.SetPlayerData:
                        setPlayerData.Visibility = System.Windows.Visibility.Hidden;
                        selectedScreen = Screens.SelectSources;
                        selectSources.Visibility = System.Windows.Visibility.Visible;
                        imgBack.Visibility = System.Windows.Visibility.Hidden;
                        lblBack.Visibility = System.Windows.Visibility.Hidden;
                        break;
                }

            }
            catch (NonFatalException nfe)
            {
                System.Windows.MessageBox.Show(nfe.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "imgBack_MouseDown");
                eh.ShowDialog();
            }
        }



    }
}
