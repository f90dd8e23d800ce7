/*
 * Serializable ID and name pair, listed by UnknownColorDetailed.Heroes.
 */
using System;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    [Serializable]
    public class Heroes
    {
        public int ID { get; set;}
        public string Name { get; set; }

    }
}
