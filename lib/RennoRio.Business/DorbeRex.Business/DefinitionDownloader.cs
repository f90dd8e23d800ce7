using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using RennoRio.Business;
using RennoRio.Business.ServiceReference1;

namespace DorbeRex.Business
{
    /// <summary>
    /// The default definitions of the online library, by game.
    /// </summary>
    public enum GameType : long
    {
        NLHECampa = 4,
        NLHEMalkovich = 5
    }

    /// <summary>
    /// Downloads the chosen definitions of the online library into the definition folder. The
    /// result is true when all were taken in, or the exception that stopped the download.
    /// </summary>
    public class DefinitionDownloader : BackgroundWorker
    {
        private readonly CaddyModel model;
        private readonly Dictionary<long, List<long>> definitionsByGame;
        private readonly List<ReadDescription> downloaded = new List<ReadDescription>();

        public DefinitionDownloader(CaddyModel model, Dictionary<long, List<long>> definitionsByGame)
        {
            this.model = model;
            this.definitionsByGame = definitionsByGame;
            WorkerReportsProgress = true;
        }

        /// <summary>
        /// The IDs and names of the library's default definitions for a game.
        /// </summary>
        public static Dictionary<long, string> GetDefaultDefinitions(long gameType)
        {
            return new AuthUpdateSoapClient().GetDefaultDefinitions(gameType).ToDictionary(d => d.ID, d => d.Name);
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                AuthUpdateSoapClient client = new AuthUpdateSoapClient();
                int games = 0;
                foreach (KeyValuePair<long, List<long>> game in definitionsByGame)
                {
                    ReportProgress(100 * games++ / Math.Max(1, definitionsByGame.Count), "Downloading the definitions of game " + game.Key);
                    ArrayOfLong ids = new ArrayOfLong();
                    ids.AddRange(game.Value.Count > 0 ? game.Value : client.GetDefaultDefinitions(game.Key).Select(d => d.ID));
                    foreach (NoteDefinitionXML xml in client.GetNoteDefinitionsXml(ids))
                    {
                        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
                        File.WriteAllText(file, xml.XML, Encoding.UTF8);
                        downloaded.Add(ReadDescription.LoadFromFile(file));
                        File.Delete(file);
                    }
                }
                ReportProgress(100, "Downloads complete");
                e.Result = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Definition download failed: " + ex.Message, true);
                e.Result = ex;
            }
        }

        /// <summary>
        /// Takes the downloaded definitions in, on the thread that started the download.
        /// </summary>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            foreach (ReadDescription definition in downloaded.Where(d => !model.AllNoteDefinitions.Any(m => m.ID == d.ID || m.Name == d.Name)))
            {
                model.SaveDefinition(definition, definition.Name);
            }
            base.OnRunWorkerCompleted(e);
        }
    }
}
