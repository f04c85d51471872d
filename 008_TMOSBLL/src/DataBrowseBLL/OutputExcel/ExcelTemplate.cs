/*
 * Holds the settings of one Excel export template; OutputProperties and SeriesAttributies start as
 * empty lists instead of null.
 */
using System.Collections.Generic;

namespace TMOS_BLL.DataBrowseBLL.OutputExcel
{
    public class ExcelTemplate
    {
        public string Name { get; set; }

        public string ClassName { get; set; }

        public bool OuputChart { get; set; }

        public int GroupMode { get; set; }

        public List<string> OutputProperties { get; set; } = new List<string>();

        public string SelectedTeam { get; set; }

        public List<string> SeriesAttributies { get; set; } = new List<string>();

        public string XAxisAttribute { get; set; }

        public string Remark { get; set; }
    }

}
