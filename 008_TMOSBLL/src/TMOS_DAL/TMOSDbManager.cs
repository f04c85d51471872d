/*
 * Generic data-access base for one entity type, built on a FreeSql instance and the table name
 * supplied by the base manager. Each query or insert catches its own exceptions, stores them in
 * LastException and reports failure through a false or null result instead of throwing. Both
 * constructors register OnException as the base's OnLastExceptionSet handler; it writes to a
 * per-database SQL log and notifies MsgBroadCast listeners. Static helpers synchronize or check
 * the table structure for T.
 */
using FreeSqlEx;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using AlveTix;
using QuariLor;
using System.Collections.Generic;
using AlveTix.OtherModel;

namespace TMOS_DAL
{
    public class TMOSDbManager<T> : BaseDbManager<T> where T : class, IDentity, new()
    {
        /// <summary>
        /// The placeholders are, in order: database name, table name, exception message and stack
        /// trace.
        /// </summary>
        const string SqlExceptionFormat = "{0}.{1}\r\n Exception：\r\n{2}\r\nStackTrace:\r\n{3}\r\n";

        /// <summary>
        /// Receives a user-facing error text and the manager that produced it; when it is null,
        /// errors are only logged.
        /// </summary>
        public Action<string, object> MsgBroadCast { get; set; }

        public TMOSDbManager(string db) : base(db, AlveTix.DBSetting.GetSetting())
        {
            base.OnLastExceptionSet = OnException;
        }

        public TMOSDbManager(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            base.OnLastExceptionSet = OnException;
        }

        /// <summary>
        /// The stack trace is logged only while a debugger is attached. The broadcast text joins
        /// the message, the full table name and a localized repair tip.
        /// </summary>
        private void OnException(Exception e)
        {
            string fullName = SqlHelperFactory.GetSqlHelper(base.dBAccount).GetTableName(Db, TableName);
            DBLog.WriteString(Db + "_SqlRecord", string.Format(SqlExceptionFormat, Db, TableName, e.Message, Debugger.IsAttached ? e.StackTrace : ""));
            MsgBroadCast?.Invoke(e.Message + " " + fullName + " " + FormatHelper.GetWord("DbRepairTips"), this);
        }

        /// <summary>
        /// On success, the identity value returned by the insert is written back to model.ID, so
        /// the caller's object carries its new key.
        /// </summary>
        public virtual bool Add(T model)
        {
            try
            {
                model.ID = fsql.Insert(model).AsTable(AsTable).ExecuteIdentity();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// A null where selects every row of the table; on failure dt is null.
        /// </summary>
        public bool ExecuteDt(Expression<Func<T, bool>> where, out DataTable dt)
        {
            try
            {
                if (where != null)
                    dt = fsql.Select<T>().AsTable(AsTable).Where(where).ToDataTable(null);
                else
                    dt = fsql.Select<T>().AsTable(AsTable).ToDataTable(null);
                return true;
            }
            catch (Exception ex)
            {
                dt = null;
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// Runs a query on the project database; with isFormat each {i} in sql stands for args[i], passed as a parameter.
        /// On failure null is returned.
        /// </summary>
        public DataTable ExecuteDt(string sql, bool isFormat, params object[] args)
        {
            try
            {
                // Example: "a={0} and b={1}" with two args becomes "a=@p0 and b=@p1". Without
                // isFormat, args are ignored and sql runs unchanged. Unlike the other queries,
                // this one does not apply AsTable.
                if (isFormat)
                    sql = string.Format(sql, args.Select((a, i) => (object)("@p" + i)).ToArray());
                return fsql.Ado.ExecuteDataTable(sql, isFormat ? args : null);
            }
            catch (Exception ex)
            {
                LastException = ex;
                return null;
            }
        }

        /// <summary>
        /// Works like the filtered ExecuteDt, but the rows are sorted ascending by orderColumn.
        /// </summary>
        public bool ExecuteDtAsc<TMember>(Expression<Func<T, bool>> where, Expression<Func<T, TMember>> orderColumn, out DataTable dt)
        {
            try
            {
                if (where != null)
                    dt = fsql.Select<T>().AsTable(AsTable).Where(where).OrderBy(orderColumn).ToDataTable(null);
                else
                    dt = fsql.Select<T>().AsTable(AsTable).OrderBy(orderColumn).ToDataTable(null);
                return true;
            }
            catch (Exception ex)
            {
                dt = null;
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// On failure, list is a new empty list rather than null, so callers can iterate without a
        /// check.
        /// </summary>
        public bool Select<TMember>(Expression<Func<T, TMember>> column, out List<TMember> list)
        {
            try
            {
                list = fsql.Select<T>().AsTable(AsTable).ToList(column);
                return true;
            }
            catch (Exception ex)
            {
                list = new List<TMember>();
                LastException = ex;
                return false;
            }
        }

        public bool Select<TMember>(Expression<Func<T, TMember>> column, Expression<Func<T, bool>> where, out List<TMember> list)
        {
            try
            {
                list = fsql.Select<T>().AsTable(AsTable).Where(where).ToList(column);
                return true;
            }
            catch (Exception ex)
            {
                list = new List<TMember>();
                LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// 按主键ID取一行
        /// </summary>
        public bool ByKey(long id, out T model)
        {
            // Delegates to GetModel with an equality filter on ID, so the result and the failure
            // handling are those of GetModel.
            return GetModel(t => t.ID == id, out model);
        }

        /// <summary>
        /// Static, so it can run without a manager instance; it passes T, db and account to
        /// SyncStructureTool.
        /// </summary>
        public static bool Structure(string db, IDBAccount account)
        {
            return SyncStructureTool.SyncStructure<T>(db, account);
        }

        public static bool Repair(string db, IDBAccount account)
        {
            return SyncStructureTool.CheckTable<T>(db, account);
        }
    }
}
