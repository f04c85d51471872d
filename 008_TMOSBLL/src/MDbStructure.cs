/*
 * Runs one fixed, hand-ordered list of data tables through five whole-database operations: syncing
 * table structure, exporting every table to CSV, importing them back, checking tables, and
 * checking them again with an abort rule. Each operation walks nearly the same model types in
 * nearly the same order. Each also reports progress through an optional callback, as pairs whose
 * second value is mostly 118, then 120, followed by a closing (1, 1). Structure stops at the first
 * failed sync, CheckTable keeps going and returns the last error it saw, and Repair stops only on
 * a connection-limit exception. CheckTable remembers database names in a static list, and Repair
 * publishes its abort reason through the static LastException property.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;

namespace TMOS_BLL
{
    /// <summary>
    /// 数据库结构管理器
    /// </summary>
    public static class MDbStructure
    {
        /// <summary>
        /// 最近的错误
        /// </summary>
        public static Exception LastException { get; set; }

        #region///数据库结构管理

        /// <summary>
        /// 构造数据库结构(在新建一个数据库时才需要调用)
        /// </summary>
        /// <param name="db">数据库名称</param>
        /// <param name="account">数据库账户</param>
        /// <param name="process">数据处理传递函数</param>
        /// <returns>是否成功</returns>
        public static bool Structure(string db, AlveTix.IDBAccount account, Action<int, int> process)
        {
            // Starts true but is overwritten by the first sync below before it is ever read. Every
            // later step overwrites it again, so it only ever holds the outcome of the most
            // recently synced table.
            bool success = true;

            // The callback is optional; the null-conditional call skips it when no handler is
            // passed. Read as a fraction, this first report is 4 of 118, about 3.4 percent. The
            // first value grows unevenly from here, so a handler should not assume one unit per
            // table.
            process?.Invoke(4, 118);
            // The first table to be synced. The bool returned by SyncStructure is the only failure
            // signal this method looks at, and it is not tested until after the next progress
            // report has already gone out.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.AccVarAppendConst>(db, account);

            // Progress is reported before the previous table's result is tested. A handler
            // therefore sees 5 of 118 even when the AccVarAppendConst sync just failed and the
            // method is about to return false.
            process?.Invoke(5, 118);
            // An early return leaves every table after the failed one unsynced, and nothing in
            // this method undoes the tables already synced. Structure does not assign
            // LastException, so a false result carries no reason from this class.
            if (!success)
                return false;
            // Each later step repeats the same three-part shape: report progress, return false if
            // the previous sync failed, then sync the next type. Inserting a new table means
            // adding all three parts in that order and picking a first value between its
            // neighbours.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.AdjustorArgs>(db, account);

            process?.Invoke(6, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ApiSmsPowerCtrlParmeter>(db, account);

            // The jump from 6 to 8 skips a value; 8 of 118 is about 6.8 percent. Gaps like this
            // one, and the larger ones further down, make the reported position move unevenly from
            // table to table.
            process?.Invoke(8, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TMOSAppendConstrain>(db, account);

            process?.Invoke(11, 118);
            // The success tested here belongs to TMOSAppendConstrain, the type synced one step
            // earlier. No test ever looks at the type named on the following line before it runs.
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting>(db, account);

            // From 11 to 17, the reported fraction moves from about 9.3 to 14.4 percent in a
            // single step, the largest early jump in this sequence.
            process?.Invoke(17, 118);
            if (!success)
                return false;
            // TMOSCenteringCorr is synced after the report of 17. The next report, 20, skips 18
            // and 19.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TMOSCenteringCorr>(db, account);

            process?.Invoke(20, 118);
            if (!success)
                return false;
            // Unlike BackUpToCsv, ReductFromCsv and CheckTable, this sequence has no ChRe step
            // before Ch, so this method never syncs ChRe. The value 19 that the other methods give
            // to ChRe goes unused here.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.Ch>(db, account);

            process?.Invoke(21, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ChDtQlyStc>(db, account);

            process?.Invoke(22, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ConvergenceMate>(db, account);

            process?.Invoke(23, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.CpCyc>(db, account);

            process?.Invoke(24, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.CycBindingBaseKey>(db, account);

            process?.Invoke(25, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.CycDeleteRecord>(db, account);

            process?.Invoke(26, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.CycFixCoordinateBase>(db, account);

            process?.Invoke(27, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.DesignMeasurePath>(db, account);

            process?.Invoke(28, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.DesignStudyPoint>(db, account);

            process?.Invoke(29, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.DownLoadPlatformInfo>(db, account);

            process?.Invoke(30, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ErrorPointBuff>(db, account);

            process?.Invoke(31, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TMOSProtectCoverConnArgs>(db, account);

            process?.Invoke(32, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TMOSReflectorDefine>(db, account);

            process?.Invoke(33, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.HdVdHarCorrection>(db, account);

            // The first value jumps from 33 straight to 42, roughly from 28 to 35.6 percent of
            // 118, in one step.
            process?.Invoke(42, 118);
            if (!success)
                return false;
            // OriginalDataBuff is synced before OriginalData. Because each step runs only if every
            // earlier one succeeded, the written order of these calls is the only ordering the
            // method enforces.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.OriginalDataBuff>(db, account);

            process?.Invoke(43, 118);
            if (!success)
                return false;
            // If OriginalDataBuff failed, the return just above means OriginalData is never
            // reached, so this call leaves it untouched.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.OriginalData>(db, account);

            process?.Invoke(44, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.OriglDataReplace>(db, account);

            process?.Invoke(45, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PlaneAlarmLevel>(db, account);

            process?.Invoke(46, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PointDvd>(db, account);

            process?.Invoke(47, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PointMember>(db, account);

            process?.Invoke(49, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PointNameResetSetting>(db, account);

            process?.Invoke(50, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PointSection>(db, account);

            process?.Invoke(51, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PointSectionThreeD>(db, account);

            process?.Invoke(52, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase>(db, account);

            process?.Invoke(53, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ReferCoord>(db, account);

            // 56 of 118 is about 47.5 percent; the jump from 53 leaves 54 and 55 unused.
            process?.Invoke(56, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ReportPointNameReplace>(db, account);

            process?.Invoke(57, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ResectionRecord>(db, account);

            process?.Invoke(58, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ScanPoint>(db, account);

            process?.Invoke(59, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.SectionThreeD>(db, account);

            process?.Invoke(61, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.SendDataFailRecord>(db, account);

            process?.Invoke(63, 118);
            if (!success)
                return false;
            // AlarmValue is synced after 63. The next report jumps to 67, roughly from 53.4 to
            // 56.8 percent.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.AlarmValue>(db, account);

            process?.Invoke(67, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ErrorPoint>(db, account);

            process?.Invoke(68, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PointAlarmValue>(db, account);

            process?.Invoke(69, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.SpCentralCorrection>(db, account);

            process?.Invoke(70, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.StudyPointUpDateRecord>(db, account);

            process?.Invoke(71, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TaskControlPlatformInfo>(db, account);

            process?.Invoke(72, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TaskEmailSetting>(db, account);

            process?.Invoke(73, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TaskRunObserverSetting>(db, account);

            process?.Invoke(74, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TaskSelfDefineArgs>(db, account);

            process?.Invoke(75, 118);
            if (!success)
                return false;
            // StationTaskState is synced after the report of 75, about 63.6 percent of 118.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.StationTaskState>(db, account);

            process?.Invoke(76, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TaskTeam>(db, account);

            process?.Invoke(79, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TempPressureProviderInfo>(db, account);

            process?.Invoke(81, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ThreeDPointGroup>(db, account);

            process?.Invoke(82, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.ThreeDPointGroupMember>(db, account);

            process?.Invoke(83, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TraverseSetting>(db, account);

            process?.Invoke(84, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.UniteCalTaskRelate>(db, account);

            process?.Invoke(85, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.WarmData>(db, account);

            process?.Invoke(86, 118);
            if (!success)
                return false;
            // TMOSSetting is synced after 86. The value 87 is skipped before CycInfo at 88.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TMOSSetting>(db, account);

            process?.Invoke(88, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.CycInfo>(db, account);

            process?.Invoke(89, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.PlatformInfo>(db, account);

            process?.Invoke(90, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.AutoReportRegist>(db, account);

            process?.Invoke(91, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.SMSModuleParam>(db, account);

            process?.Invoke(93, 118);
            if (!success)
                return false;
            // Instrument is synced after 93, about 78.8 percent of 118.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.Instrument>(db, account);

            // From 93 to 100. The 97 that the other methods give to OrglDId is not used, since
            // this sequence has no OrglDId step.
            process?.Invoke(100, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.Section>(db, account);

            // 102 follows 100 directly. The 101 that BackUpToCsv, ReductFromCsv and CheckTable
            // give to SectionName is skipped, as this method has no SectionName step.
            process?.Invoke(102, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.StudyPoint>(db, account);

            process?.Invoke(104, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.Summy>(db, account);

            process?.Invoke(105, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TMOSTask>(db, account);

            process?.Invoke(107, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.Team>(db, account);

            process?.Invoke(108, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TaskInstrument>(db, account);

            process?.Invoke(109, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.DateTask>(db, account);

            process?.Invoke(110, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.TimeTask>(db, account);

            process?.Invoke(111, 118);
            if (!success)
                return false;
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.WindSpeedProviderInfo>(db, account);

            // 112 of 118, about 94.9 percent, is the last report with the 118 denominator in this
            // method.
            process?.Invoke(112, 118);
            if (!success)
                return false;
            // From RainFallProviderInfo onward, the order changes: the result is tested right
            // after the sync and before the next report. A failure here therefore returns before
            // any 120-based progress is sent.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<TMOS_DAL.MODEL.RainFallProviderInfo>(db, account);
            if (!success)
                return false;

            // The second value switches to 120 for the seven Cyc steps. 113 of 120 is about 94.2
            // percent, slightly below the 94.9 percent just reported, so a ratio taken from these
            // pairs moves back a little at this point.
            process?.Invoke(113, 120);
            // Cyc0 to Cyc6 are named without the TMOS_DAL.MODEL prefix used above, so they resolve
            // through the using directives and the enclosing namespace.
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc0>(db, account);
            if (!success)
                return false;

            process?.Invoke(114, 120);
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc1>(db, account);
            if (!success)
                return false;

            // Each Cyc step advances the first value by one; 115 of 120 here is about 95.8
            // percent.
            process?.Invoke(115, 120);
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc2>(db, account);
            if (!success)
                return false;

            process?.Invoke(116, 120);
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc3>(db, account);
            if (!success)
                return false;

            process?.Invoke(117, 120);
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc4>(db, account);
            if (!success)
                return false;

            // 118 of 120 is about 98.3 percent.
            process?.Invoke(118, 120);
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc5>(db, account);
            if (!success)
                return false;

            // 119 of 120, about 99.2 percent, is the last regular report before the closing pair.
            process?.Invoke(119, 120);
            success = FreeSqlEx.SyncStructureTool.SyncStructure<Cyc6>(db, account);
            if (!success)
                return false;
            // The (1, 1) pair reads as exactly 100 percent. It is sent only when every sync
            // succeeded, and each early return skips it, so a handler cannot rely on it to close a
            // progress display after a failure.
            process?.Invoke(1, 1);

            // Every false outcome has already returned, so this is always true at this point.
            return success;
        }

        /// <summary>
        /// 数据表备份到CSV(忽略缺少数据表)
        /// </summary>
        /// <param name="db">数据库名称</param>
        /// <param name="account">数据库访问表名</param>
        /// <param name="outPutFile">输出文件名</param>
        /// <param name="process">进度报告</param>
        public static void BackUpToCsv(string db, AlveTix.IDBAccount account, string outPutFile, Action<int, int> process)
        {
            // One TMOSDbTool, built from the output file, the database name and the account,
            // serves every table. The using block disposes it after the last table, or as soon as
            // any call throws.
            using (TMOSDbTool tool = new TMOSDbTool(outPutFile, db, account))
            {
                // 数据表备份
                process?.Invoke(4, 118);
                // Each BackUpToCsv call is unconditional and no result of it is used, so unlike
                // Structure there is no early stop. A failure can end the run only by throwing,
                // which skips the remaining tables and the closing (1, 1) report.
                tool.BackUpToCsv<TMOS_DAL.MODEL.AccVarAppendConst>();

                process?.Invoke(5, 118);
                // Progress is reported before each table, so the value a handler sees refers to
                // the export about to run, not the one just finished.
                tool.BackUpToCsv<TMOS_DAL.MODEL.AdjustorArgs>();

                process?.Invoke(6, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ApiSmsPowerCtrlParmeter>();

                process?.Invoke(8, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TMOSAppendConstrain>();

                process?.Invoke(11, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting>();

                process?.Invoke(17, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TMOSCenteringCorr>();

                process?.Invoke(19, 118);
                // ChRe is exported at 19 even though Structure does not sync it. Keep it in step
                // with ReductFromCsv, which restores it at the same point.
                tool.BackUpToCsv<TMOS_DAL.MODEL.ChRe>();

                process?.Invoke(20, 118);
                // Ch follows ChRe at 20, the same first value Structure uses for its Ch step. Up
                // to RainFallProviderInfo, every table shared with Structure gets the same first
                // value in both methods.
                tool.BackUpToCsv<TMOS_DAL.MODEL.Ch>();

                process?.Invoke(21, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ChDtQlyStc>();

                process?.Invoke(22, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ConvergenceMate>();

                process?.Invoke(23, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.CpCyc>();

                process?.Invoke(24, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.CycBindingBaseKey>();

                process?.Invoke(25, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.CycDeleteRecord>();

                process?.Invoke(26, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.CycFixCoordinateBase>();

                process?.Invoke(27, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.DesignMeasurePath>();

                process?.Invoke(28, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.DesignStudyPoint>();

                process?.Invoke(29, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.DownLoadPlatformInfo>();

                process?.Invoke(30, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ErrorPointBuff>();

                process?.Invoke(31, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TMOSProtectCoverConnArgs>();

                process?.Invoke(32, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TMOSReflectorDefine>();

                process?.Invoke(33, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.HdVdHarCorrection>();

                process?.Invoke(42, 118);
                // OriginalDataBuff and OriginalData are exported in that order, and ReductFromCsv
                // imports them in the same order.
                tool.BackUpToCsv<TMOS_DAL.MODEL.OriginalDataBuff>();

                process?.Invoke(43, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.OriginalData>();

                process?.Invoke(44, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.OriglDataReplace>();

                process?.Invoke(45, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PlaneAlarmLevel>();

                process?.Invoke(46, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PointDvd>();

                process?.Invoke(47, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PointMember>();

                process?.Invoke(49, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PointNameResetSetting>();

                process?.Invoke(50, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PointSection>();

                process?.Invoke(51, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PointSectionThreeD>();

                process?.Invoke(52, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase>();

                process?.Invoke(53, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ReferCoord>();

                process?.Invoke(56, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ReportPointNameReplace>();

                process?.Invoke(57, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ResectionRecord>();

                process?.Invoke(58, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ScanPoint>();

                process?.Invoke(59, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.SectionThreeD>();

                process?.Invoke(61, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.SendDataFailRecord>();

                process?.Invoke(63, 118);
                // The gap from AlarmValue at 63 to ErrorPoint at 67 is the same as in Structure,
                // so both methods show the same position for a shared table.
                tool.BackUpToCsv<TMOS_DAL.MODEL.AlarmValue>();

                process?.Invoke(67, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ErrorPoint>();

                process?.Invoke(68, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PointAlarmValue>();

                process?.Invoke(69, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.SpCentralCorrection>();

                process?.Invoke(70, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.StudyPointUpDateRecord>();

                process?.Invoke(71, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TaskControlPlatformInfo>();

                process?.Invoke(72, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TaskEmailSetting>();

                process?.Invoke(73, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TaskRunObserverSetting>();

                process?.Invoke(74, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TaskSelfDefineArgs>();

                process?.Invoke(75, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.StationTaskState>();

                process?.Invoke(76, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TaskTeam>();

                process?.Invoke(79, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TempPressureProviderInfo>();

                process?.Invoke(81, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ThreeDPointGroup>();

                process?.Invoke(82, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.ThreeDPointGroupMember>();

                process?.Invoke(83, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TraverseSetting>();

                process?.Invoke(84, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.UniteCalTaskRelate>();

                process?.Invoke(85, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.WarmData>();

                process?.Invoke(86, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TMOSSetting>();

                process?.Invoke(88, 118);
                // CycInfo is exported at 88 of 118, about 74.6 percent.
                tool.BackUpToCsv<TMOS_DAL.MODEL.CycInfo>();

                process?.Invoke(89, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.PlatformInfo>();

                process?.Invoke(90, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.AutoReportRegist>();

                process?.Invoke(91, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.SMSModuleParam>();

                process?.Invoke(93, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.Instrument>();

                process?.Invoke(97, 118);
                // OrglDId at 97 fills the gap Structure leaves between Instrument at 93 and
                // Section at 100.
                tool.BackUpToCsv<TMOS_DAL.MODEL.OrglDId>();

                process?.Invoke(100, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.Section>();

                process?.Invoke(101, 118);
                // SectionName at 101 sits between Section and StudyPoint; Structure has no step at
                // this value.
                tool.BackUpToCsv<TMOS_DAL.MODEL.SectionName>();

                process?.Invoke(102, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.StudyPoint>();

                process?.Invoke(104, 118);
                // Summy at 104 follows StudyPoint at 102; the value 103 goes unused here, as in
                // Structure.
                tool.BackUpToCsv<TMOS_DAL.MODEL.Summy>();

                process?.Invoke(105, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TMOSTask>();

                process?.Invoke(107, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.Team>();

                process?.Invoke(108, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TaskInstrument>();

                process?.Invoke(109, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.DateTask>();

                process?.Invoke(110, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.TimeTask>();

                process?.Invoke(111, 118);
                tool.BackUpToCsv<TMOS_DAL.MODEL.WindSpeedProviderInfo>();

                process?.Invoke(112, 118);
                // RainFallProviderInfo at 112 of 118 is the last table in the list shared with
                // Structure.
                tool.BackUpToCsv<TMOS_DAL.MODEL.RainFallProviderInfo>();

                // Here the Cyc steps keep 118 as the second value, whereas Structure switches to
                // 120. So 113 of 118 is about 95.8 percent, compared with 94.2 percent for the
                // same step in Structure.
                process?.Invoke(113, 118);
                tool.BackUpToCsv<Cyc0>();

                process?.Invoke(114, 118);
                tool.BackUpToCsv<Cyc1>();

                process?.Invoke(115, 118);
                tool.BackUpToCsv<Cyc2>();

                process?.Invoke(116, 118);
                tool.BackUpToCsv<Cyc3>();

                process?.Invoke(117, 118);
                tool.BackUpToCsv<Cyc4>();

                // This report is 118 of 118, a ratio of exactly 1, yet Cyc5 and Cyc6 are still to
                // be exported.
                process?.Invoke(118, 118);
                tool.BackUpToCsv<Cyc5>();

                // The first value, 119, now exceeds the second, 118. A handler that divides or
                // sets a bar maximum must accept a ratio just above 1 before the closing report.
                process?.Invoke(119, 118);
                tool.BackUpToCsv<Cyc6>();
                // Sent inside the using block after the last export, so it arrives before the tool
                // is disposed. An exception from any export skips it.
                process?.Invoke(1, 1);
            }
        }

        /// <summary>
        /// 从CSV中还原数据表
        /// </summary>
        /// <param name="db">数据库名称</param>
        /// <param name="account">数据库访问表名</param>
        /// <param name="inPutFile">输入文件名</param>
        /// <param name="process">进度报告</param>
        public static void ReductFromCsv(string db, AlveTix.IDBAccount account, string inPutFile, Action<int, int> process)
        {
            // The file passed here is read from, but it goes into the same TMOSDbTool constructor
            // position that BackUpToCsv uses for its output file. The using block disposes the
            // tool after Cyc6 or at the first exception.
            using (TMOSDbTool tool = new TMOSDbTool(inPutFile, db, account))
            {
                // 数据表还原
                process?.Invoke(4, 118);
                // Tables are restored in exactly the order BackUpToCsv writes them, from
                // AccVarAppendConst through Cyc6. A table added to one list belongs at the same
                // place in the other.
                tool.ReductFromCsv<TMOS_DAL.MODEL.AccVarAppendConst>();

                process?.Invoke(5, 118);
                // As in the export, no result is checked between tables, so a failed import stops
                // the run only by throwing. Tables already restored before that point stay as they
                // are.
                tool.ReductFromCsv<TMOS_DAL.MODEL.AdjustorArgs>();

                process?.Invoke(6, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ApiSmsPowerCtrlParmeter>();

                process?.Invoke(8, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TMOSAppendConstrain>();

                process?.Invoke(11, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting>();

                process?.Invoke(17, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TMOSCenteringCorr>();

                process?.Invoke(19, 118);
                // ChRe is restored at 19 just before Ch, matching its place in the export.
                tool.ReductFromCsv<TMOS_DAL.MODEL.ChRe>();

                process?.Invoke(20, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.Ch>();

                process?.Invoke(21, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ChDtQlyStc>();

                process?.Invoke(22, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ConvergenceMate>();

                process?.Invoke(23, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.CpCyc>();

                process?.Invoke(24, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.CycBindingBaseKey>();

                process?.Invoke(25, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.CycDeleteRecord>();

                process?.Invoke(26, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.CycFixCoordinateBase>();

                process?.Invoke(27, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.DesignMeasurePath>();

                process?.Invoke(28, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.DesignStudyPoint>();

                process?.Invoke(29, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.DownLoadPlatformInfo>();

                process?.Invoke(30, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ErrorPointBuff>();

                process?.Invoke(31, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TMOSProtectCoverConnArgs>();

                process?.Invoke(32, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TMOSReflectorDefine>();

                process?.Invoke(33, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.HdVdHarCorrection>();

                process?.Invoke(42, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.OriginalDataBuff>();

                process?.Invoke(43, 118);
                // OriginalData follows OriginalDataBuff here, as in the export. The restore order
                // is this hand-written order, not one derived from the models.
                tool.ReductFromCsv<TMOS_DAL.MODEL.OriginalData>();

                process?.Invoke(44, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.OriglDataReplace>();

                process?.Invoke(45, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PlaneAlarmLevel>();

                process?.Invoke(46, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PointDvd>();

                process?.Invoke(47, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PointMember>();

                process?.Invoke(49, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PointNameResetSetting>();

                process?.Invoke(50, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PointSection>();

                process?.Invoke(51, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PointSectionThreeD>();

                process?.Invoke(52, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase>();

                process?.Invoke(53, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ReferCoord>();

                process?.Invoke(56, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ReportPointNameReplace>();

                process?.Invoke(57, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ResectionRecord>();

                process?.Invoke(58, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ScanPoint>();

                process?.Invoke(59, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.SectionThreeD>();

                process?.Invoke(61, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.SendDataFailRecord>();

                process?.Invoke(63, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.AlarmValue>();

                process?.Invoke(67, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ErrorPoint>();

                process?.Invoke(68, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PointAlarmValue>();

                process?.Invoke(69, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.SpCentralCorrection>();

                process?.Invoke(70, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.StudyPointUpDateRecord>();

                process?.Invoke(71, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TaskControlPlatformInfo>();

                process?.Invoke(72, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TaskEmailSetting>();

                process?.Invoke(73, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TaskRunObserverSetting>();

                process?.Invoke(74, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TaskSelfDefineArgs>();

                process?.Invoke(75, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.StationTaskState>();

                process?.Invoke(76, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TaskTeam>();

                process?.Invoke(79, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TempPressureProviderInfo>();

                process?.Invoke(81, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ThreeDPointGroup>();

                process?.Invoke(82, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.ThreeDPointGroupMember>();

                process?.Invoke(83, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TraverseSetting>();

                process?.Invoke(84, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.UniteCalTaskRelate>();

                process?.Invoke(85, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.WarmData>();

                process?.Invoke(86, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TMOSSetting>();

                process?.Invoke(88, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.CycInfo>();

                process?.Invoke(89, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.PlatformInfo>();

                process?.Invoke(90, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.AutoReportRegist>();

                process?.Invoke(91, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.SMSModuleParam>();

                process?.Invoke(93, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.Instrument>();

                process?.Invoke(97, 118);
                // OrglDId is restored at 97, between Instrument and Section, matching its place in
                // the export.
                tool.ReductFromCsv<TMOS_DAL.MODEL.OrglDId>();

                process?.Invoke(100, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.Section>();

                process?.Invoke(101, 118);
                // SectionName is restored at 101, between Section and StudyPoint, as in
                // BackUpToCsv and CheckTable.
                tool.ReductFromCsv<TMOS_DAL.MODEL.SectionName>();

                process?.Invoke(102, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.StudyPoint>();

                process?.Invoke(104, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.Summy>();

                process?.Invoke(105, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TMOSTask>();

                process?.Invoke(107, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.Team>();

                process?.Invoke(108, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TaskInstrument>();

                process?.Invoke(109, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.DateTask>();

                process?.Invoke(110, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.TimeTask>();

                process?.Invoke(111, 118);
                tool.ReductFromCsv<TMOS_DAL.MODEL.WindSpeedProviderInfo>();

                process?.Invoke(112, 118);
                // RainFallProviderInfo at 112 of 118 is the last step whose report moves the first
                // value forward.
                tool.ReductFromCsv<TMOS_DAL.MODEL.RainFallProviderInfo>();

                // All seven Cyc restores report 113 of 120, about 94.2 percent. A ratio taken from
                // them stays still, a little below the 94.9 percent just shown, until the closing
                // report.
                process?.Invoke(113, 120);
                tool.ReductFromCsv<Cyc0>();

                process?.Invoke(113, 120);
                tool.ReductFromCsv<Cyc1>();

                process?.Invoke(113, 120);
                tool.ReductFromCsv<Cyc2>();

                process?.Invoke(113, 120);
                tool.ReductFromCsv<Cyc3>();

                process?.Invoke(113, 120);
                tool.ReductFromCsv<Cyc4>();

                process?.Invoke(113, 120);
                tool.ReductFromCsv<Cyc5>();

                process?.Invoke(113, 120);
                // Cyc6 is the last table restored.
                tool.ReductFromCsv<Cyc6>();
                // The closing (1, 1) moves the ratio straight from about 94.2 percent to 100
                // percent, and is skipped if any restore threw.
                process?.Invoke(1, 1);
            }
        }

        /// <summary>
        /// 检查数据库表结构是否完整
        /// (访问时出错不判定成失败)
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="account">账户信息</param>
        /// <param name="process">数据处理传递函数</param>
        /// <returns>成功</returns>
        public static Exception CheckTable(string db, AlveTix.IDBAccount account, Action<int, int> process)
        {
            // Checks are cached by database name only. The static list is searched with ordinary
            // string equality, so the account plays no part in the key, and names that differ only
            // in letter case count as different databases. Nothing in this class removes a name
            // once added.
            if (HaveCheckDBs.Contains(db))
            {
                // A repeat call for a name already in the list returns null at once, with no
                // progress reports at all, even if the first call found failing tables. A null
                // result therefore does not show that the tables were checked again.
                return null;
            }
            // The name is recorded before any table is checked. A call that throws partway through
            // still marks the database as checked, and later calls skip it.
            HaveCheckDBs.Add(db);

            // Holds the exception of the last failing check. Each failure overwrites the one
            // before, so when several tables fail only the latest in this list is returned, and
            // null means no check returned false.
            Exception result = null;
            // Progress goes out before each model-type check, using the same first values as
            // BackUpToCsv, including ChRe, OrglDId and SectionName.
            process?.Invoke(4, 118);
            // A fresh TMOSDbManager is built for every table from the same db and account. Each
            // one is used only for its CheckTable call and, on failure, its LastException.
            var manager1 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.AccVarAppendConst>(db, account);
            // Only a false return is acted on, and the method continues to the next table either
            // way, unlike Structure, which stops at the first failure.
            if (!manager1.CheckTable())
                result = manager1.LastException;
            
            process?.Invoke(5, 118);
            // Each step follows the same shape: report, build a manager for one model type, check,
            // and keep that manager's exception on failure. A new table needs all four parts to be
            // covered.
            var manager2 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.AdjustorArgs>(db, account);
            if (!manager2.CheckTable())
                result = manager2.LastException;

            process?.Invoke(6, 118);
            var manager3 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ApiSmsPowerCtrlParmeter>(db, account);
            if (!manager3.CheckTable())
                result = manager3.LastException;

            process?.Invoke(8, 118);
            var manager4 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TMOSAppendConstrain>(db, account);
            if (!manager4.CheckTable())
                result = manager4.LastException;

            process?.Invoke(11, 118);
            var manager5 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting>(db, account);
            if (!manager5.CheckTable())
                result = manager5.LastException;

            process?.Invoke(17, 118);
            var manager6 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TMOSCenteringCorr>(db, account);
            if (!manager6.CheckTable())
                result = manager6.LastException;

            process?.Invoke(19, 118);
            // ChRe is checked at 19, as in the CSV methods. Its manager variable is named after
            // the type rather than numbered, as are the ones for OrglDId and SectionName further
            // down.
            var managerChRe = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ChRe>(db, account);
            if (!managerChRe.CheckTable())
                result = managerChRe.LastException;

            process?.Invoke(20, 118);
            var manager7 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.Ch>(db, account);
            if (!manager7.CheckTable())
                result = manager7.LastException;

            process?.Invoke(21, 118);
            var manager8 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ChDtQlyStc>(db, account);
            if (!manager8.CheckTable())
                result = manager8.LastException;

            process?.Invoke(22, 118);
            var manager9 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ConvergenceMate>(db, account);
            if (!manager9.CheckTable())
                result = manager9.LastException;

            process?.Invoke(23, 118);
            var manager10 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.CpCyc>(db, account);
            if (!manager10.CheckTable())
                result = manager10.LastException;

            process?.Invoke(24, 118);
            var manager11 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.CycBindingBaseKey>(db, account);
            if (!manager11.CheckTable())
                result = manager11.LastException;

            process?.Invoke(25, 118);
            var manager12 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.CycDeleteRecord>(db, account);
            if (!manager12.CheckTable())
                result = manager12.LastException;

            process?.Invoke(26, 118);
            var manager13 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.CycFixCoordinateBase>(db, account);
            if (!manager13.CheckTable())
                result = manager13.LastException;

            process?.Invoke(27, 118);
            var manager14 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.DesignMeasurePath>(db, account);
            if (!manager14.CheckTable())
                result = manager14.LastException;

            process?.Invoke(28, 118);
            var manager15 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.DesignStudyPoint>(db, account);
            if (!manager15.CheckTable())
                result = manager15.LastException;

            process?.Invoke(29, 118);
            var manager16 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.DownLoadPlatformInfo>(db, account);
            if (!manager16.CheckTable())
                result = manager16.LastException;

            process?.Invoke(30, 118);
            var manager17 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ErrorPointBuff>(db, account);
            if (!manager17.CheckTable())
                result = manager17.LastException;

            process?.Invoke(31, 118);
            var manager18 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TMOSProtectCoverConnArgs>(db, account);
            if (!manager18.CheckTable())
                result = manager18.LastException;

            process?.Invoke(32, 118);
            var manager19 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TMOSReflectorDefine>(db, account);
            if (!manager19.CheckTable())
                result = manager19.LastException;

            process?.Invoke(33, 118);
            var manager20 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.HdVdHarCorrection>(db, account);
            if (!manager20.CheckTable())
                result = manager20.LastException;

            process?.Invoke(42, 118);
            var manager21 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.OriginalDataBuff>(db, account);
            if (!manager21.CheckTable())
                result = manager21.LastException;

            process?.Invoke(43, 118);
            var manager22 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.OriginalData>(db, account);
            // If both OriginalDataBuff and OriginalData fail, result holds the OriginalData
            // exception, because the later assignment wins. Any later failure would replace it
            // again.
            if (!manager22.CheckTable())
                result = manager22.LastException;

            process?.Invoke(44, 118);
            var manager23 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.OriglDataReplace>(db, account);
            if (!manager23.CheckTable())
                result = manager23.LastException;

            process?.Invoke(45, 118);
            var manager24 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PlaneAlarmLevel>(db, account);
            if (!manager24.CheckTable())
                result = manager24.LastException;

            process?.Invoke(46, 118);
            var manager25 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PointDvd>(db, account);
            if (!manager25.CheckTable())
                result = manager25.LastException;

            process?.Invoke(47, 118);
            var manager26 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PointMember>(db, account);
            if (!manager26.CheckTable())
                result = manager26.LastException;

            process?.Invoke(49, 118);
            var manager27 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PointNameResetSetting>(db, account);
            if (!manager27.CheckTable())
                result = manager27.LastException;

            process?.Invoke(50, 118);
            var manager28 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PointSection>(db, account);
            if (!manager28.CheckTable())
                result = manager28.LastException;

            process?.Invoke(51, 118);
            var manager29 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PointSectionThreeD>(db, account);
            if (!manager29.CheckTable())
                result = manager29.LastException;

            process?.Invoke(52, 118);
            var manager30 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase>(db, account);
            if (!manager30.CheckTable())
                result = manager30.LastException;

            process?.Invoke(53, 118);
            var manager31 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ReferCoord>(db, account);
            if (!manager31.CheckTable())
                result = manager31.LastException;

            process?.Invoke(56, 118);
            var manager32 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ReportPointNameReplace>(db, account);
            if (!manager32.CheckTable())
                result = manager32.LastException;

            process?.Invoke(57, 118);
            var manager33 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ResectionRecord>(db, account);
            if (!manager33.CheckTable())
                result = manager33.LastException;

            process?.Invoke(58, 118);
            var manager34 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ScanPoint>(db, account);
            if (!manager34.CheckTable())
                result = manager34.LastException;

            process?.Invoke(59, 118);
            var manager35 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.SectionThreeD>(db, account);
            if (!manager35.CheckTable())
                result = manager35.LastException;

            process?.Invoke(61, 118);
            var manager36 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.SendDataFailRecord>(db, account);
            if (!manager36.CheckTable())
                result = manager36.LastException;

            process?.Invoke(63, 118);
            // AlarmValue and ErrorPoint are checked independently. If AlarmValue fails and
            // ErrorPoint passes, result keeps the AlarmValue exception until a later failure
            // replaces it.
            var manager37 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.AlarmValue>(db, account);
            if (!manager37.CheckTable())
                result = manager37.LastException;

            process?.Invoke(67, 118);
            var manager38 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ErrorPoint>(db, account);
            if (!manager38.CheckTable())
                result = manager38.LastException;

            process?.Invoke(68, 118);
            var manager39 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PointAlarmValue>(db, account);
            if (!manager39.CheckTable())
                result = manager39.LastException;

            process?.Invoke(69, 118);
            var manager40 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.SpCentralCorrection>(db, account);
            if (!manager40.CheckTable())
                result = manager40.LastException;

            process?.Invoke(70, 118);
            var manager41 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.StudyPointUpDateRecord>(db, account);
            if (!manager41.CheckTable())
                result = manager41.LastException;

            process?.Invoke(71, 118);
            var manager42 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TaskControlPlatformInfo>(db, account);
            if (!manager42.CheckTable())
                result = manager42.LastException;

            process?.Invoke(72, 118);
            var manager43 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TaskEmailSetting>(db, account);
            if (!manager43.CheckTable())
                result = manager43.LastException;

            process?.Invoke(73, 118);
            var manager44 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TaskRunObserverSetting>(db, account);
            if (!manager44.CheckTable())
                result = manager44.LastException;

            process?.Invoke(74, 118);
            var manager45 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TaskSelfDefineArgs>(db, account);
            if (!manager45.CheckTable())
                result = manager45.LastException;

            process?.Invoke(75, 118);
            var manager46 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.StationTaskState>(db, account);
            if (!manager46.CheckTable())
                result = manager46.LastException;

            process?.Invoke(76, 118);
            var manager47 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TaskTeam>(db, account);
            if (!manager47.CheckTable())
                result = manager47.LastException;

            process?.Invoke(79, 118);
            var manager48 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TempPressureProviderInfo>(db, account);
            if (!manager48.CheckTable())
                result = manager48.LastException;

            process?.Invoke(81, 118);
            var manager49 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ThreeDPointGroup>(db, account);
            if (!manager49.CheckTable())
                result = manager49.LastException;

            process?.Invoke(82, 118);
            var manager50 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.ThreeDPointGroupMember>(db, account);
            if (!manager50.CheckTable())
                result = manager50.LastException;

            process?.Invoke(83, 118);
            var manager51 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TraverseSetting>(db, account);
            if (!manager51.CheckTable())
                result = manager51.LastException;

            process?.Invoke(84, 118);
            var manager52 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.UniteCalTaskRelate>(db, account);
            if (!manager52.CheckTable())
                result = manager52.LastException;

            process?.Invoke(85, 118);
            var manager53 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.WarmData>(db, account);
            if (!manager53.CheckTable())
                result = manager53.LastException;

            process?.Invoke(86, 118);
            var manager54 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TMOSSetting>(db, account);
            if (!manager54.CheckTable())
                result = manager54.LastException;

            process?.Invoke(88, 118);
            var manager55 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.CycInfo>(db, account);
            if (!manager55.CheckTable())
                result = manager55.LastException;

            process?.Invoke(89, 118);
            var manager56 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.PlatformInfo>(db, account);
            if (!manager56.CheckTable())
                result = manager56.LastException;

            process?.Invoke(90, 118);
            var manager57 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.AutoReportRegist>(db, account);
            if (!manager57.CheckTable())
                result = manager57.LastException;

            process?.Invoke(91, 118);
            var manager58 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.SMSModuleParam>(db, account);
            if (!manager58.CheckTable())
                result = manager58.LastException;

            process?.Invoke(93, 118);
            var manager59 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.Instrument>(db, account);
            if (!manager59.CheckTable())
                result = manager59.LastException;

            process?.Invoke(97, 118);
            // OrglDId at 97 is checked between the numbered managers 59 and 60, matching its place
            // in the CSV lists.
            var managerOrglDId = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.OrglDId>(db, account);
            if (!managerOrglDId.CheckTable())
                result = managerOrglDId.LastException;

            process?.Invoke(100, 118);
            var manager60 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.Section>(db, account);
            if (!manager60.CheckTable())
                result = manager60.LastException;

            process?.Invoke(101, 118);
            // SectionName at 101 is checked between Section and StudyPoint, matching the CSV
            // lists.
            var managerSectionName = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.SectionName>(db, account);
            if (!managerSectionName.CheckTable())
                result = managerSectionName.LastException;

            process?.Invoke(102, 118);
            var manager61 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.StudyPoint>(db, account);
            if (!manager61.CheckTable())
                result = manager61.LastException;

            process?.Invoke(104, 118);
            var manager62 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.Summy>(db, account);
            if (!manager62.CheckTable())
                result = manager62.LastException;

            process?.Invoke(105, 118);
            var manager63 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TMOSTask>(db, account);
            if (!manager63.CheckTable())
                result = manager63.LastException;

            process?.Invoke(107, 118);
            var manager64 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.Team>(db, account);
            if (!manager64.CheckTable())
                result = manager64.LastException;

            process?.Invoke(108, 118);
            var manager65 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TaskInstrument>(db, account);
            if (!manager65.CheckTable())
                result = manager65.LastException;

            process?.Invoke(109, 118);
            var manager66 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.DateTask>(db, account);
            if (!manager66.CheckTable())
                result = manager66.LastException;

            process?.Invoke(110, 118);
            var manager67 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.TimeTask>(db, account);
            if (!manager67.CheckTable())
                result = manager67.LastException;

            process?.Invoke(111, 118);
            var manager68 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.WindSpeedProviderInfo>(db, account);
            if (!manager68.CheckTable())
                result = manager68.LastException;

            process?.Invoke(112, 118);
            var manager69 = new TMOS_DAL.TMOSDbManager<TMOS_DAL.MODEL.RainFallProviderInfo>(db, account);
            // RainFallProviderInfo is the last model type checked with TMOSDbManager.
            if(!manager69.CheckTable())
                result = manager69.LastException;

            // This flag holds each Cyc check's result just long enough to test it. It is
            // overwritten at every Cyc step and never returned.
            bool success = true;
            // The Cyc types are checked with FreeSqlEx.BaseDbManager instead of
            // TMOS_DAL.TMOSDbManager. The contract used is the same: a bool from CheckTable and a
            // LastException to keep on false.
            FreeSqlEx.BaseDbManager<Cyc0> manager70 = new FreeSqlEx.BaseDbManager<Cyc0>(db, account);
            success = manager70.CheckTable();
            if (!success)
                result = manager70.LastException;
            // For the Cyc types, progress is reported after the check rather than before it, and
            // every one of the seven reports is 113 of 120.
            process?.Invoke(113, 120);

            FreeSqlEx.BaseDbManager<Cyc1> manager71 = new FreeSqlEx.BaseDbManager<Cyc1>(db, account);
            success = manager71.CheckTable();
            if (!success)
                result = manager71.LastException;
            process?.Invoke(113, 120);

            FreeSqlEx.BaseDbManager<Cyc2> manager72 = new FreeSqlEx.BaseDbManager<Cyc2>(db, account);
            success = manager72.CheckTable();
            if (!success)
                result = manager72.LastException;
            process?.Invoke(113, 120);

            FreeSqlEx.BaseDbManager<Cyc3> manager73 = new FreeSqlEx.BaseDbManager<Cyc3>(db, account);
            success = manager73.CheckTable();
            if (!success)
                result = manager73.LastException;
            process?.Invoke(113, 120);

            FreeSqlEx.BaseDbManager<Cyc4> manager74 = new FreeSqlEx.BaseDbManager<Cyc4>(db, account);
            success = manager74.CheckTable();
            if (!success)
                result = manager74.LastException;
            process?.Invoke(113, 120);

            FreeSqlEx.BaseDbManager<Cyc5> manager75 = new FreeSqlEx.BaseDbManager<Cyc5>(db, account);
            success = manager75.CheckTable();
            if (!success)
                result = manager75.LastException;
            process?.Invoke(113, 120);

            FreeSqlEx.BaseDbManager<Cyc6> manager76 = new FreeSqlEx.BaseDbManager<Cyc6>(db, account);
            success = manager76.CheckTable();
            if (!success)
                result = manager76.LastException;
            // The seventh (113, 120) report is followed at once by the closing (1, 1), which,
            // unlike Structure, is sent whether or not any check failed.
            process?.Invoke(113, 120);
            process?.Invoke(1, 1);
            // Returns the last exception recorded. This method does not set the class's
            // LastException, so the caller gets the reason only through this return value.
            return result;
        }

        /// <summary>
        /// 已检查的数据库列表
        /// </summary>
        private static List<string> HaveCheckDBs = new List<string>();

        /// <summary>
        /// 维修数据表
        /// (首先进行结构检查)
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="account">账户信息</param>
        /// <param name="process">数据处理传递函数</param>
        /// <returns>成功</returns>
        public static bool Repair(string db, AlveTix.IDBAccount account, Action<int, int> process)
        {
            // Overwritten by the first check below. At the end it holds only the result of the
            // Cyc6 check, because every check assigns it and nothing combines the results.
            bool result = false;

            // Progress goes out before each check, with the same first values Structure uses, and
            // no ChRe, OrglDId or SectionName steps.
            process?.Invoke(4, 118);
            // The static SyncStructureTool.CheckTable is used here, not a manager instance as in
            // CheckTable. The reason for a failure therefore has to be read from the tool's static
            // LastException.
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.AccVarAppendConst>(db, account);
            // A false result on its own does not stop the repair. The sequence moves on to the
            // next table unless the failure came with a connection-limit exception.
            if (!result)
            {
                // Only a TooManyConnectionsException aborts. The exception is read straight after
                // the failing call, before the next table's call can replace it.
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    // Copied into this class's LastException so the caller can learn why Repair
                    // returned false. Nothing in this class clears that property, so after a true
                    // result or a non-aborting false it may still hold an earlier call's
                    // exception.
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    // Called with the account's DBType and the database name only on this abort
                    // path, before returning false. Normal completion makes no such call.
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    // Returning here skips the remaining tables and the closing (1, 1) report.
                    return false;
                }
            }
            process?.Invoke(5, 118);
            // Each later step repeats the same block. A new table needs the progress call, the
            // check and the whole abort block copied, so that the connection-limit rule still
            // covers it.
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.AdjustorArgs>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(6, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ApiSmsPowerCtrlParmeter>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(8, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TMOSAppendConstrain>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(11, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(17, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TMOSCenteringCorr>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(20, 118);
            // Ch is checked at 20 with no ChRe step before it, following Structure's list rather
            // than the CSV lists.
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.Ch>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(21, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ChDtQlyStc>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(22, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ConvergenceMate>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(23, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.CpCyc>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(24, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.CycBindingBaseKey>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(25, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.CycDeleteRecord>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(26, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.CycFixCoordinateBase>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(27, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.DesignMeasurePath>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(28, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.DesignStudyPoint>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(29, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.DownLoadPlatformInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(30, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ErrorPointBuff>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(31, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TMOSProtectCoverConnArgs>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(32, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TMOSReflectorDefine>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(33, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.HdVdHarCorrection>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(42, 118);
            // From 33 to 42, the reported fraction rises from about 28 to 35.6 percent of 118 in
            // one check.
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.OriginalDataBuff>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(43, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.OriginalData>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(44, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.OriglDataReplace>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(45, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PlaneAlarmLevel>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(46, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PointDvd>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(47, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PointMember>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(49, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PointNameResetSetting>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(50, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PointSection>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(51, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PointSectionThreeD>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(52, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(53, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ReferCoord>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(56, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ReportPointNameReplace>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(57, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ResectionRecord>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(58, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ScanPoint>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(59, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.SectionThreeD>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(61, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.SendDataFailRecord>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(63, 118);
            // AlarmValue at 63 of 118, about 53.4 percent. Like every step here, a non-connection
            // failure is passed over and the next table is still checked.
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.AlarmValue>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(67, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ErrorPoint>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(68, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PointAlarmValue>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(69, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.SpCentralCorrection>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(70, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.StudyPointUpDateRecord>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(71, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TaskControlPlatformInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(72, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TaskEmailSetting>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(73, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TaskRunObserverSetting>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(74, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TaskSelfDefineArgs>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(75, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.StationTaskState>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(76, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TaskTeam>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(79, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TempPressureProviderInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(81, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ThreeDPointGroup>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(82, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.ThreeDPointGroupMember>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(83, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TraverseSetting>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(84, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.UniteCalTaskRelate>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(85, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.WarmData>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(86, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TMOSSetting>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(88, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.CycInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(89, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.PlatformInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(90, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.AutoReportRegist>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(91, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.SMSModuleParam>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(93, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.Instrument>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            // Section follows Instrument directly. CheckTable's OrglDId and SectionName steps are
            // not part of this list.
            process?.Invoke(100, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.Section>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(102, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.StudyPoint>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(104, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.Summy>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(105, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TMOSTask>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(107, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.Team>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(108, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TaskInstrument>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(109, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.DateTask>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(110, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.TimeTask>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(111, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.WindSpeedProviderInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            // RainFallProviderInfo at 112 of 118 is the last model type; the Cyc checks follow
            // with 120 as the second value.
            process?.Invoke(112, 118);
            result = FreeSqlEx.SyncStructureTool.CheckTable<TMOS_DAL.MODEL.RainFallProviderInfo>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            // Every Cyc step reports 114 of 120, about 95 percent, so the ratio stands still
            // through all seven. Structure counts 113 to 119 at this point instead.
            process?.Invoke(114, 120);
            // Cyc0 through Cyc6 go through the same static CheckTable and the same
            // connection-limit rule as the model types.
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc0>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(114, 120);
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc1>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(114, 120);
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc2>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(114, 120);
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc3>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(114, 120);
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc4>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(114, 120);
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc5>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            process?.Invoke(114, 120);
            // Cyc6 is checked last, and its result is what Repair returns when no abort happens.
            result = FreeSqlEx.SyncStructureTool.CheckTable<Cyc6>(db, account);
            if (!result)
            {
                if (FreeSqlEx.SyncStructureTool.LastException != null &&
                    FreeSqlEx.SyncStructureTool.LastException is FreeSqlEx.TooManyConnectionsException)
                {
                    LastException = FreeSqlEx.SyncStructureTool.LastException;
                    FreeSqlEx.FreeSqlHelper.TryRelease(account.DBType, db);
                    return false;
                }
            }
            // Reached only when no connection-limit exception occurred; failures of any other kind
            // were passed over without stopping.
            process?.Invoke(1, 1);
            // For example, if AdjustorArgs fails with some other exception and all later checks
            // pass, Repair returns true. If only Cyc6 fails that way, it returns false, and this
            // call leaves LastException unchanged.
            return result;
        }

        #endregion
    }
}
