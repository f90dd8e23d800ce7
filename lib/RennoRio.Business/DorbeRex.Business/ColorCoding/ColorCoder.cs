using System;
using System.Collections.Generic;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Business.ColorCoding
{
    /// <summary>
    /// A player given a colour.
    /// </summary>
    public class ColorCodeArgs : EventArgs
    {
        public ColorDefinition ColorCode { get; set; }
        public string DatabaseName { get; set; }
        public int PlayerID { get; set; }
        public string PlayerName { get; set; }
    }

    /// <summary>
    /// Goes through each database's players and gives each the first active colour definition, by
    /// priority, that his statistics meet.
    /// </summary>
    public class ColorCoder
    {
        public event EventHandler<ColorCodeArgs> playerProcessed;
        public event EventHandler<EventArgs> processComplete;

        public int CurrentDatabase { get; private set; }
        public string CurrentDatabaseName { get; private set; }
        public int CurrentDatabasePlayers { get; private set; }
        public int CurrentPlayer { get; private set; }

        public ColorCoder(List<ColorDefinition> definitions, DateTime minimumDate, DateTime maximumDate, List<AbstractPostgre> databases, Sites site,
            bool isCashGames, bool isTournaments, string resumeFromDatabase, int resumeFromPlayer, List<string> vips, List<string> blacks,
            int minimumSample, int maximumSample, int threadCount, bool useFilters, bool isLogging)
        {
            throw new NotImplementedException("Colour coding comes with step 6 of 7");
        }

        public void StartProcessing()
        {
            throw new NotImplementedException("Colour coding comes with step 6 of 7");
        }

        public void StopProcessing()
        {
            throw new NotImplementedException("Colour coding comes with step 6 of 7");
        }
    }

    /// <summary>
    /// Writes the colour chosen by hand for a player into his client's notes.
    /// </summary>
    public static class ManualColorCoder
    {
        public static ColorDefinition GiveColor(Player player, out Player heroesPlayer, bool isLogging)
        {
            throw new NotImplementedException("Colour coding comes with step 6 of 7");
        }
    }
}
