/*
 * Reads, writes and reorders per-cycle point records (Cyc) kept in one of several result tables,
 * choosing the table from the name of the calculation that produced the data. Every FreeSql call
 * here resolves its physical table at run time through AsTable, which combines OpenningDB with
 * TableName. TableName must therefore be set, by a constructor or the property, before any query
 * runs. Query methods return a bool and hand their results out through out parameters; on failure
 * they store the exception in LastException, which logs it and broadcasts its message. Static
 * helpers rearrange rows or Cyc lists into the order of a point group, optionally padding missing
 * points with zero-filled rows, and ListAlarmPoint compares each point's increments with the alarm
 * thresholds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;
using TMOS_DAL;
using AlveTix;
using FreeSqlEx;
using FreeSql;
using AlveTix.OtherModel;
using System.Data.SqlClient;
using System.ComponentModel;

namespace TMOS_BLL
{
    /// <summary>
    /// 周期增量表操作
    /// </summary>
    public class CycBLL : IListData<Cyc>
    {
        /// <summary>
        /// Result tables chosen by GetTableName; tb6 is also the fallback for any calculation name
        /// that is not recognised.
        /// </summary>
        public const string tb1 = "TMOS_cycquasisteady";
        public const string tb2 = "TMOS_traverseinfer";
        public const string tb3 = "TMOS_simplequasisteady";
        public const string tb4 = "TMOS_settlementfitting";
        public const string tb5 = "TMOS_sigmaquasisteady";
        public const string tb6 = "TMOS_foundationsection";



        /// <summary>
        /// 消息
        /// </summary>
        public Action<String, Object> MsgBroadCast { get; set; }

        /// <summary>
        /// Every catch block in this class assigns here, so each failure is written to the SqlError
        /// log with its stack trace and its message is passed to MsgBroadCast with this instance as
        /// sender; the setter reads value.StackTrace, so it expects a non-null exception.
        /// </summary>
        public Exception LastException
        {
            get
            { return lastException; }
            set
            {
                lastException = value;
                DBLog.WriteString("SqlError", value.StackTrace);
                MsgBroadCast?.Invoke(value.Message, this);
            }
        }
        /// <summary>
        /// 异常
        /// </summary>
        private Exception lastException;
        /// <summary>
        /// Point-group membership lookup used by CycReportOrderByTeam to fetch the members of a
        /// team in their stored order.
        /// </summary>
        private PointMemberBLL teamBLL
        {
            get; set;
        }
        /// <summary>
        /// Per-point alarm settings and named threshold sets, both read only by ListAlarmPoint.
        /// </summary>
        private PointAlarmValueBLL palarmBLL { get; set; }
        private AlarmValueBLL alarmValBLL { get; set; }

        /// <summary>
        /// fsql对象
        /// </summary>
        protected readonly IFreeSql fsql;
        /// <summary>
        /// Logical result table name that AsTable resolves against OpenningDB for each query. The
        /// constructors taking an adjustor name set it; the constructor taking only the database
        /// leaves it unassigned, so it must be set through this property first.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Database name passed to every helper BLL and to the table resolver; dBAccount holds the
        /// connection settings used for FreeSql and the SQL helper.
        /// </summary>
        string OpenningDB;
        IDBAccount dBAccount;


        /// <summary>
        /// Uses the global database account from DBSetting; the table follows the adjustor name.
        /// </summary>
        public CycBLL(string adjustorName, string OpenningDB)
        {
            this.OpenningDB = OpenningDB;
            TableName = GetTableName(adjustorName);
            teamBLL = new PointMemberBLL(OpenningDB);
            palarmBLL = new PointAlarmValueBLL(OpenningDB);
            alarmValBLL = new AlarmValueBLL(OpenningDB);
            dBAccount = DBSetting.GetSetting();
            fsql = FreeSqlHelper.GetFreeSql(OpenningDB, dBAccount);


        }

        /// <summary>
        /// Same setup as the adjustor-name constructor but without choosing a table.
        /// </summary>
        public CycBLL(string OpenningDB)
        {
            this.OpenningDB = OpenningDB;
            teamBLL = new PointMemberBLL(OpenningDB);
            palarmBLL = new PointAlarmValueBLL(OpenningDB);
            alarmValBLL = new AlarmValueBLL(OpenningDB);
            dBAccount = DBSetting.GetSetting();
            fsql = FreeSqlHelper.GetFreeSql(OpenningDB, dBAccount);


        }
        /// <summary>
        /// Uses the supplied account for FreeSql and for all three helper BLLs instead of the
        /// global setting.
        /// </summary>
        public CycBLL(string adjustorName, string OpenningDB, IDBAccount dBAccount)
        {
            this.OpenningDB = OpenningDB;
            TableName = GetTableName(adjustorName);
            teamBLL = new PointMemberBLL(OpenningDB, dBAccount);
            palarmBLL = new PointAlarmValueBLL(OpenningDB, dBAccount);
            alarmValBLL = new AlarmValueBLL(OpenningDB, dBAccount);
            fsql = FreeSqlHelper.GetFreeSql(OpenningDB, dBAccount);
            this.dBAccount = dBAccount;
        }

        /// <summary>
        /// Both overloads ignore their arguments and the entity type: the table always comes from
        /// TableName and OpenningDB through the SQL helper for the current account, so Cyc and
        /// VerCyc queries hit the same table.
        /// </summary>
        protected string AsTable(Type type, string defaultTbName)
        {
            ISqlHelper sqlHelper = SqlHelperFactory.GetSqlHelper(dBAccount);
            return sqlHelper.GetTableName(OpenningDB, TableName);
        }
        /// <summary>
        /// Single-argument form passed to the Insert, Update and Delete builders.
        /// </summary>
        protected string AsTable(string defaultTbName)
        {
            ISqlHelper sqlHelper = SqlHelperFactory.GetSqlHelper(dBAccount);
            return sqlHelper.GetTableName(OpenningDB, TableName);
        }

        /// <summary>
        /// Maps a calculation name to its result table. Example: "TraverseAdjustor" and
        /// "TraverInferCalculator" both give TMOS_traverseinfer, "AutoSplitStAdjustor" gives
        /// fmos_cycdirnet, and any unlisted name, including null, ends at TMOS_foundationsection.
        /// </summary>
        public string GetTableName(string adjustorName)
        {
            var tableName = "";
            if (adjustorName == "TMOSQuasiSteadyAdjustor")
            {
                tableName = tb1;
            }
            else if (adjustorName == "TraverInferCalculator" || adjustorName == "TraverseAdjustor")
            {
                tableName = tb2;
            }
            else if (adjustorName == "TMOSQuasiSteadyAdjustorSimple")
            {
                tableName = tb3;
            }
            else if (adjustorName == "SurfaceFittingAdjustor")
            {
                tableName = tb4;
            }
            else if (adjustorName == "TMOSQuasiSteadyAdjustorSigma")
            {
                tableName = tb5;
            }
            else
            {
                // The explicit foundation-section name and every unmatched name both return tb6;
                // only AutoSplitStAdjustor reaches the final return from this branch.
                if (adjustorName == "CalFoundationSection")
                { return tb6; }
                if (adjustorName == "AutoSplitStAdjustor")
                {
                    tableName = "fmos_cycdirnet";
                }
                else
                {
                    return tb6;
                }
            }
            return tableName;
        }

        /// <summary>
        /// Returns every row of the task whose cycle lies in the inclusive range, ordered by cycle,
        /// then narrows it to the given points. Example: minCYC 3 and maxCYC 5 keep cycles 3, 4 and
        /// 5; with no PointIds all points are kept.
        /// </summary>
        public bool ListRange(int minCYC, int maxCYC, long TaskID, out DataTable dt, params long[] PointIds)
        {
            try
            {
                dt = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(c => c.CYC >= minCYC && c.CYC <= maxCYC && c.TaskId == TaskID).OrderBy(t => t.CYC).ToDataTable();

                // The column reordering inside FiltPoints needs POINT_NAME and Time columns; if
                // either is missing the exception lands in the catch below and an empty table is
                // returned.
                FiltPoints(dt, PointIds);
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
                dt = new DataTable();
                return false;
            }
        }
        public bool AddRange(IEnumerable<Cyc> list)
        {
            // The encryption code is computed for each item before the insert, and this happens
            // even if the insert then fails. The input is read once, so the coded items are the ones inserted.
            list = list.ToList();
            foreach (Cyc item in list)
            {
                item.CulEncrypCode();
            }
            try
            {
                // The affected-row count is not checked, so true means only that no exception
                // occurred.
                fsql.Insert(list).AsTable(AsTable).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }
        /// <summary>
        /// Takes the first row matching the filter. No match gives a null model and false without
        /// touching LastException, while a query error also gives false but records the exception.
        /// </summary>
        public bool GetModel(System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out Cyc model)
        {
            try
            {
                model = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).First();

                return model != null;
            }
            catch (Exception e)
            {
                model = null;
                LastException = e;
                return false;
            }
        }


        /// <summary>
        /// 根据周期排序
        /// </summary>
        /// <param name="where"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        [Description("自动根据周期排序")]
        public bool ExecuteDt(System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out DataTable dt)
        {
            try
            {
                // A null filter selects the whole table; either way rows come back ordered by
                // cycle.
                if (where != null)
                    dt = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).OrderBy(c => c.CYC).ToDataTable();
                else
                    dt = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).OrderBy(c => c.CYC).ToDataTable();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                dt = new DataTable();
                return false;
            }
        }
        /// <summary>
        /// Same as ExecuteDt but maps rows to VerCyc; the table is still resolved from TableName,
        /// not from the VerCyc type.
        /// </summary>
        public bool ExecuteVerDt(System.Linq.Expressions.Expression<Func<VerCyc, bool>> where, out DataTable dt)
        {
            try
            {
                if (where != null)
                    dt = fsql.Select<VerCyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).OrderBy(c => c.CYC).ToDataTable();
                else
                    dt = fsql.Select<VerCyc>().AsTable(new Func<Type, string, string>(AsTable)).OrderBy(c => c.CYC).ToDataTable();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                dt = new DataTable();
                return false;
            }
        }
        /// <summary>
        /// Removes in place every row whose PointId is not listed, then moves POINT_NAME to the
        /// first column and Time to the last. An empty id array keeps all rows.
        /// </summary>
        private static void FiltPoints(DataTable dt, long[] PointIds)
        {
            if (PointIds.Length > 0)
            {
                // The index advances only when a row is kept, because RemoveAt shifts later rows
                // down. Example: ids {2} and PointIds 1, 2, 1 remove row 0, keep the row that
                // moved to index 0, then remove the last, leaving one row.
                for (int i = 0; i < dt.Rows.Count;)
                {
                    if (!PointIds.Contains(Convert.ToInt64(dt.Rows[i]["PointId"])))
                        dt.Rows.RemoveAt(i);
                    else i++;
                }
            }
            // Reordering is skipped when no rows are left, so an empty result keeps its query
            // column order.
            if (dt.Rows.Count > 0)
            {
                dt.Columns["POINT_NAME"].SetOrdinal(0);
                dt.Columns["Time"].SetOrdinal(dt.Columns.Count - 1);

            }
        }

        /// <summary>
        /// 周期列表按点组顺序
        /// </summary>
        /// <returns></returns>
        public bool ListCycOrderByTeam(int CYC, long Team, long taskId, out DataTable dt, bool removeRepeatPoint = true)
        {
            try
            {
                // All rows of one cycle and task; the group ordering below decides the final point
                // order.
                dt = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(c => c.CYC == CYC && c.TaskId == taskId).OrderBy(c => c.CYC).ToDataTable();
                // A Team of zero or less skips ordering. If the team lookup itself fails, false is
                // returned even though dt already holds the loaded rows; a team that does not
                // exist leaves the rows in query order.
                if (Team > 0)
                {
                    if (!new TeamBLL(OpenningDB).Exists(t => t.ID == Team, out bool exist))
                    {

                        return false;
                    }
                    else
                    {
                        if (exist)
                        {
                            // Rows of points outside the team are dropped here, because
                            // CycReportOrderByTeam does not append unlisted points.
                            dt = CycReportOrderByTeam(dt, Team);
                        }
                    }
                }
                // Keeps only the first row for each point name in the current order. Example:
                // names A, B, A, C become A, B, C; the list lookup makes this quadratic in the row
                // count.
                if (removeRepeatPoint)
                {
                    List<string> pointCache = new List<string>();
                    for (int i = 0; i < dt.Rows.Count;)
                    {
                        string tmp = dt.Rows[i]["POINT_NAME"].ToString();
                        if (pointCache.Contains(tmp))
                        {
                            dt.Rows.RemoveAt(i);
                            continue;
                        }
                        else
                        {
                            pointCache.Add(tmp);
                        }
                        i++;
                    }

                }
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                dt = new DataTable();
                return false;
            }
        }

        /// <summary>
        /// Orders cycle rows by the team's member list; an empty table or a failed member lookup
        /// returns the rows unchanged.
        /// </summary>
        private DataTable CycReportOrderByTeam(DataTable dt, long Team)
        {
            if (dt.Rows.Count < 1)
            {

                return dt;
            }

            DataTable teams = null;
            // The order in which the point-member query returns members becomes the row order.
            if (!teamBLL.ExecuteDt(t => t.TeamId == Team, out teams))
            {
                return dt;
            }
            return OrderByTeam(dt, teams);

        }
        /// <summary>
        /// Arranges per-point row groups in team order, then appends the groups of points not in
        /// the team. Matched keys are removed from the caller's dictionary, so afterwards it holds
        /// only the unlisted points.
        /// </summary>
        public static List<List<DataRow>> OrderByTeam(Dictionary<long, List<DataRow>> dt, DataTable teams)
        {
            List<List<DataRow>> newdt = new List<List<DataRow>>(dt.Count);
            for (int i = 0; i < teams.Rows.Count; i++)
            {
                long pointid = Convert.ToInt64(teams.Rows[i]["PointId"]);
                if (dt.ContainsKey(pointid))
                {
                    newdt.Add(dt[pointid]);
                    // Removing the key means a PointId repeated in teams places its group only
                    // once, and only unlisted groups remain for the tail.
                    dt.Remove(pointid);
                }
            }
            newdt.AddRange(dt.Values);
            return newdt;
        }
        /// <summary>
        /// Builds a new table with one row per team member that has data, in team order, taking the
        /// first row found for each PointId. Example: teams 5, 3, 9 and dt PointIds 3, 5, 3 give
        /// orderer {1, 0, -1}, so rows 1 then 0; with appendUnOderPointInTail the unmatched row 2
        /// follows. An empty team list returns dt itself.
        /// </summary>
        public static DataTable OrderByTeam(DataTable dt, DataTable teams, bool appendUnOderPointInTail = false)
        {
            if (teams.Rows.Count < 1)
            {
                return dt;
            }
            List<long> pointIds = new List<long>();
            for (int i = 0; i < teams.Rows.Count; i++)
            {
                pointIds.Add(Convert.ToInt64(teams.Rows[i]["PointId"]));

            }
            // orderer[i] is the index in dt of the first row for the i-th team member, or -1 when
            // that member has no row.
            int[] orderer = new int[pointIds.Count];
            for (int i = 0; i < pointIds.Count; i++)
            {
                orderer[i] = -1;
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    if (pointIds[i] == Convert.ToInt64(dt.Rows[j]["PointId"]))
                    {
                        orderer[i] = j;
                        break;
                    }
                }
            }
            // Clone copies only the schema; column types are changed before any ImportRow because
            // a DataColumn's type cannot change once the table holds rows.
            DataTable newdt = dt.Clone();
            SetCycTableColumnType(newdt);

            foreach (int seq in orderer)
            {
                // Members without data are skipped, so they leave no gap in the result.
                if (seq != -1)
                    newdt.ImportRow(dt.Rows[seq]);
            }

            //2023年8月30日 添加未记录的点，因为可能增加了新点造成的问题
            if (appendUnOderPointInTail)
            {
                // Adds, in their dt order, every row not already picked for a team member,
                // including later rows of a PointId that was picked.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (!orderer.Contains(i))
                        newdt.ImportRow(dt.Rows[i]);

                }
            }
            return newdt;
        }

        /// <summary>
        /// 点组排序，没有数据的可选择是否留空行。这里不进行点名替换，替换的设置为了点组中pid = -1的点，找到对应的数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="teams"></param>
        /// <param name="retainEmptyRow"></param>
        /// <returns></returns>
        [Description("点组排序，没有数据的可选择是否留空行。这里不进行点名替换，替换的设置为了点组中pid = -1的点，找到对应的数据")]
        public static DataTable EmptableOrderByTeam(DataTable dt, DataTable teams, bool retainEmptyRow, IEnumerable<BasePointNameResetSetting> pointNameResetSettings)
        {
            // Returns dt itself when empty. Otherwise the result follows teams exactly: for each
            // team entry the matched data row, a zero-filled placeholder when retainEmptyRow is
            // set, or nothing; data rows of points outside the team are left out.
            if (dt.Rows.Count == 0)
            {
                return dt;
            }

            // Cycle number for placeholder rows: the first positive CYC in dt, or the last row's
            // CYC if none is positive. Example: CYC values 0, 0, 7 give 7.
            int cyc = 0; for (int c = 0; c < dt.Rows.Count; c++)
            {
                cyc = Convert.ToInt32(dt.Rows[c]["CYC"]); if (cyc > 0)
                    break;
            }


            DataTable newdt = dt.Clone();

            for (int j = 0; j < teams.Rows.Count; j++)
            {
                long tPid = Convert.ToInt64(teams.Rows[j]["PointId"]);
                string tpname = teams.Rows[j]["POINT_NAME"].ToString();
                DataRow newRow = null;
                // An entry with PointId -1 is matched by name: the reset setting whose
                // TargetPointName equals the team name supplies a SourcePointName, and the first
                // data row with that name is used, keeping its own POINT_NAME. Without a matching
                // setting the entry counts as missing.
                if (tPid == -1)
                {
                    var cnvt1 = pointNameResetSettings.FirstOrDefault(t => t.TargetPointName == tpname);
                    if (cnvt1 != null)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (cnvt1.SourcePointName == dt.Rows[i]["POINT_NAME"].ToString())
                            {
                                newRow = dt.Rows[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Other entries take the first data row with the same PointId.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (tPid == Convert.ToInt64(dt.Rows[i]["PointId"]))
                        {
                            newRow = dt.Rows[i];
                            break;
                        }
                    }
                }

                if (newRow != null)
                    newdt.ImportRow(newRow);
                else
                {
                    if (retainEmptyRow)
                    {
                        // Placeholder row: coordinates and all increments are zero, StationId and
                        // ID are -1, Time is the current time. Every column assigned here must
                        // exist in dt, otherwise the assignment throws out of this method.
                        var addedRow = newdt.Rows.Add();
                        addedRow["PointId"] = tPid;
                        addedRow["POINT_NAME"] = tpname;
                        addedRow["CYC"] = cyc;
                        addedRow["StationId"] = -1;
                        addedRow["N"] = 0;
                        addedRow["E"] = 0;
                        addedRow["Z"] = 0;
                        addedRow["ID"] = -1;
                        addedRow["Ac_dN"] = 0;
                        addedRow["Ac_dE"] = 0;
                        addedRow["Ac_dZ"] = 0;
                        addedRow["This_dN"] = 0;
                        addedRow["This_dE"] = 0;
                        addedRow["This_dZ"] = 0;
                        addedRow["Ac_dNspd"] = 0;
                        addedRow["Ac_dEspd"] = 0;
                        addedRow["Ac_dZspd"] = 0;
                        addedRow["This_dNspd"] = 0;
                        addedRow["This_dEspd"] = 0;
                        addedRow["This_dZspd"] = 0;
                        addedRow["Ac_dAvgHar"] = 0;
                        addedRow["Ac_dAvgVar"] = 0;
                        addedRow["Ac_dAvgSd"] = 0;
                        addedRow["This_dAvgHar"] = 0;
                        addedRow["This_dAvgVar"] = 0;
                        addedRow["This_dAvgSd"] = 0;
                        addedRow["Time"] = DateTime.Now;
                        addedRow["IsAcQsControlPoint"] = 0;
                    }
                    else continue;
                }
            }





            return newdt;
        }
        /// <summary>
        /// List counterpart of the DataTable overload with the same cycle choice, matching and
        /// placeholder rules; matched items are the same Cyc instances held in dt, and placeholders
        /// leave ID at its default.
        /// </summary>
        public static List<Cyc> EmptableOrderByTeam(List<Cyc> dt, List<PointMember> teams, bool retainEmptyRow, IEnumerable<BasePointNameResetSetting> pointNameResetSettings)
        {
            if (dt.Count == 0)
            {
                return dt;
            }

            int cyc = 0; for (int c = 0; c < dt.Count; c++)
            {
                cyc = Convert.ToInt32(dt[c].CYC); if (cyc > 0)
                    break;
            }


            List<Cyc> newdt = new List<Cyc>();
            for (int j = 0; j < teams.Count; j++)
            {
                long tPid = Convert.ToInt64(teams[j].PointId);
                string tpname = teams[j].POINT_NAME;
                Cyc newRow = null;
                if (tPid == -1)
                {
                    var cnvt1 = pointNameResetSettings.FirstOrDefault(t => t.TargetPointName == tpname);
                    if (cnvt1 != null)
                    {
                        for (int i = 0; i < dt.Count; i++)
                        {
                            if (cnvt1.SourcePointName == dt[i].POINT_NAME.ToString())
                            {
                                newRow = dt[i];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < dt.Count; i++)
                    {
                        if (tPid == Convert.ToInt64(dt[i].PointId))
                        {
                            newRow = dt[i];
                            break;
                        }
                    }
                }

                // Entries without data are either padded with a new Cyc or skipped, so the result
                // length equals the team count only when retainEmptyRow is set.
                if (newRow != null)
                    newdt.Add(newRow);
                else
                {
                    if (retainEmptyRow)
                    {
                        var addedRow = new Cyc();
                        addedRow.PointId = tPid;
                        addedRow.POINT_NAME = tpname;
                        addedRow.CYC = cyc;
                        addedRow.StationId = -1;
                        addedRow.N = 0;
                        addedRow.E = 0;
                        addedRow.Z = 0;
                        addedRow.Ac_dN = 0;
                        addedRow.Ac_dE = 0;
                        addedRow.Ac_dZ = 0;
                        addedRow.This_dN = 0;
                        addedRow.This_dE = 0;
                        addedRow.This_dZ = 0;
                        addedRow.Ac_dNspd = 0;
                        addedRow.Ac_dEspd = 0;
                        addedRow.Ac_dZspd = 0;
                        addedRow.This_dNspd = 0;
                        addedRow.This_dEspd = 0;
                        addedRow.This_dZspd = 0;
                        addedRow.Ac_dAvgHar = 0;
                        addedRow.Ac_dAvgVar = 0;
                        addedRow.Ac_dAvgSd = 0;
                        addedRow.This_dAvgHar = 0;
                        addedRow.This_dAvgVar = 0;
                        addedRow.This_dAvgSd = 0;
                        addedRow.Time = DateTime.Now;
                        addedRow.IsAcQsControlPoint = false;

                        newdt.Add(addedRow);
                    }
                    else continue;
                }
            }





            return newdt;
        }

        /// <summary>
        /// Forces coordinate, increment and speed columns to double on an empty cloned table;
        /// columns not present are skipped and all others keep the source types. A table without
        /// columns is left alone.
        /// </summary>
        private static void SetCycTableColumnType(DataTable newdt)
        {
            if (newdt.Columns.Count < 1)
            {
                return;
            }
            SetColumnDateType(newdt, "N", typeof(double));
            SetColumnDateType(newdt, "E", typeof(double));
            SetColumnDateType(newdt, "Z", typeof(double));

            SetColumnDateType(newdt, "This_dN", typeof(double));
            SetColumnDateType(newdt, "This_dE", typeof(double));
            SetColumnDateType(newdt, "This_dZ", typeof(double));

            SetColumnDateType(newdt, "Ac_dE", typeof(double));
            SetColumnDateType(newdt, "Ac_dZ", typeof(double));
            SetColumnDateType(newdt, "Ac_dN", typeof(double));

            SetColumnDateType(newdt, "This_dNspd", typeof(double));
            SetColumnDateType(newdt, "This_dEspd", typeof(double));
            SetColumnDateType(newdt, "This_dZspd", typeof(double));

            SetColumnDateType(newdt, "Ac_dNspd", typeof(double));
            SetColumnDateType(newdt, "Ac_dEspd", typeof(double));
            SetColumnDateType(newdt, "Ac_dZspd", typeof(double));

        }

        /// <summary>
        /// Changes the type only if the column exists; callers invoke it while the table has no
        /// rows.
        /// </summary>
        private static void SetColumnDateType(DataTable dt, string Column, Type type)
        {
            if (dt.Columns.Contains(Column))
            {
                dt.Columns[Column].DataType = type;
            }
        }

        /// <summary>
        /// 选出警告项目
        /// </summary>
        /// <param name="dt">周期列表</param>
        /// <param name="leval"></param>
        /// <returns></returns>
        public bool ListAlarmPoint(DataTable dt, AlarmLeval leval, long taskId, out DataTable dtNew)
        {

            // Returns in dtNew the rows of dt whose absolute current or accumulated N, E or Z
            // increment exceeds the threshold set for the requested level. Example: This_dN -3.2
            // against This_rN 3 gives 3.2 > 3, so the row is taken. dtNew stays null when either
            // alarm table cannot be read.
            string alarmName = AlarmLevalCnvt(leval);
            dtNew = null;
            // Loads all named threshold sets, then the per-point alarm settings of this task.
            if (!alarmValBLL.ExecuteDt(null, out DataTable aldalarDt))
            {
                return false;
            }
            if (!palarmBLL.ExecuteDt(p => p.TaskId == taskId, out DataTable pAlarms))
            {
                return false;
            }
            // removeRows collects the rows that exceed a threshold; they are what dtNew receives.
            List<DataRow> removeRows = new List<DataRow>();
            for (int i = 0; i < pAlarms.Rows.Count; i++)
            {

                // The level column holds the name of a threshold set; points with no name at this
                // level are not checked.
                string trueAla = pAlarms.Rows[i][alarmName].ToString();
                if (string.IsNullOrEmpty(trueAla))
                    continue;
                for (int j = 0; j < aldalarDt.Rows.Count; j++)
                {
                    // Threshold sets are matched by name, and only the first set with this name is
                    // used because of the break after the inner loop.
                    if (aldalarDt.Rows[j]["ALarmValueName"].ToString() != trueAla)
                        continue;
                    for (int k = 0; k < dt.Rows.Count; k++)
                    {
                        // Data rows are tied to alarm settings by POINT_NAME, not PointId; a point
                        // listed in several alarm settings can be collected more than once.
                        if (dt.Rows[k]["POINT_NAME"].ToString() != pAlarms.Rows[i]["POINT_NAME"].ToString())
                            continue;
                        if (
                            Math.Abs(Convert.ToDouble(dt.Rows[k]["This_dN"])) > Convert.ToDouble(aldalarDt.Rows[j]["This_rN"]) ||
                            Math.Abs(Convert.ToDouble(dt.Rows[k]["This_dE"])) > Convert.ToDouble(aldalarDt.Rows[j]["This_rE"]) ||
                            Math.Abs(Convert.ToDouble(dt.Rows[k]["This_dZ"])) > Convert.ToDouble(aldalarDt.Rows[j]["This_rZ"]) ||
                            Math.Abs(Convert.ToDouble(dt.Rows[k]["Ac_dN"])) > Convert.ToDouble(aldalarDt.Rows[j]["Ac_rN"]) ||
                            Math.Abs(Convert.ToDouble(dt.Rows[k]["Ac_dE"])) > Convert.ToDouble(aldalarDt.Rows[j]["Ac_rE"]) ||
                            Math.Abs(Convert.ToDouble(dt.Rows[k]["Ac_dZ"])) > Convert.ToDouble(aldalarDt.Rows[j]["Ac_rZ"])
                            )
                            removeRows.Add(dt.Rows[k]);

                    }
                    break;
                }

            }
            // The result has dt's schema and copies of the collected rows; dt itself is not
            // modified.
            dtNew = dt.Clone();
            foreach (var item in removeRows)
            {
                dtNew.ImportRow(item);
            }
            return true;
        }
        /// <summary>
        /// Maps the level to the alarm-settings column holding its threshold-set name; any value
        /// other than First or Second, including Thrid, gives ThirdAlarmName.
        /// </summary>
        private string AlarmLevalCnvt(AlarmLeval leval)
        {


            string alarmName = "ThirdAlarmName";
            switch (leval)
            {
                case AlarmLeval.First:
                    alarmName = "FirstAlarmName";
                    break;
                case AlarmLeval.Second:
                    alarmName = "SecondAlarmName";
                    break;
                case AlarmLeval.Thrid:
                    alarmName = "ThirdAlarmName";
                    break;
                default:
                    alarmName = "ThirdAlarmName";
                    break;
            }
            return alarmName;
        }


        /// <summary>
        /// Projects the chosen member of each matching row; on failure list is empty rather than
        /// null.
        /// </summary>
        public bool Select<TMember>(System.Linq.Expressions.Expression<Func<Cyc, TMember>> column, System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out List<TMember> list)
        {
            try
            {
                list = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).ToList(column);
                return true;
            }
            catch (Exception e)
            {
                list = new List<TMember>();
                LastException = e;
                return false;
            }
        }
        /// <summary>
        /// Applies the columnOpera set expression to matching rows and returns true whenever no
        /// exception occurs, even when no row matched.
        /// </summary>
        public bool Update<TMember>(System.Linq.Expressions.Expression<Func<Cyc, TMember>> column, System.Linq.Expressions.Expression<Func<Cyc, TMember>> columnOpera, System.Linq.Expressions.Expression<Func<Cyc, bool>> where)
        {
            try
            {
                fsql.Update<Cyc>().AsTable(AsTable).Where(where).Set(columnOpera).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }
        /// <summary>
        /// Sets one column to a fixed value; true only if at least one row changed, so a filter
        /// matching nothing gives false without recording an exception.
        /// </summary>
        public virtual bool Update<TMember>(System.Linq.Expressions.Expression<Func<Cyc, TMember>> column, TMember value, System.Linq.Expressions.Expression<Func<Cyc, bool>> where)
        {
            try
            {
                return fsql.Update<Cyc>().AsTable(AsTable).Where(where).Set(column, value).ExecuteAffrows() > 0;

            }
            catch (Exception e) { LastException = e; return false; }
        }

        /// <summary>
        /// True only when at least one row was deleted; no match gives false with LastException
        /// unchanged.
        /// </summary>
        public bool Delete(System.Linq.Expressions.Expression<Func<Cyc, bool>> where)
        {
            try
            {
                return fsql.Delete<Cyc>().AsTable(AsTable).Where(where).ExecuteAffrows() > 0;
            }
            catch (Exception e) { LastException = e; return false; }
        }



        /// <summary>
        /// Counts matches instead of fetching rows; false means either no match or a failed query,
        /// and only the latter is recorded in LastException.
        /// </summary>
        public bool Exists(System.Linq.Expressions.Expression<Func<Cyc, bool>> where)
        {
            try
            {

                return fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).Count() > 0;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// count is -1 when the query fails, so callers can tell failure from an empty result.
        /// </summary>
        public bool Count(System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out long count)
        {
            try
            {

                count = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).Count();
                return true;
            }
            catch (Exception e)
            {
                count = -1;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// On failure value is the type's default, which looks like a real result, so the return
        /// value must be checked.
        /// </summary>
        public bool Max<TMember>(System.Linq.Expressions.Expression<Func<Cyc, TMember>> column, System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out TMember value)
        {
            try
            {
                value = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).Max(column);
                return true;
            }
            catch (Exception e)
            {
                value = default(TMember);
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// Mirrors Max, returning the smallest value of the column.
        /// </summary>
        public bool Min<TMember>(System.Linq.Expressions.Expression<Func<Cyc, TMember>> column, System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out TMember value)
        {
            try
            {
                value = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).Min(column);
                return true;
            }
            catch (Exception e)
            {
                value = default(TMember);
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// Null string members of the returned items are replaced by empty strings before
        /// returning.
        /// </summary>
        public bool List(System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out List<Cyc> list)
        {
            try
            {
                list = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).ToList();
                SetPropertiesNotNull(list);
                return true;
            }
            catch (Exception e)
            {
                list = new List<Cyc>();
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// Picks the BaseKey that occurs most often among the bindings and loads every row of that
        /// cycle for the task of the first binding. Example: keys 3, 3, 5 load cycle 3. On equal
        /// counts the key seen first wins, since GroupBy keeps first-occurrence order and
        /// OrderByDescending is stable. A non-numeric winner gives an empty list.
        /// </summary>
        public List<Cyc> FindMostLikelyBaseCyc(List<AccVarBaseInfo> cycBindingBaseKeys)
        {
            List<Cyc> list = new List<Cyc>();
            if (cycBindingBaseKeys.Count < 1)
            {
                return list;
            }

            var taskId = cycBindingBaseKeys[0].TaskId;
            // First cannot fail here because the list holds at least one entry.
            var maxkey = cycBindingBaseKeys.GroupBy(c => c.BaseKey).OrderByDescending(c => c.Count()).First().Key;

            if (int.TryParse(maxkey, out int mostBaseCyc))
            {
                // If the query fails, List assigns an empty list, so the result is empty rather
                // than null.
                List(t => t.TaskId == taskId && t.CYC == mostBaseCyc, out list);
            }
            return list;

        }

        /// <summary>
        /// Like FindMostLikelyBaseCyc but only over bindings with InheritAc set, trying keys from
        /// most to least frequent and skipping -1 and non-numeric keys. Example: -1 four times and
        /// 7 twice load cycle 7. Only the first usable key is loaded.
        /// </summary>
        public List<Cyc> FindMostLikelyInheritCycs(List<AccVarBaseInfo> cycBindingBaseKeys)
        {
            List<Cyc> list = new List<Cyc>();
            if (cycBindingBaseKeys.Count < 1)
            {
                return list;
            }

            var taskId = cycBindingBaseKeys[0].TaskId;
            var maxkeys = cycBindingBaseKeys.Where(c => c.InheritAc).GroupBy(c => c.BaseKey).OrderByDescending(c => c.Count()).Select(s => s.Key);

            foreach (var item in maxkeys)
            {
                if (int.TryParse(item, out int mostInheritCyc))
                {
                    if (mostInheritCyc == -1)
                    {
                        continue;
                    }
                    List(t => t.TaskId == taskId && t.CYC == mostInheritCyc, out list);
                    break;
                }
            }
            return list;
        }

        /// <summary>
        /// Collects, for the given points, the stored row of each binding's base cycle. Bindings
        /// with a non-numeric BaseKey or with no stored row are skipped, and a failed binding
        /// lookup gives an empty list.
        /// </summary>
        public List<Cyc> GetBaseCycData(long taskId, int currentCyc, List<PointId> pids)
        {
            // The binding BLL reports through the MsgBroadCast handler this instance holds at this
            // moment.
            var cycBaseKeyBLL = new CycBindingBaseKeyBLL(OpenningDB) { MsgBroadCast = this.MsgBroadCast };
            List<Cyc> cycDatas = new List<Cyc>();
            if (cycBaseKeyBLL.ListALL(currentCyc, taskId, pids, out List<CycBindingBaseKey> cycBindingBaseKeys))
            {
                foreach (var key in cycBindingBaseKeys)
                {
                    if (int.TryParse(key.BaseKey, out int cyc) && GetModel(c => c.CYC == cyc && c.TaskId == taskId && c.PointId == key.PointId, out Cyc cycData))
                    {
                        cycDatas.Add(cycData);
                    }
                }
            }
            return cycDatas;
        }

        /// <summary>
        /// Keys are PointId values; each group keeps its rows in table order. The capacities of 300
        /// and 100 are only initial sizes.
        /// </summary>
        public static Dictionary<long, List<DataRow>> GroupByPointName(DataTable dt)
        {
            Dictionary<long, List<DataRow>> dic = new Dictionary<long, List<DataRow>>(300);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                var time = Convert.ToInt64(dr["PointId"]);
                List<DataRow> drs;
                if (!dic.ContainsKey(time))
                {
                    drs = new List<DataRow>(100);
                    dic.Add(time, drs);
                }
                else
                {
                    drs = dic[time];
                }
                drs.Add(dr);
            }
            return dic;
        }

        /// <summary>
        /// Runs the delete and the insert inside one FreeSql transaction, so they commit together
        /// and an exception in either rolls both back before reaching the catch. Unlike AddRange,
        /// the items are inserted without computing their encryption code.
        /// </summary>
        public bool AddRangeAfterDelete(System.Collections.Generic.IEnumerable<Cyc> newData, System.Linq.Expressions.Expression<Func<Cyc, bool>> deleteWhere)
        {
            try
            {
                fsql.Transaction(() =>
                {
                    fsql.Delete<Cyc>().AsTable(AsTable).Where(deleteWhere).ExecuteAffrows();
                    fsql.Insert(newData).AsTable(AsTable).ExecuteAffrows();
                });
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;

            }
        }

        /// <summary>
        /// Sums the column over matching rows as a decimal; value is 0 on failure.
        /// </summary>
        public bool Sum<TMember>(System.Linq.Expressions.Expression<Func<Cyc, TMember>> column, System.Linq.Expressions.Expression<Func<Cyc, bool>> where, out decimal value)
        {
            try
            {

                value = fsql.Select<Cyc>().AsTable(new Func<Type, string, string>(AsTable)).Where(where).Sum(column);
                return true;
            }
            catch (Exception e)
            {
                value = default(decimal);
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// Replaces null string members with empty strings so consumers of List can use them
        /// without null checks; other members stay as loaded.
        /// </summary>
        void SetPropertiesNotNull(List<Cyc> list)
        {
            foreach (var item in list)
            {
                item.AvgHar = item.AvgHar ?? string.Empty;
                item.CorrectAzimuth = item.CorrectAzimuth ?? string.Empty;
                item.AvgVar = item.AvgVar ?? string.Empty;
                item.EncrypCode = item.EncrypCode ?? string.Empty;
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.StationName = item.StationName ?? string.Empty;
            }
        }
    }

}
