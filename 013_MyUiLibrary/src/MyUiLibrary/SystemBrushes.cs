/*
 * Maps an index to a fixed palette of WPF brushes. In-range indices always return the same brush,
 * and indices past the end get a randomly chosen one.
 */
using System;
using System.Windows.Media;

namespace MyUiLibrary
{
    public static class SystemBrushes
    {
        public static SolidColorBrush GetBrush(int index)
        {
            // Index 0 gives LightSalmon, 1 gives SteelBlue, and so on in array order. Indices
            // below zero also pass this check and index the array directly, which throws.
            if (index < SystemSoildBrushes.Length) return SystemSoildBrushes[index];
            else
                return SystemSoildBrushes[new Random(MathNet.Numerics.Random.RandomSeed.Guid()).Next(0, SystemSoildBrushes.Length)];
        }
        /// <summary>
        /// The entries are WPF's shared, frozen Brushes instances, usable from any thread. The list
        /// includes Transparent, White and Black, so a returned brush may not contrast with its
        /// background.
        /// </summary>
        public static SolidColorBrush[] SystemSoildBrushes = new SolidColorBrush[]{
    Brushes.LightSalmon, Brushes.SteelBlue, Brushes.LightSeaGreen, Brushes.MediumAquamarine,
    Brushes.Gold, Brushes.Green, Brushes.Cyan, Brushes.LightCoral,
    Brushes.SpringGreen, Brushes.DodgerBlue, Brushes.LimeGreen, Brushes.Tomato,
    Brushes.AliceBlue, Brushes.PaleGoldenrod, Brushes.Orchid, Brushes.OrangeRed,
    Brushes.Orange, Brushes.OliveDrab, Brushes.Olive, Brushes.OldLace, Brushes.Navy,
    Brushes.NavajoWhite, Brushes.Moccasin, Brushes.MistyRose, Brushes.MintCream,
    Brushes.MidnightBlue, Brushes.MediumVioletRed, Brushes.MediumTurquoise,
    Brushes.MediumSpringGreen, Brushes.MediumSlateBlue, Brushes.LightSkyBlue,
    Brushes.LightSlateGray, Brushes.LightYellow, Brushes.Lime, Brushes.PaleGreen,
    Brushes.Linen, Brushes.Maroon, Brushes.MediumBlue, Brushes.MediumOrchid,
    Brushes.MediumPurple, Brushes.MediumSeaGreen, Brushes.Magenta, Brushes.PaleTurquoise,
    Brushes.PaleVioletRed, Brushes.PapayaWhip, Brushes.SlateGray, Brushes.Snow,
    Brushes.SteelBlue, Brushes.Tan, Brushes.Teal, Brushes.SlateBlue, Brushes.Thistle,
    Brushes.Transparent, Brushes.Turquoise, Brushes.Violet, Brushes.Wheat, Brushes.White,
    Brushes.WhiteSmoke, Brushes.SkyBlue, Brushes.Sienna, Brushes.PeachPuff, Brushes.Peru,
    Brushes.Pink, Brushes.Plum, Brushes.PowderBlue, Brushes.Purple, Brushes.Silver,
    Brushes.Red, Brushes.RoyalBlue, Brushes.SaddleBrown, Brushes.Salmon, Brushes.SandyBrown,
    Brushes.SeaGreen, Brushes.SeaShell, Brushes.RosyBrown, Brushes.Yellow, Brushes.LightGreen,
    Brushes.DarkRed, Brushes.DarkOrchid, Brushes.DarkOrange, Brushes.DarkOliveGreen, Brushes.DarkMagenta,
    Brushes.DarkKhaki, Brushes.DarkGreen, Brushes.DarkGray, Brushes.DarkGoldenrod, Brushes.DarkCyan, Brushes.DarkBlue,
    Brushes.Crimson, Brushes.Cornsilk, Brushes.CornflowerBlue, Brushes.Coral, Brushes.Chocolate,
    Brushes.AntiqueWhite, Brushes.Aqua, Brushes.Aquamarine, Brushes.Azure, Brushes.Beige, Brushes.Bisque,
    Brushes.DarkSalmon, Brushes.Black, Brushes.Blue, Brushes.BlueViolet, Brushes.Brown, Brushes.BurlyWood,
    Brushes.CadetBlue, Brushes.Chartreuse, Brushes.BlanchedAlmond, Brushes.DarkSeaGreen,Brushes.DarkSlateBlue,
    Brushes.DarkSlateGray,Brushes.HotPink,Brushes.IndianRed,Brushes.Indigo,Brushes.Ivory,Brushes.Khaki,Brushes.Lavender,
    Brushes.Honeydew,Brushes.LavenderBlush,Brushes.LemonChiffon,Brushes.LightBlue, Brushes.LightCyan,Brushes.LightGoldenrodYellow,
    Brushes.LightGray, Brushes.LawnGreen, Brushes.LightPink,
    Brushes.GreenYellow, Brushes.Gray, Brushes.DarkTurquoise, Brushes.DarkViolet, Brushes.DeepPink, Brushes.DeepSkyBlue,
    Brushes.DimGray, Brushes.Firebrick, Brushes.ForestGreen, Brushes.Fuchsia, Brushes.Gainsboro, Brushes.GhostWhite,
    Brushes.Goldenrod, Brushes.FloralWhite, Brushes.YellowGreen

};
    }
}
