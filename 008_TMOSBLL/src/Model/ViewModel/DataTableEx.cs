/*
 * Splits a DataTable by its CYC column into one table per cycle and builds a summary for each
 * cycle for display. GetOneCycDataView groups the rows, then one Finish method is called on each
 * group. That method creates the group's DataView at once and fills the summary on a thread-pool
 * task. For Summy it counts rows, points, stations, control points and shared points; for
 * CycAdjSummy it finds the largest displacements. The Finish methods return before the summary is
 * filled.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.ViewModel
{
    /// <summary>
    /// Adj_check_cyc_Report表
    /// </summary>
    public class CycAdjSummy : ICycIndex
    {
        public int CYC { get; set; }

        /// <summary>
        /// Each Max property holds the signed value with the largest absolute value in the cycle,
        /// not the absolute value itself.
        /// </summary>
        public double MaxThisdN { get; set; }

        public double MaxThisdE { get; set; }

        public double MaxThisdZ { get; set; }

        public double MaxAcdN { get; set; }

        public double MaxAcdE { get; set; }

        public double MaxAcdZ { get; set; }

        public DateTime Time { get; set; }
    }

    /// <summary>
    /// 存储每个周期的数据视图
    /// </summary>
    public class OneCycDataView<T> where T : class,ICycIndex, new()
    {
        public DataView DataView { get; set; }

        public DataTable Dt { get; set; }

        public T Summy { get; set; } = new T();

        public OneCycDataView(DataTable dt)
        {
            // DataTable.Clone copies only the schema, so the per-cycle table starts empty with the
            // source's columns.
            Dt = dt.Clone();
        }

        /// <summary>
        /// 添加一行数据到dataview里面
        /// </summary>
        /// <param name="dataRow"></param>
        public void AddRow(DataRow dataRow)
        {
            Dt.ImportRow(dataRow);

            // A CYC of 0 means unset, so the first row sets the key. For cycle 0 itself the key is
            // read again on every row, which gives the same value.
            if (Summy.CYC == 0)
            {
                Summy.CYC = Convert.ToInt32(dataRow["CYC"]);
            }
        }
    }

    public static class DataTableEx
    {
        public static System.Collections.Generic.List<OneCycDataView<T>> GetOneCycDataView<T>(this DataTable dataTable) where T : class, ICycIndex, new()
        {
            var result = new System.Collections.Generic.List<OneCycDataView<T>>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dr = dataTable.Rows[i];
                int cyc = Convert.ToInt32(dr["CYC"]);


                // Rows of one cycle need not be next to each other. Rows with CYC 1, 2, 1 give two
                // groups, the first holding two rows. Groups follow the order in which each cycle
                // first appears.
                OneCycDataView<T> currDataView = result.FirstOrDefault(t => t.Summy.CYC == cyc);
                if (currDataView == null)
                {
                    currDataView = new OneCycDataView<T>(dataTable);
                    result.Add(currDataView);
                }

                currDataView.AddRow(dr);
            }
            return result;
        }


        public static void ChFinish(this OneCycDataView<TMOS_DAL.MODEL.Summy> dv, System.Collections.Generic.List<long> cpids)
        {
            // The DataView is created before the task starts, so callers can bind it at once while
            // the summary is still being filled.
            dv.DataView = dv.Dt.AsDataView();

            Task.Run(() =>
            {
                // Time is overwritten on every row, so it ends as the last row's time. An empty
                // table leaves it unchanged.
                for (int j = 0; j < dv.Dt.Rows.Count; j++)
                {
                    DataRow dr = dv.Dt.Rows[j];
                    dv.Summy.Time = Convert.ToDateTime(dr["Time"]);
                }

                dv.SetSummy(cpids);
            });
        }

        private static void SetSummy(this OneCycDataView<TMOS_DAL.MODEL.Summy> dv, System.Collections.Generic.List<long> cpids)
        {
            // Distinct ids are collected in lists checked with Contains, so the work grows with
            // the square of the row count.
            System.Collections.Generic.List<long> pts = new System.Collections.Generic.List<long>();
            System.Collections.Generic.List<long> Sts = new System.Collections.Generic.List<long>();

            for (int j = 0; j < dv.Dt.Rows.Count; j++)
            {
                DataRow dr = dv.Dt.Rows[j];
                long ptid = Convert.ToInt64(dr["PointId"]);
                long stid = Convert.ToInt64(dr["StationId"]);
                if (!pts.Contains(ptid))
                {
                    pts.Add(ptid);
                }
                if (!Sts.Contains(stid))
                {
                    Sts.Add(stid);
                }
            }

            // count is the number of rows, pCount the number of distinct points, and StationCount
            // the number of distinct stations.
            dv.Summy.count = dv.Dt.Rows.Count;
            dv.Summy.pCount = pts.Count;
            dv.Summy.StationCount = Sts.Count;

            foreach (long item in pts)
            {
                // CpCount is incremented, not assigned, so the result builds on the summary's
                // starting value.
                if (cpids.Contains(item))
                {
                    dv.Summy.CpCount++;
                }
            }

            // A point seen from more than one station counts as shared. Point 7 from stations 1
            // and 2 plus point 8 from station 1 only gives PublicPointCount 1.
            System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<long>> dic = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<long>>();
            for (int m = 0; m < dv.Dt.Rows.Count; m++)
            {
                long st = Convert.ToInt64(dv.Dt.Rows[m]["StationId"]);
                long pt = Convert.ToInt64(dv.Dt.Rows[m]["PointId"]);
                if (!dic.ContainsKey(pt))
                {
                    var newl = new System.Collections.Generic.List<long>();
                    newl.Add(st);
                    dic.Add(pt, newl);
                }
                else
                {
                    if (!dic[pt].Contains(st))
                    {
                        dic[pt].Add(st);
                    }
                }
            }
            dv.Summy.PublicPointCount = dic.Count(s => s.Value.Count > 1);
            // This notification is raised on the task's thread, not on the caller's.
            dv.Summy.RisPropertyChanged();
        }

        [Description("统计")]
        public static void OrglDataFinish(this OneCycDataView<TMOS_DAL.MODEL.Summy> dv, System.Collections.Generic.List<long> cpids)
        {
            dv.DataView = dv.Dt.AsDataView();

            Task.Run(() =>
            {
                for (int j = 0; j < dv.Dt.Rows.Count; j++)
                {
                    DataRow dr = dv.Dt.Rows[j];
                    // Same as ChFinish, except the time comes from the SEARCH_TIME column.
                    dv.Summy.Time = Convert.ToDateTime(dr["SEARCH_TIME"]);
                }

                dv.SetSummy(cpids);
            });
        }

        public static void CycDataFinish(this OneCycDataView<CycAdjSummy> dv)
        {
            dv.DataView = dv.Dt.AsDataView();

            Task.Run(() =>
            {
                for (int j = 0; j < dv.Dt.Rows.Count; j++)
                {
                    DataRow dr = dv.Dt.Rows[j];
                    double tdn = Convert.ToDouble(dr["This_dN"]);
                    double tde = Convert.ToDouble(dr["This_dE"]);
                    double tdz = Convert.ToDouble(dr["This_dZ"]);
                    double adn = Convert.ToDouble(dr["Ac_dN"]);
                    double ade = Convert.ToDouble(dr["Ac_dE"]);
                    double adz = Convert.ToDouble(dr["Ac_dZ"]);
                    // Each comparison keeps the signed value with the greatest magnitude. Values
                    // -3 then 2 leave -3, and a tie keeps the earlier value. A cycle of all zeros
                    // leaves 0.
                    if (Math.Abs(dv.Summy.MaxAcdN) < Math.Abs(adn))
                    {
                        dv.Summy.MaxAcdN = adn;
                    }
                    if (Math.Abs(dv.Summy.MaxAcdE) < Math.Abs(ade))
                    {
                        dv.Summy.MaxAcdE = ade;
                    }
                    if (Math.Abs(dv.Summy.MaxAcdZ) < Math.Abs(adz))
                    {
                        dv.Summy.MaxAcdZ = adz;
                    }
                    if (Math.Abs(dv.Summy.MaxThisdN) < Math.Abs(tdn))
                    {
                        dv.Summy.MaxThisdN = tdn;
                    }
                    if (Math.Abs(dv.Summy.MaxThisdE) < Math.Abs(tde))
                    {
                        dv.Summy.MaxThisdE = tde;
                    }
                    if (Math.Abs(dv.Summy.MaxThisdZ) < Math.Abs(tdz))
                    {
                        dv.Summy.MaxThisdZ = tdz;
                    }
                    dv.Summy.Time = Convert.ToDateTime(dr["Time"]);
                }
            });
        }
    }
}
