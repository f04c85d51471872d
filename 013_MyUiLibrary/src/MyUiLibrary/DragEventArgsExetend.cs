/*
 * Extension method that turns a WPF drag-and-drop payload into an array of dropped file paths, or
 * an empty array when the drag carries no files.
 */
namespace MyUiLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public static class DragEventArgsExetend
    {
        public static string[] GetDragFiles(this DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return new string[0];
            }
            // Each element is converted with ToString, giving one string per dropped item, in
            // payload order.
            var paths = (Array)e.Data.GetData(DataFormats.FileDrop);
            var fileNames = new List<string>(paths.Length);
            foreach (var path in paths)
            {
                fileNames.Add(path.ToString());
            }
            return fileNames.ToArray();
        }
    }
}
