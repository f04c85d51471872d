/*
 * Rescales the font and icon size entries of a ResourceDictionary by the ratio of a height change
 * and caps each entry at a fixed maximum. The event overload turns SizeChangedEventArgs into a
 * height ratio and passes it to the ratio overload. That overload multiplies each key that is
 * present and writes the result back in place, so repeated calls build on the last stored value.
 */
using System;
using System.Linq;
using System.Windows;

namespace MyUiLibrary
{
    public class FSizeChanger
    {
        public static void ChangeFSize(ResourceDictionary item, SizeChangedEventArgs e)
        {
            // A zero previous height would make the ratio infinite, so nothing is scaled. For
            // example, a height change from 400 to 500 gives a ratio of 1.25.
            if (e.PreviousSize.Height == 0)
            {
                return;
            }
            double time = e.NewSize.Height / e.PreviousSize.Height;
            ChangeFSize(item, time);
        }
        public static void ChangeFSize(ResourceDictionary item, double time)
        {
            // A zero ratio leaves the dictionary unchanged, and keys missing from the dictionary
            // are skipped.
            if (time == 0)
            {
                return;
            }
            if (item.Contains("LvFstFontSize"))
            {
                // With a ratio of 1.25, 16 becomes 20, but 22 gives 27.5 and is clamped to 25. A
                // result at or below zero, such as one from a negative ratio, also becomes the
                // cap.
                double size = Convert.ToDouble(item["LvFstFontSize"]);
                double newSize = size * time;
                item["LvFstFontSize"] = newSize > 25 || newSize <= 0 ? 25 : newSize;
            }
            if (item.Contains("LvFstFiconSize"))
            {
                // Icon sizes are stored as integers. Convert.ToInt32 rounds to the nearest
                // integer, with ties going to even, so 50 × 1.25 = 62.5 is capped at 60 and 13 ×
                // 1.1 = 14.3 is stored as 14. Rounding errors build up across calls.
                Int32 size = Convert.ToInt32(item["LvFstFiconSize"]);
                double newSize = size * time;
                item["LvFstFiconSize"] = Convert.ToInt32(newSize > 60 || newSize <= 0 ? 60 : newSize);
            }
            if (item.Contains("LvFstDataGridFontSize"))
            {
                double size = Convert.ToDouble(item["LvFstDataGridFontSize"]);
                double newSize = size * time;
                item["LvFstDataGridFontSize"] = newSize > 18 || newSize <= 0 ? 18 : newSize;
            }
            if (item.Contains("LvSecFontSize"))
            {
                double size = Convert.ToDouble(item["LvSecFontSize"]);
                double newSize = size * time;
                item["LvSecFontSize"] = newSize > 25 || newSize <= 0 ? 25 : newSize;
            }
            if (item.Contains("LvSecFiconSize"))
            {
                Int32 size = Convert.ToInt32(item["LvSecFiconSize"]);
                double newSize = size * time;
                item["LvSecFiconSize"] = Convert.ToInt32(newSize > 30 || newSize <= 0 ? 30 : newSize);
            }
            if (item.Contains("LvThdFontSize"))
            {
                double size = Convert.ToDouble(item["LvThdFontSize"]);
                double newSize = size * time;
                item["LvThdFontSize"] = newSize > 18 || newSize <= 0 ? 18 : newSize;
            }
            if (item.Contains("LvThdFiconSize"))
            {
                Int32 size = Convert.ToInt32(item["LvThdFiconSize"]);
                double newSize = size * time;
                item["LvThdFiconSize"] = Convert.ToInt32(newSize > 15 || newSize <= 0 ? 15 : newSize);
            }
            if (item.Contains("LvFourFontSize"))
            {
                double size = Convert.ToDouble(item["LvFourFontSize"]);
                double newSize = size * time;
                item["LvFourFontSize"] = newSize > 10 || newSize <= 0 ? 10 : newSize;
            }
            if (item.Contains("LvFourFiconSize"))
            {
                Int32 size = Convert.ToInt32(item["LvFourFiconSize"]);
                double newSize = size * time;
                item["LvFourFiconSize"] = Convert.ToInt32(newSize > 15 || newSize <= 0 ? 15 : newSize);
            }
        }
    }
}
