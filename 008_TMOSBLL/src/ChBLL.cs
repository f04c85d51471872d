/*
 * Reads per-cycle observation rows for a task into DataTables or typed lists. Search loads every
 * row of the task within a cycle range, then narrows that table in place to one point and/or one
 * station. Clone produces a copy whose numeric columns are typed int or double. List returns typed
 * rows with null text fields replaced by empty strings.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
    {
    public class ChBLL : TMOS_DAL.TMOSDbManager<Ch>, IListData<Ch>
        {
        /// <summary>
        /// The cycle range is inclusive at both ends. The point and station filters are applied one
        /// after the other, so enabling both keeps only rows that match both ids.
        /// </summary>
        public bool Search(SearchCondition searchCondition, out DataTable dt)
            {
            long taskID = searchCondition.TaskID;
            dt = null;
            if (!ExecuteDt(t => t.CYC >= searchCondition.SelectMinCyc && t.CYC <= searchCondition.SelectMaxCyc && t.TaskId == taskID, out dt))
                {
                return false;
                }

            if (searchCondition.ByPointId)
                {
                // When the cycle query produced no table, the else branch queries by point and
                // task alone, without the cycle range.
                if (dt != null)
                    {
                    // The index advances only when a row is kept, because RemoveAt shifts the
                    // following rows down. A PointId value that does not parse as an int keeps its
                    // row.
                    for (int i = 0; i < dt.Rows.Count;)
                        {
                        if (int.TryParse(dt.Rows[i]["PointId"].ToString(), out int pointId)
                            && pointId != searchCondition.PointId)
                            dt.Rows.RemoveAt(i);
                        else i++;
                        }

                    }
                else if (!ExecuteDt(t => t.PointId == searchCondition.PointId && t.TaskId == taskID, out dt))
                    {
                    return false;
                    }
                }
            if (searchCondition.ByStationId)
                {
                if (dt != null)
                    {
                    for (int i = 0; i < dt.Rows.Count;)
                        {
                        // Uses the same in-place removal as the point filter; StationId values
                        // that do not parse are kept.
                        if (int.TryParse(dt.Rows[i]["StationId"].ToString(), out int stationId)
                        && stationId != searchCondition.StationId)
                            dt.Rows.RemoveAt(i);
                        else i++;
                        }
                    }
                else if (!ExecuteDt(t => t.StationId == searchCondition.StationId && t.TaskId == taskID, out dt))
                    {
                    return false;
                    }
                }
            return true;
            }

        public ChBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
            {
            }

        /// <summary>
        /// The schema is copied and retyped while the copy is still empty, because a column's
        /// DataType can't be changed once it holds data. ImportRow then copies each source row into
        /// the retyped columns.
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

        static void SetCycTableColumnType(DataTable newdt)
            {
            // A table with no columns is left unchanged. Otherwise every named column must exist,
            // since the indexer gives null for a missing name.
            if (newdt.Columns.Count < 1) return;
            newdt.Columns[nameof(Ch.CYC)].DataType = typeof(int);
            newdt.Columns["dSdToSp"].DataType = typeof(double);
            newdt.Columns[nameof(Ch.DoubleC)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.IndexError)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.L_SD)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.R_SD)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.dSD)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.dAvgHar)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.dAvgVar)].DataType = typeof(double);
            newdt.Columns[nameof(Ch.Azimuth)].DataType = typeof(double);
            newdt.Columns["dAvgSD"].DataType = typeof(double);
            }

        public ChBLL(string db) : base(db)
            {
            }

        /// <summary>
        /// Replaces null text fields with empty strings on each row the base query returned;
        /// numeric fields are left as they are.
        /// </summary>
        private void SetPropertiesNotNull(List<Ch> list)
            {
            foreach (var item in list)
                {
                item.StationName = item.StationName ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.L_Har = item.L_Har ?? string.Empty;
                item.R_Har = item.R_Har ?? string.Empty;
                item.AvgHar = item.AvgHar ?? string.Empty;
                item.L_Var = item.L_Var ?? string.Empty;
                item.R_Var = item.R_Var ?? string.Empty;
                item.AvgVar = item.AvgVar ?? string.Empty;
                }
            }

        public override bool List(Expression<Func<Ch, bool>> wherelumbda, out List<Ch> list)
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
