/*
 * Plain holder for a list of writable databases and the two flags HasBeenRun and IsGoingForeward,
 * with no logic of its own.
 */
using System.Collections.Generic;
using DorbeRex.Business;
using RennoRio.Business.Database;
using System.Windows.Controls;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    public class WizardProperties
    {
        public List<AbstractPostgre> WritableDatabases { get; set; }
        public bool HasBeenRun { get; set; }
        public bool IsGoingForeward { get; set; }
    }
}
