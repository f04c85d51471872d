/*
 * Original-data store that inserts a batch one record at a time and skips any record already
 * stored for the same cycle, task, station and point whose Var lies on the same side of 180.
 */
using QuariLor.TraverseNet.Model;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    class BcOrgldBLL : originalDataBLL
    {
        public BcOrgldBLL(string DB) : base(DB)
        {
        }

        public override bool AddRange(IEnumerable<OriginalData> list)
        {
            foreach (var item in list)
            {
                var exisit = false;
                // A Var of exactly 180 takes the else branch and is compared only with stored
                // values below 180; for example, 185 matches a stored 200 but not a stored 90.
                if (item.Var > 180)
                {
                    Exists(s => s.CYC == item.CYC && s.TaskId == item.TaskId && s.StationId == item.StationId && s.PointId == item.PointId && s.Var > 180, out exisit);
                }
                else
                {
                    Exists(s => s.CYC == item.CYC && s.TaskId == item.TaskId && s.StationId == item.StationId && s.PointId == item.PointId && s.Var < 180, out exisit);
                }
                if (!exisit)
                {
                    Add(item);
                }

            }
            // Returns true whatever the individual Add calls return.
            return true;
        }
    }
}
