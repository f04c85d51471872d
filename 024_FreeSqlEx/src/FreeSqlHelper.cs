/*
 * Routes each database operation to the helper that SqlHelperFactory builds from the account's
 * DBType, or from a raw type number, so callers never pick a helper themselves. The MySQL and
 * SQLite helpers create their instances through GetIFreeSql and then call SetFsqlCallBack, which
 * adds SQL logging and maps enum properties to integer columns. If the factory does not know the
 * type, TestConnection returns a failed result, while GetFreeSql, GetExistedDbNames,
 * ReleaseAllHelpers and TryRelease throw.
 */
using FreeSql;
using FreeSql.Aop;
using FreeSqlEx;
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FreeSqlEx
{
    public static class FreeSqlHelper
    {
        /// <summary>
        /// Read from DBSetting once, when the class is first used. The logging handlers check it on
        /// every event, so changing it later also affects instances built earlier.
        /// </summary>
        public static bool LogSql { get; set; } = DBSetting.GetSetting().IsLogSql;

        public static CommonExecuteResult TestConnection(IDBAccount dBAccount,string sysdb = "")
        {
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            // The factory returns null for an unknown DBType; here that becomes a failed result
            // instead of an exception.
            if (helper == null)
            {
                return new CommonExecuteResult(new Exception("不支持其他数据库"));
            }

            return helper.TestConnection(dBAccount,sysdb);
        }

        public static IFreeSql GetFreeSql(string DB, IDBAccount dBAccount)
        {

            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            if (helper == null)
            {
                throw new Exception("不支持其他数据库");
            }

            return helper.GetFreeSql(DB, dBAccount);
        }

        /// <summary>
        /// 获取已存在的数据库名称列表
        /// </summary>
        /// <param name="dBAccount"></param>
        /// <returns></returns>
        public static List<string> GetExistedDbNames(IDBAccount dBAccount)
        {
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            if (helper == null)
            {
                throw new Exception("不支持其他数据库");
            }

            return helper.GetExistedDbNames(dBAccount);
        }

        /// <summary>
        /// 释放所有的Fsql对象
        /// </summary>
        public static void ReleaseAllHelpers(IDBAccount dBAccount)
        {
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            if (helper == null)
            {
                throw new Exception("不支持其他数据库");
            }

            helper.ReleaseAllIFSql();
        }
        public static void TryRelease(int dbType, string db)
        {
            // Uses the type-number overload, which builds a helper without an account, because
            // releasing needs only the database name.
            var helper = SqlHelperFactory.GetSqlHelper(dbType);
            if (helper == null)
            {
                throw new Exception("不支持其他数据库");
            }
           helper.TryRelease(db);
        }

        public static IFreeSql GetSpecificDbFreeSql(string DB, IDBAccount dBAccount)
        {
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);

            return helper.GetSpecificDbFreeSql(DB, dBAccount);
        }
        public static void SetFsqlCallBack(string DB, IFreeSql fsql)
        {

            // With a debugger attached, SQL is written to the console only. Otherwise it goes to a
            // log named after DB, so DB "shop" writes to "shop_SqlRecord", and only while LogSql
            // is true.
            fsql.Aop.CurdAfter += (_, e) =>
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(e.Sql);
                }
                else if (LogSql)
                {
                    DBLog.WriteString($"{DB}_SqlRecord", $"CurdAfter：{e.Sql}\r\n");
                }
            };

            fsql.Aop.SyncStructureAfter += (_, e) =>
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(e.Sql);
                }
                else if (LogSql)
                {
                    DBLog.WriteString($"{DB}_SqlRecord", $"SyncStructureAfter：{e.Sql}\r\n");
                }
            };

            // A plain enum maps to int. A nullable enum is not itself an enum type, so it falls to
            // the second branch and maps to int?.
            fsql.Aop.ConfigEntityProperty += (_, e) =>
            {
                if (e.Property.PropertyType.IsEnum)
                {
                    e.ModifyResult.MapType = typeof(int);
                }
                else if (e.Property.PropertyType.NullableTypeOrThis().IsEnum)
                {

                    e.ModifyResult.MapType = e.Property.PropertyType.IsNullableType() ? typeof(int?) : typeof(int);
                }
            };
        }
        //test whether db is not existed and create it
        public static CommonExecuteResult CreateDbWhileDbNoExisted(string DB, IDBAccount dBAccount)
        {
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            return helper.CreateDbWhileDbNoExisted(DB, dBAccount);
        }
        public static IFreeSql GetIFreeSql(string connstr, FreeSql.DataType dataType)
        {
            // Automatic structure sync is off, so tables change only when CodeFirst.SyncStructure
            // is called explicitly, as SyncStructureTool does.
            return new FreeSqlBuilder()
                 .UseConnectionString(dataType, connstr)
                 .UseAutoSyncStructure(false)
                 .Build();
        }
    }
}
