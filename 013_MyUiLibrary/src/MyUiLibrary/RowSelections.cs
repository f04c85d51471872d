/*
 * Plain data holders: a row header with the hours that can be chosen for it, and a row header
 * paired with one chosen hour.
 */
namespace MyUiLibrary
{
    using System.Collections.Generic;

    public class RowSelections
    {
        public string RowHeader { get; set; }
        public List<int> SelectableHours
        {
            get;
        } = new List<int>();
    }

    public class RowValue
    {
        public string RowHeader { get; set; }

        public int Hour { get; set; }
    }
}
