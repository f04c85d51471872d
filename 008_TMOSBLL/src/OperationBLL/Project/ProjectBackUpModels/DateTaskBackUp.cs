/*
 * Stores a named date span by id; both dates default to a fixed epoch value, not
 * DateTime.MinValue.
 */
using System;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class DateTaskBackUp
    {
        public long Id { get; set; }
        public string Name { get; set; } = "";
        public DateTime StartDate { get; set; } = new DateTime(1970, 1, 1);
        public DateTime EndDate { get; set; } = new DateTime(1970, 1, 1);
    }
}
