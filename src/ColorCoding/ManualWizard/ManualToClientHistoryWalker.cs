/*
 * Matches players seen in a tab-separated hand history against the selected players and pairs each
 * one with a manual colour entry. GetComparisons collects Seat lines, then on each big-blind line
 * it resolves the matching seat against the selection and loads its data. It keeps one comparison
 * per name, preferring the most recent last hand. Selected Stars players not met in the history
 * are added afterwards, and every comparison then takes the colour of the nearest manual threshold
 * at or below its own values. ClientManualComparison derives its latest, oldest and other readings
 * from PlayerPostals, limited by its MinimumDate and MaximumDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows;
using RennoRio.Business;
using RennoRio.Business.Database;
using RennoRio.Controls;
using DorbeRex.Business;


namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    public class ManualToClientHistoryWalker
    {

        
        /// <summary>
        /// If anything throws, this shows an error dialog and returns null; for example, a name
        /// seated twice before a big-blind line makes playerSlots.Add reject the duplicate key.
        /// </summary>
        public static ObservableCollection<ClientManualComparison> GetComparisons(IEnumerable<string> lines, List<Player> selectedPlayers, List<ClientManualComparison> manualEntries)
        {
            try
            {
                ObservableCollection<ClientManualComparison> comparisons = new ObservableCollection<ClientManualComparison>();

                // Seat names of the current hand, keyed by the exact second tab field; cleared
                // after each big-blind line.
                Dictionary<string, ClientManualComparison> playerSlots = new Dictionary<string, ClientManualComparison>();

                foreach (string line in lines)
                {
                    string[] playerContent = line.Split('\t');

                    if (line.StartsWith("Seat:"))
                    {

                        playerSlots.Add(playerContent[1],
                            new ClientManualComparison(Sites.FullTilt)
                            {
                                SearchedPlayerName = playerContent[1],
                                database = null
                            });
                    }
                    else if (playerContent.Length > 2 && playerContent[1] == "<BigBlind>")
                    {
                        // Only the seat whose name equals the big-blind line's third field,
                        // ignoring case, is considered.
                        foreach (ClientManualComparison checkMe in from pslot in playerSlots
                                                                   where pslot.Key.ToLower() == playerContent[2].ToLower()
                                                                   orderby pslot.Key.Length descending
                                                                   select pslot.Value)
                        {
                            // The seat counts only if it is also a selected player; its data is
                            // then loaded into the comparison.
                            foreach (Player p in selectedPlayers)
                            {
                                if (p.Name.ToLower() == checkMe.SearchedPlayerName.ToLower())
                                {
                                    AbstractPostgre.GetPlayerInformationBasedOnID(checkMe.SearchedPlayerName, checkMe);

                                    // The seat's comparison is kept when no Sites.FullTilt
                                    // comparison has that name yet, or when its last hand is known
                                    // and later than the stored one's; a stored last hand on day 3
                                    // gives way to one on day 5.
                                    if (
                                            (
                                                       (from cm in comparisons where cm.SearchedPlayerName.ToLower() == p.Name.ToLower() && cm.SearchedPlayerSite == Sites.FullTilt select cm).Count() == 0
                                                    || (
                                                            checkMe.lastHandPlayed != DateTime.MinValue
                                                            && (
                                                                    (from cm in comparisons where cm.SearchedPlayerSite == Sites.FullTilt  && cm.SearchedPlayerName.ToLower() == p.Name.ToLower() select cm).First().lastHandPlayed <
                                                                    checkMe.lastHandPlayed
                                                                )
                                                        )
                                                )
                                           && checkMe.SearchedPlayerSite == Sites.FullTilt)
                                    {
                                        checkMe.SearchedPlayerSite = Sites.FullTilt;
                                        // An older comparison with the same name, from any site,
                                        // is replaced rather than duplicated, and the search for
                                        // this seat stops.
                                        if ((from cp in comparisons where cp.SearchedPlayerName.ToLower() == checkMe.SearchedPlayerName.ToLower() select cp).Count() > 0)
                                        {
                                            comparisons.Remove((from cp in comparisons where cp.SearchedPlayerName.ToLower() == checkMe.SearchedPlayerName.ToLower() select cp).First());
                                        }
                                        comparisons.Add(checkMe);
                                        break;
                                    }
                                }


                            }
                        }
                        playerSlots.Clear();

                    }


                }

                // A selected Sites.Stars player gets a comparison here only when no comparison of
                // any site has their name yet.
                foreach (Player p in selectedPlayers)
                {
                    if (p.Site == Sites.Stars &&  (from c in comparisons where c.SearchedPlayerName.ToLower() == p.Name.ToLower() select c).Count() == 0)
                    {
                        ClientManualComparison comparison = new ClientManualComparison(Sites.Stars);
                        AbstractPostgre.GetPlayerInformationBasedOnID(p.Name, comparison);
                        comparisons.Add(comparison);
                    }
                }


                foreach (ClientManualComparison cmp in comparisons)
                {
                    // Ordered descending on the value compared, FirstOrDefault takes the
                    // closest threshold at or below the player's value.
                    ClientManualComparison atEquityEntry = manualEntries.OrderByDescending(n => n.AtEquityPostal).ThenBy(n => n.HandWidePostal).Where(n => n.AtEquityPostal <= cmp.AtEquityPostal && n.SearchedPlayerSite == cmp.SearchedPlayerSite).FirstOrDefault();
                    ClientManualComparison handWideEntry = manualEntries.OrderByDescending(n => n.HandWidePostal).ThenBy(n => n.AtEquityPostal).Where(n => n.HandWidePostal <= cmp.HandWidePostal && n.SearchedPlayerSite == cmp.SearchedPlayerSite).FirstOrDefault();

                    // An AtEquityPostal match wins and sets ColorType 2. With thresholds 10, 20
                    // and 30, a player at 25 takes the colour of the 20 entry. A null value on
                    // either side never passes the lifted comparison.
                    if (atEquityEntry != null && cmp.AtEquityPostal >= atEquityEntry.AtEquityPostal)
                    {
                        cmp.ColorType = 2;
                        cmp.ColorToSet = atEquityEntry.ColorToSet;

                    }
                    else if (handWideEntry != null)
                    {
                        // Otherwise the nearest HandWidePostal threshold at or below the player's
                        // value gives the colour, with ColorType 1.
                        cmp.ColorType = 1;
                        cmp.ColorToSet = handWideEntry.ColorToSet;

                    }
                    else
                    {
                        // With neither match, the comparison gets ColorType 2 and no colour to
                        // set.
                        cmp.ColorType = 2;
                        cmp.ColorToSet = null;

                    }



                }

                return comparisons;
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex);
                eh.ShowDialog();
                return null;
            }

        }
    }

    public class ClientManualComparison
    {
        public ClientManualComparison(Sites site)
        {
            this.SearchedPlayerSite = site;
        }

        public Sites SearchedPlayerSite { get; set; }
        public decimal? AtEquityPostal { get; set; }
        public ColorDefinition ColorToSet { get; set; }
        public DateTime lastEntry { get; set; }
        public int EquityHandsPlayed { get; set; }
        public int HandWideHandsPlayed { get; set; }
        public int ColorType { get; set; }
        public DateTime MinimumDate { get; set; }
        public DateTime MaximumDate { get; set; }
       
        public string SearchedPlayerName { get; set; }

        /// <summary>
        /// PlayerPostals reads from this only when it is non-null and the player is not in its
        /// UserColors.
        /// </summary>
        public AbstractPostgre database { get; set; }

        /// <summary>
        /// Reads Latest, so with no postal it is DateTime.MinValue, the value GetComparisons treats
        /// as unknown.
        /// </summary>
        public DateTime lastHandPlayed
        {
            get
            {
                return this.Latest.DateTime;
            }
        }

        public decimal? HandWidePostal
        {
            get
            {
                return this.Latest.HandWidePostal;
            }
        }

        public ColorDefinition CurrentColor
        {
            get
            {
                return this.Latest.Color;
            }
        }

        /// <summary>
        /// Earliest postal inside the date window, or null when none falls in it.
        /// </summary>
        public PlayerPostal? OldestInWindow
        {
            get
            {
                return (from pp in this.PlayerPostals
                        where pp.DateTime >= MinimumDate 
                        && pp.DateTime <= MaximumDate
                        select pp).OrderBy(pp => pp.DateTime).FirstOrDefault();

            }
        }

        public PlayerPostal? Newest
        {
            get { return this.Latest; }
        }

        /// <summary>
        /// Newest postal at or before MaximumDate; PlayerPostal is a value type, so with none this
        /// is its default value rather than null.
        /// </summary>
        public PlayerPostal Latest
        {
            get
            {
                return (from pp in this.PlayerPostals
                        where
                          pp.DateTime <= MaximumDate
                        orderby pp.DateTime descending
                        select pp).FirstOrDefault();

            }
        }

        /// <summary>
        /// Postals in date order, leaving out those that share the Latest or OldestInWindow date.
        /// </summary>
        public IEnumerable<PlayerPostal> OtherPostals
        {
            get { return (from pp in this.PlayerPostals where pp.DateTime != this.Latest.DateTime && pp.DateTime != this.OldestInWindow.Value.DateTime orderby pp.DateTime ascending select pp); }
        }
        
        List<PlayerPostal> _PlayerPostals = null;

        /// <summary>
        /// Filled once and then kept, so changes to the dates, database or site after a successful
        /// first read are not seen.
        /// </summary>
        public List<PlayerPostal> PlayerPostals
        {
            get { 
                if(_PlayerPostals ==null){
                    _PlayerPostals = new List<PlayerPostal>();

                    // Sites.Stars players read raw data keyed by date, taking the pair's First as
                    // HandWidePostal, while other sites read latest colours by hand date; both are
                    // filtered to the date window.
                    if (this.database != null && !this.database.UserColors.Contains(this.SearchedPlayerName))
                    {
                        if (this.SearchedPlayerSite == Sites.Stars)
                        {
                            _PlayerPostals = new List<PlayerPostal>(from rp in this.database.GetRawPostalData(Sites.Stars, this.SearchedPlayerName)
                                                                    where rp.Key >= this.MinimumDate && rp.Key <= this.MaximumDate
                                                                    select new PlayerPostal() { DateTime = rp.Key, HandWidePostal = rp.Value.First, HandsPlayed = 0, Color = null });
                        }
                        else
                        {
                            _PlayerPostals = new List<PlayerPostal>(from lc in this.database.GetLatestColors(this.SearchedPlayerName, this.MinimumDate, this.MaximumDate, null)
                                                                    where lc.Key.HandDateTime >= this.MinimumDate && lc.Key.HandDateTime <= this.MaximumDate
                                                                    select new PlayerPostal() { DateTime = lc.Key.HandDateTime, HandWidePostal = lc.Key.HandWidePostal, HandsPlayed = 0, Color = null });
                        }
                    }
                    else
                    {
                        List<PlayerPostal> temp = new List<PlayerPostal>();

                        // Reads HandWidePostal, which reads Latest, which reads this property
                        // again and finds the empty list; that list is not kept, so every call
                        // gets the fresh entry.
                        temp.Add(new PlayerPostal() { DateTime = this.MaximumDate, HandWidePostal = this.HandWidePostal, HandsPlayed = 0, Color = null });
                        _PlayerPostals = null;

                        return temp;
                    }
                }

                return _PlayerPostals;
            }
        }

    }
}
