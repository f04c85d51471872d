/*
 * Holds one index's table name and index name, plus a column list that starts empty.
 */
using System.Collections.Generic;

namespace FreeSqlEx
{
    public class DbIndex
    {
        public string TableName { get; set; }
        public string IndexName { get; set; }

        public List<string> Columns { get; } = new List<string>();
    }
}
