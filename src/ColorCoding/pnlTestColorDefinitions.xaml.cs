/*
 * Lets the user try a set of color definitions against one player's stats. Typing a name searches
 * every configured database over a fixed list of sites and lists the unique matches. The button
 * loads that player's cash and tournament stats from each database and aggregates them. It then
 * runs each definition, highest priority first, against every aggregated row and writes a readable
 * pass/fail report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RennoRio.Business;
using DevExpress.Xpf.Docking;
using DorbeRex.Business;
using RennoRio.Controls;
using System.Windows.Controls;
using System.Windows;

namespace DorbeRex.Contents.ColorCoding
{
    public partial class pnlTestColorDefinitions : DocumentPanel
    {
        private List<ColorDefinition> definitions;
        private CaddyModel model;

        /// <summary>
        /// The name search is limited to these sites, so players on other sites are never listed.
        /// </summary>
        List<Sites> sites = new List<Sites>() { Sites.PokerStars, Sites.Microgaming, Sites.PartyPoker, Sites.FullTilt, Sites.PokerStrategy, Sites.FullTiltZoom,
                    Sites.JungleGames, Sites.BetOnline, Sites.TitanPoker, Sites.StarsZoom, Sites.OnGame, Sites.D2C, Sites.Bodog};

        public pnlTestColorDefinitions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the caption from the definitions' descriptions and then trims the trailing comma:
        /// "...: A,B," becomes "...: A,B". With an empty list the cut removes the prefix's trailing
        /// space instead. A warning line is added when filters are enabled.
        /// </summary>
        public pnlTestColorDefinitions(List<ColorDefinition> definitions, CaddyModel model)
        {
            this.model = model;
            InitializeComponent();
            this.definitions = definitions;
            lblDescription.Content = "Testing color definitions: ";
            foreach (ColorDefinition d in definitions)
            {
                lblDescription.Content += d.Description + ",";
            }
            lblDescription.Content = lblDescription.Content.ToString().Substring(0, lblDescription.Content.ToString().Length - 1);
            if (model.Settings.UseFilters)
            {
                lblDescription.Content += "\r\nSTATS ARE FILTERED.  CHECK FILE->FILTERS";
            }
        }

        private void txtPlayerName_TextChanged(object sender, TextChangedEventArgs e)
        {

            try
            {
                // Percent signs are stripped from the input, and the caret is moved to the end so
                // typing continues after the last character. Setting Text raises this handler
                // again, and that call finds no '%'.
                if (txtPlayerName.Text.Contains("%"))
                {
                    txtPlayerName.Text = txtPlayerName.Text.Replace("%", "");
                    txtPlayerName.SelectionStart = txtPlayerName.Text.Length;
                }
                // A blank box clears the results without querying any database.
                if (txtPlayerName.Text.Trim() == "")
                {
                    lvFoundPlayers.Items.Clear();
                    return;
                }

                lblLoading.Content = "Loading...";

                List<Player> players = new List<Player>();

                foreach (RennoRio.Business.Database.AbstractPostgre postgre in model.Databases)
                {
                    List<Player> found = postgre.GetPlayerByPartialName(txtPlayerName.Text.Trim(), sites);
                    foreach (Player p in found)
                    {
                        // A player found in more than one database is listed once, keyed by Name
                        // plus Site. The copy from the earliest database is kept.
                        if (players.Where(l => l.Name == p.Name && l.Site == p.Site).Count() == 0)
                        {
                            players.Add(p);
                        }
                    }
                }

                lvFoundPlayers.Items.Clear();

                foreach (Player player in players)
                {
                    lvFoundPlayers.Items.Add(player);

                }
                lblLoading.Content = "";
            }
            catch (NonFatalException nfe)
            {
                System.Windows.MessageBox.Show(nfe.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "bPlayerSearch txtPlayerName_TextChanged");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Runs the definitions against the first selected player only and shows a text report.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (lvFoundPlayers.SelectedItems.Count == 0)
            {
                System.Windows.MessageBox.Show("You must select a player to test the definition on.");
                return;
            }

            lblResult.Text = "";

            string result = "";

            Player p = (Player)lvFoundPlayers.SelectedItems[0];

            // Adds two tables per database, cash then tournament, each over the full DateTime
            // range, so no date limit applies.
            List<DataTable> playerStats = new List<DataTable>();
            for (int i = 0; i < model.Databases.Count; i++)
            {
                playerStats.Add(model.Databases[i].GetPlayerCashStats(p.Name, DateTime.MinValue, DateTime.MaxValue, p.Site));
                playerStats.Add(model.Databases[i].GetPlayerTournamentStats(p.Name, DateTime.MinValue, DateTime.MaxValue, p.Site));
            }

            // Aggregation goes through the first database's instance but takes tables from all
            // databases. At least one database must be configured for index 0 to exist.
            List<PlayerStats> stats = model.Databases[0].GetAggregateStats(playerStats);

            foreach (ColorDefinition definition in definitions.OrderByDescending(d => d.Priority))
            {
                result += "testing color definition: " + definition.Description + " for player: " + p.Name + "\r\n";
                foreach (PlayerStats stat in stats.Where(s => s.GameType == GameTypes.Cash))
                {
                    result += "Found stats for : " + stat.GameType.ToString() + " game size " + stat.GameSize.ToString() + " Hands: " + stat.VpipSample +
                        " VPIP: " + stat.Vpip.ToString("0.00") + " PFR: " + stat.BetRaisePre.ToString("0.00") + " Agg%: " + stat.AggressionPercent.ToString("0.00") +
                        " AF: " + stat.AggressionFactor.ToString("0.00") + " BB/100: " + stat.WinRate.ToString("0.00") + "\r\n";
                    string output = "";
                    // On a cash match the explanation returned through output goes into the
                    // report. In the tournament loop below, it is added only when the check fails.
                    if (definition.IsStatsMeetCriteria(p.Name, p.Site, stat, model.Databases, GlobalController.IsLogging, out output, true))
                    {
                        result += output + "OUTPUT: SUCCESS\r\n";
                    }
                    else
                    {
                        result += "OUTPUT: FAIL - reason: " + output + "\r\n";
                    }
                    if (model.Settings.UseFilters)
                    {
                        result += "***FILTERED!***\r\n";
                    }


                }
                foreach (PlayerStats stat in stats.Where(s => s.GameType == GameTypes.Tournament))
                {
                    result += "Found stats for : " + stat.GameType.ToString() + " game size " + stat.GameSize.ToString() + " Hands: " + stat.VpipSample +
                        " VPIP: " + stat.Vpip.ToString("0.00") + " PFR: " + stat.BetRaisePre.ToString("0.00") + " Agg%: " + stat.AggressionPercent.ToString("0.00") +
                        " AF: " + stat.AggressionFactor.ToString("0.00") + " BB/100: " + stat.WinRate.ToString("0.00") + "\r\n";
                    string output = "";
                    if (definition.IsStatsMeetCriteria(p.Name, p.Site, stat, model.Databases, GlobalController.IsLogging, out output, true))
                    {
                        result += "OUTPUT: SUCCESS\r\n\r\n";
                    }
                    else
                    {
                        result += "OUTPUT: FAIL - reason: " + output + "\r\n\r\n";
                    }
                    if (model.Settings.UseFilters)
                    {
                        result += "***FILTERED!***\r\n";
                    }

                }
                // This check reads the stat lists on the Player from the search results, not the
                // aggregated stats gathered above.
                if (p.HoldemCashStats.Count == 0 && p.HoldemTournamentStats.Count == 0 && p.OmahaCashStats.Count == 0 && p.OmahaTournamentStats.Count == 0)
                {
                    result += "No stats found for player";
                }
                result += "\r\n\r\n";

            }
            lblResult.Text = result;
        }
    }
}
