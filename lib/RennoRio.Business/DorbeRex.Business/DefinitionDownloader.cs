using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DorbeRex.Business
{
    /// <summary>
    /// The default definitions of the online library, by game.
    /// </summary>
    public enum GameType : long
    {
        NLHECampa = 1,
        NLHEMalkovich = 2
    }

    /// <summary>
    /// Downloads the chosen definitions of the online library into the definition folder.
    /// </summary>
    public class DefinitionDownloader : BackgroundWorker
    {
        public DefinitionDownloader(CaddyModel model, Dictionary<long, List<long>> definitionsByGame)
        {
            throw new NotImplementedException("The online library comes with step 7 of 7");
        }

        /// <summary>
        /// The IDs and names of the library's default definitions for a game.
        /// </summary>
        public static Dictionary<long, string> GetDefaultDefinitions(long gameType)
        {
            throw new NotImplementedException("The online library comes with step 7 of 7");
        }
    }
}
