using System.Collections.Generic;
using RennoRio.Business;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// The colour manager seen from the manual colour wizard.
    /// </summary>
    public static class ColorManagerExtensions
    {
        /// <summary>
        /// The players given a colour by hand: every player on a colour definition's VIP list,
        /// with that colour.
        /// </summary>
        public static List<ClientManualComparison> GetUsers(this ColorManager manager)
        {
            List<ClientManualComparison> users = new List<ClientManualComparison>();
            foreach (ColorDefinition definition in manager.Definitions)
            {
                foreach (string name in definition.VIPList)
                {
                    if (name.Trim() != "")
                    {
                        users.Add(new ClientManualComparison(Sites.Stars) { SearchedPlayerName = name.Trim(), ColorToSet = definition });
                    }
                }
            }
            return users;
        }
    }
}
