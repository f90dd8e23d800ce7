/*
 * Pairs a brush with a string index in two settable properties.
 */
using System;
using System.Windows.Media;
using RennoRio.Business;

namespace DorbeRex.Contents.ColorCoding
{
    public class ColorHolder
    {
        public Brush Color { get; set; }
        public String Index { get; set; }
    }
}
