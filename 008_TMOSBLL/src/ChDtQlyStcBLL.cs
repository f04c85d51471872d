/*
 * Reads per-cycle quality statistics rows for a task. Clone gives a DataTable copy in which the
 * cycle column is int and the difference and measurement columns are double. List returns typed
 * rows with null point and station names replaced by empty strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ChDtQlyStcBLL : TMOS_DAL.TMOSDbManager<ChDtQlyStc>
    {
        /// <summary>
        /// Copies the schema, retypes the empty copy, then imports every row. Retyping must come
        /// before the import, because column types can't be changed once data is present.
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

        /// <summary>
        /// There is no guard for an empty table here: every named column must exist in newdt, or
        /// the indexer yields null and setting its type fails.
        /// </summary>
        static void SetCycTableColumnType(DataTable newdt)
        {
            newdt.Columns[nameof(ChDtQlyStc.CYC)].DataType = typeof(int);
            newdt.Columns["Max2cDiff"].DataType = typeof(double);
            newdt.Columns["MaxIndexErrorDiff"].DataType = typeof(double);
            newdt.Columns["MaxSdDiff"].DataType = typeof(double);
            newdt.Columns["MaxRegZeroDiff"].DataType = typeof(double);
            newdt.Columns[nameof(Ch.R_SD)].DataType = typeof(double);
            newdt.Columns["dSD"].DataType = typeof(double);
            newdt.Columns[nameof(Ch.dAvgHar)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.dAvgVar)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.Azimuth)].DataType = typeof(double);
        }

        public ChDtQlyStcBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public ChDtQlyStcBLL(string db) : base(db)
        {
        }

        private void SetPropertiesNotNull(List<ChDtQlyStc> list)
        {
            foreach (var item in list)
            {
                // Only the two name fields are filled; all other fields keep the values the base
                // query returned.
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
            }
        }

        public override bool List(Expression<Func<ChDtQlyStc, bool>> wherelumbda, out List<ChDtQlyStc> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
                return false;
        }
    }
}
