/*
 * Serializable row of per-player detail values, with Heroes joining the names held in Heroes_list.
 */
using System;
using System.Collections.Generic;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    [Serializable]
    public class UnknownColorDetailed
    {

        public string HandWide { get; set; }
        public string RelativePositional { get; set; }
        public string PositionalNonBlind { get; set; }
        public decimal AtEquity { get; set; }
        public int ShowdownHandsPlayed { get; set; }
        public int PreFlopHandsPlayed { get; set; }
        public string Notes { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Each name is followed by a comma and a space, so names A and B give "A, B, "; an empty
        /// list gives an empty string, and a null list throws in the foreach.
        /// </summary>
        public string Heroes { get
        {
            string HeroList = "";
            foreach (Heroes h in Heroes_list)
            {
                HeroList += h.Name + ", ";
            }
            return HeroList;
        }
        }

        public string Name { get; set; }
        public int d_Players { get; set; }

        public List<Heroes> Heroes_list { get; set; }

    }
}
