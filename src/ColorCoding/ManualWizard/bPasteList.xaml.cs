/*
 * Wizard page where players are pasted one per line. UpdateSelectedPlayers resolves each trimmed
 * line against the model's databases and appends matches to the caller-supplied SelectedPlayers,
 * which it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DorbeRex.Business;
using RennoRio.Business;
using RennoRio.Business.Database;
using RennoRio.Controls;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for bPasteList.xaml
    /// </summary>
    public partial class bPasteList : UserControl
    {
        private CaddyModel model;
        public List<Player> SelectedPlayers { get; set; }
        public CaddyModel Model
        {
            get { return model; }
            set { model = value; }
        }

        public bPasteList()
        {
            InitializeComponent();
        }

        public List<Player> UpdateSelectedPlayers()
        {
            // Text with \r\n line ends splits into names ending in \r, which the Trim calls below
            // remove; blank lines are still looked up.
            string[] playeList = this.txtPlayers.Text.Split('\n');

            foreach (string player in playeList)
            {

                foreach (AbstractPostgre ap in model.Databases)
                {

                    Sites currentSite = Sites.Stars;
                    int playerID = -1;

                    if (!string.IsNullOrEmpty(model.Settings.StarsNotes))
                    {
                        playerID = ap.GetPlayerID(player.Trim(), Sites.Stars);
                    }
                    if (playerID != -1)
                    {
                        if (SelectedPlayers.Where(p => p.Id == playerID && p.Database == ap).Count() == 0)
                        {
                            SelectedPlayers.Add(new Player(ap) { Id = playerID, Name = player.Trim(), Site = currentSite });
                        }

                        // The first database and site where the name is found ends the search for
                        // that line, so later databases and the FullTilt check are skipped.
                        break;
                    }

                    // playerID is reset to -1 when no FullTilt notes path is set, so a Stars miss
                    // is not carried over.
                    if (!string.IsNullOrEmpty(model.Settings.FtpNotes))
                    {
                        playerID = ap.GetPlayerID(player.Trim(), Sites.FullTilt);
                    }
                    else
                    {
                        playerID = -1;
                    }

                    currentSite = Sites.FullTilt;
                    if (playerID != -1)
                    {
                        if (SelectedPlayers.Where(p => p.Id == playerID && p.Database == ap).Count() == 0)
                        {
                            SelectedPlayers.Add(new Player(ap) { Id = playerID, Name = player.Trim(), Site = currentSite });
                        }

                        break;
                    }

                }

            }

            return SelectedPlayers;
        }

    }
}
