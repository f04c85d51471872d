/*
 * Manages raw OriginalData records. Listing normalizes five string fields, every insert first runs
 * CulEncrypCode on each model, and bulk inserts go to the base in batches of ten. Clone copies a
 * DataTable while retyping known measurement columns: CYC becomes int, the rest become double, and
 * any column the table lacks is skipped. SelectDistinctDay and GetLastCyc look up which days and
 * which cycles hold data for a task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class OriginalDataBLL : TMOSDbManager<OriginalData>, IListData<OriginalData>
    {
        public OriginalDataBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public OriginalDataBLL(string db) : base(db) { }
        private void SetPropertiesNotNull(List<OriginalData> list)
        {
            foreach (var item in list)
            {
                item.EncrypCode = item.EncrypCode ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.POINT_HAR = item.POINT_HAR ?? string.Empty;
                item.POINT_VAR = item.POINT_VAR ?? string.Empty;
            }
        }
        public override bool List(Expression<Func<OriginalData, bool>> wherelumbda, out List<OriginalData> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// Types are changed while the copy is still empty, because a DataColumn's DataType cannot
        /// be changed once the table holds rows; only then are the source rows imported.
        /// </summary>
        public static DataTable Clone(DataTable dt)
        {
            DataTable newdt = dt.Clone();
            SetCycTableColumnType(newdt);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                newdt.ImportRow(dt.Rows[i]);
            }
            return newdt;
        }

        private static void SetCycTableColumnType(DataTable newdt)
        {
            SetDataType(newdt, "CYC", typeof(int));
            SetDataType(newdt, "Har", typeof(double));
            SetDataType(newdt, "Var", typeof(double));
            SetDataType(newdt, "SD", typeof(double));
            SetDataType(newdt, "HarAcc", typeof(double));
            SetDataType(newdt, "VarAcc", typeof(double));
            SetDataType(newdt, "SdAcc", typeof(double));
            SetDataType(newdt, "CrossIncl", typeof(double));
            SetDataType(newdt, "LenIncl", typeof(double));
            SetDataType(newdt, "N", typeof(double));
            SetDataType(newdt, "E", typeof(double));
            SetDataType(newdt, "Z", typeof(double));
            SetDataType(newdt, "dN", typeof(double));
            SetDataType(newdt, "dE", typeof(double));
            SetDataType(newdt, "dZ", typeof(double));
        }

        private static void SetDataType(DataTable newdt, string column, Type type)
        {
            if (newdt.Columns.Contains(column))
            {
                newdt.Columns[column].DataType = type;
            }
        }
        public bool SelectDistinctDay(long taskId, out List<DateTime> days)
        {
            days = new List<DateTime>();
            try
            {
                // DISTINCT over DATE(SEARCH_TIME) yields one row per calendar day that has data
                // for the task; values that do not parse as dates are skipped below.
                DataTable dt = fsql.Ado.ExecuteDataTable(string.Format(
                    @"select DISTINCT(DATE(SEARCH_TIME)) from {0} where TaskId={1}", AsTable(TableName), taskId));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (DateTime.TryParse(dt.Rows[i][0].ToString(), out DateTime day))
                    {
                        days.Add(day);
                    }

                }
                return true;
            }
            catch (Exception e)
            {
                // On failure, days is still the list created at the start, and the exception is
                // kept for the caller instead of being rethrown.
                LastException = e;
                return false;
            }

        }

        /// <summary>
        /// CulEncrypCode runs first, so whatever it sets on the model is in place when the base
        /// stores it.
        /// </summary>
        public override bool Add(OriginalData model)
        {
            model.CulEncrypCode();
            return base.Add(model);
        }

        public override bool AddRange(IEnumerable<OriginalData> list)
        {
            // The input is copied so GetRange can be used and the enumerable is read only once
            // before the codes are set.
            var olist = new List<OriginalData>(list);
            foreach (var item in olist)
            {
                item.CulEncrypCode();
            }
            int subLength = 10;

            // Example: 23 records are sent as batches at indexes 0, 10 and 20, with lengths 10, 10
            // and 3; an empty input sends nothing and returns true. A failing batch ends the call
            // with false, and batches already sent are not undone here.
            for (int i = 0; i < olist.Count; i += subLength)
            {
                int length = subLength;
                if (i + subLength > olist.Count)
                {
                    length = olist.Count - i;
                }
                List<OriginalData> subList = olist.GetRange(i, length);
                if (!base.AddRange(subList)) return false;
            }

            return true;
        }

        /// <summary>
        /// Counts the task's records one cycle at a time, downward from cyc - 1, and returns the
        /// first cycle that has any. Example: cyc 5 with data only in cycle 3 counts cycle 4, then
        /// 3, and returns 3. If no cycle from 1 up to cyc - 1 has data, the result is 0. A cyc of 1
        /// or less returns cyc - 1 without any query, and a failed Count is treated as no data.
        /// </summary>
        public int GetLastCyc(int cyc, long taskId)
        {
            int lastCyc = cyc - 1;
            while (lastCyc >= 1)
            {
                if (Count(t => t.TaskId == taskId && t.CYC == lastCyc, out long count) && count > 0)
                {
                    break;
                }
                lastCyc--;
            }
            return lastCyc;
        }
    }
}
