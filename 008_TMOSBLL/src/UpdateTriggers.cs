/*
 * Copies a point's new name, or its new ID, into every listed table of one database that stores
 * that point as a point or as a station. Each public method gets an IFreeSql for the given
 * database and account, builds a table-name mapper, and then runs a fixed series of single-column
 * UPDATE statements inside one FreeSql transaction. UpdatePointNameII finds rows by ID and writes
 * the name, and UpdatePointId finds rows by name and writes the ID. Neither method throws: both
 * catch any exception, store it in the shared static LastException and return false.
 */
using System;
using System.Linq;
using FreeSql;
using FreeSqlEx;
using AlveTix;
using TMOS_DAL.MODEL;
using TMOS_BLL;



namespace TMOS_BLL
{
    /// <summary>
    /// 原来的数据库系统的触发器全部放在这个类中；
    /// 原来的触发器都是在一个数据库中，新数据库中可能有多个数据库，要循环处理。
    /// </summary>
    public class UpdateTriggers
    {
        #region 触发器更新
        /// <summary>
        /// Holds the exception from the most recent failed call of either method. A successful call
        /// does not reset it, so read it only right after a false return. It is static and shared
        /// by both methods.
        /// </summary>
        public static Exception LastException { get; set; }

        /// <summary>
        /// 根据站点ID号，修改其名称
        /// </summary>
        public static bool UpdatePointNameII(string db, IDBAccount dBAccount, long pointId, string newPointName)
        {
            // Every update below runs on this one instance, so they all reach the same database
            // through the same account.
            IFreeSql fsql = FreeSqlHelper.GetFreeSql(db, dBAccount);

            // Gives FreeSql the real table name for each entity by qualifying it with the database
            // name. For example, with db "tmos" and a default name "ch" it returns "tmos.ch".
            // Under Sqlite the name is returned unchanged, because there a connection works on a
            // single database file and needs no prefix.
            Func<string, string> AsTable = (defaultTbName) =>
            {
                // This check runs inside the lambda, so it is evaluated again each time FreeSql
                // resolves a table name.
                if (fsql.Ado.DataType == FreeSql.DataType.Sqlite)
                {
                    return (defaultTbName);
                }
                else
                    return (db + "." + defaultTbName);
            };

            // Any exception from getting the connection's work done, from a single update, or from
            // committing lands in the catch below.
            try
            {
                // The whole series runs as one unit: if any statement throws, FreeSql rolls the
                // transaction back and rethrows. Either every table gets the new name or none
                // does.
                fsql.Transaction(() =>
                {
                    // Tables with both a point column pair and a station column pair get two
                    // updates. The first renames rows where the ID is the measured point, and the
                    // second renames rows where the same ID is the instrument station. The two
                    // statements write different columns, so their order does not matter.
                    fsql.Update<TMOSCenteringCorr>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    // A point ID can also act as a station ID, so its name must also be rewritten
                    // in StationName. Otherwise, rows recorded from that station would keep the
                    // old name.
                    fsql.Update<TMOSCenteringCorr>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<Ch>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<Ch>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<ChDtQlyStc>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ChDtQlyStc>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<CpCyc>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<CpCyc>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<CycBindingBaseKey>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<CycFixCoordinateBase>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<CycFixCoordinateBase>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<ErrorPointBuff>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ErrorPointBuff>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<HdVdHarCorrection>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<HdVdHarCorrection>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<OriginalDataBuff>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<OriginalDataBuff>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<OriginalData>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<OriginalData>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<OriglDataReplace>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<OriglDataReplace>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<PointDvd>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<PointDvd>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<PointMember>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<PointSection>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<PointSectionThreeD>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ReferCoord>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ResectionRecord>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ErrorPoint>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ErrorPoint>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<PointAlarmValue>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<SpCentralCorrection>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<ThreeDPointGroupMember>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<WarmData>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<WarmData>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();


                    // These two entities are updated only through their station columns. A point
                    // row here is matched only when the ID appears as a station.
                    fsql.Update<StudyPoint>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();
                    fsql.Update<TaskInstrument>().AsTable(AsTable).Where(s => s.StationId == pointId).Set(s => s.StationName, newPointName).ExecuteAffrows();

                    // Cyc0 through Cyc5 each get the same point-name update. Any further table of
                    // this family must be added here, and in UpdatePointId, to stay in step.
                    fsql.Update<Cyc0>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<Cyc1>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<Cyc2>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<Cyc3>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<Cyc4>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();
                    fsql.Update<Cyc5>().AsTable(AsTable).Where(s => s.PointId == pointId).Set(s => s.POINT_NAME, newPointName).ExecuteAffrows();


                });
                // The method returns true even when no row matched, since the affected-row counts
                // are never checked. An unknown pointId therefore changes nothing and still
                // reports success.
                return true;

            }
            catch (Exception ex)
            {
                // The exception is kept for the caller instead of being rethrown. The bool result
                // is the only signal of failure.
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 更改在所有表中的站点ID；
        /// </summary>
        public static bool UpdatePointId(string db, IDBAccount dBAccount, string pointName, long pointId)
        {
            // Uses the same connection lookup as UpdatePointNameII, so both methods act on the
            // database named by db.
            IFreeSql fsql = FreeSqlHelper.GetFreeSql(db, dBAccount);

            // This is the same mapper as in UpdatePointNameII: it prefixes "db." to each table
            // name unless the provider is Sqlite. A change to naming rules must be made in both
            // places.
            Func<string, string> AsTable = (defaultTbName) =>
            {
                if (fsql.Ado.DataType == FreeSql.DataType.Sqlite)
                {
                    return (defaultTbName);
                }
                else
                    return (db + "." + defaultTbName);
            };


            // Failures are caught the same way as in UpdatePointNameII: they are stored in
            // LastException and reported as false.
            try
            {
                // All ID writes commit together or roll back together. If one update fails, the
                // tables are not left with mixed old and new IDs for the same name.
                fsql.Transaction(() =>
                {
                    // Rows are matched by exact name equality, so every row carrying pointName
                    // gets pointId. If two distinct points share a name, both end up with the same
                    // ID.
                    fsql.Update<TMOSCenteringCorr>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    // The same name used as a station gets its StationId set too. This mirrors the
                    // StationName updates in UpdatePointNameII, so that ID and name stay paired in
                    // both column sets.
                    fsql.Update<TMOSCenteringCorr>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<Ch>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<Ch>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<ChDtQlyStc>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ChDtQlyStc>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<CpCyc>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<CpCyc>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<CycBindingBaseKey>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<CycFixCoordinateBase>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<CycFixCoordinateBase>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<ErrorPointBuff>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ErrorPointBuff>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<HdVdHarCorrection>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<HdVdHarCorrection>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<OriginalDataBuff>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<OriginalDataBuff>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<OriginalData>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<OriginalData>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<OriglDataReplace>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<OriglDataReplace>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<PointDvd>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<PointDvd>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<PointMember>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();

                    fsql.Update<PointSection>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<PointSectionThreeD>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ReferCoord>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ResectionRecord>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ErrorPoint>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ErrorPoint>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<PointAlarmValue>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();

                    fsql.Update<SpCentralCorrection>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<ThreeDPointGroupMember>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<WarmData>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<WarmData>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();



                    // StudyPoint and TaskInstrument are matched only on StationName, just as
                    // UpdatePointNameII updates them only by StationId.
                    fsql.Update<StudyPoint>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();
                    fsql.Update<TaskInstrument>().AsTable(AsTable).Where(s => s.StationName == pointName).Set(s => s.StationId, pointId).ExecuteAffrows();

                    // The Cyc0 to Cyc5 tables carry only point columns, so only PointId is
                    // rewritten for the matching name.
                    fsql.Update<Cyc0>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<Cyc1>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<Cyc2>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<Cyc3>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<Cyc4>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();
                    fsql.Update<Cyc5>().AsTable(AsTable).Where(s => s.POINT_NAME == pointName).Set(s => s.PointId, pointId).ExecuteAffrows();

                });
                // Returns true whether or not any row carried pointName, because the counts from
                // ExecuteAffrows are discarded.
                return true;

            }
            catch (Exception ex)
            {
                // The exception is recorded here and is not cleared by later successful calls.
                LastException = ex;
                return false;
            }
        }


        #endregion


    }
}
