using FreeSql;
using FreeSql.Aop;
using FreeSql.DataAnnotations;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FreeSqlEx
{
    public static class SyncStructureTool
    {
        /// <summary>
        /// Key类名，alue表名
        /// </summary>
        public static Dictionary<Type, string> Tables { get; } = new Dictionary<Type, string>();
        /// <summary>
        /// Remembers the keys type.db.table already checked for the life of the process, so SyncStructure
        /// syncs each table at most once (CheckTable, the repair, always checks); this list is not locked.
        /// </summary>
        private static readonly List<string> haveCheckDbs = new List<string>(200);

        public static string GetTableName(Type type)
        {
            lock (Tables)
            {
                if (!Tables.Keys.Contains(type))
                {
                    // A type with no TableAttribute throws a NullReferenceException here.
                    var name = ((TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), false).FirstOrDefault()).Name;
                    Tables.Add(type, name);
                }
            }
            return Tables[type];
        }
        /// <summary>
        /// sql数据库同步结构体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Db"></param>
        public static bool SyncStructure<T>(string Db, IDBAccount dBAccount)
        {
            var tableName = GetTableName(typeof(T));
            string dbTableName= dBAccount.DBType.ToString()+"."+Db + "." + tableName;
            if (haveCheckDbs.Contains(dbTableName))
            {
                return true;
            }

            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);

            var fsql = FreeSqlHelper.GetSpecificDbFreeSql(Db, dBAccount);
            
            // The key is added before the sync, so a failed sync is not retried in the same
            // process.
            haveCheckDbs.Add(dbTableName);
            // The helper's CommandBefore hook (DaMeng renames the table) runs during the sync and is
            // removed in finally.
            EventHandler<CommandBeforeEventArgs> handler = (s, e) =>
            {
                helper.GetCommanBeforeHandler(Db, tableName)?.Invoke(e);
            };
            fsql.Aop.CommandBefore += handler;
            try
            {
                fsql.CodeFirst.SyncStructure(typeof(T));
            }

            catch (Exception e)
            {
                LastException = e;
                Console.WriteLine(e.Message);
                return false;
            }
            finally
            {
                fsql.Aop.CommandBefore -= handler;
            }

            // Reached only when the sync succeeded; obsolete columns are not dropped on this path.
            CheckIndex<T>(fsql, Db, tableName, dBAccount);
            return true;
        }

        public static Exception LastException { get; set; }
        /// <summary>
        /// 核心方法，通过这里来做弹力级修改数据库结构
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Db"></param>
        public static bool CheckTable<T>(string Db, IDBAccount dBAccount)
        {
            // Unlike SyncStructure, this version goes on to drop columns and fix indexes even when
            // the structure sync throws.
            var tableName = GetTableName(typeof(T));
            var fsql = FreeSqlHelper.GetSpecificDbFreeSql(Db,dBAccount);
            string dbTableName = dBAccount.DBType.ToString() + "." + Db + "." + tableName;
            // a repair checks the table again even when it was synced before in this process
            if (!haveCheckDbs.Contains(dbTableName))
            {
                haveCheckDbs.Add(dbTableName);
            }
            var sqlHelper = SqlHelperFactory.GetSqlHelper(dBAccount);
            EventHandler<CommandBeforeEventArgs> handler= (s,e) =>
            {
                 sqlHelper.GetCommanBeforeHandler(Db,tableName)?.Invoke(e);
            };
            fsql.Aop.CommandBefore += handler;
            try
            {
                fsql.CodeFirst.SyncStructure(typeof(T));
            }
            catch (Exception)
            {
            }
            finally
            {
                fsql.Aop.CommandBefore-=handler;
            }
            sqlHelper.DropObsoleteProperties<T>(fsql, Db, tableName);
            CheckIndex<T>(fsql, Db, tableName, dBAccount);
            return true;
        }

        /// <summary>
        /// 确保数据库可用，主要针对sqlite数据库massage error : Access to the path is denied.问题
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static Task<CommonExecuteResult> EnsureDbAvailable(string db, IDBAccount dBAccount, CancellationToken token)
        {
            IFreeSql fsql = FreeSqlHelper.GetSpecificDbFreeSql(db, dBAccount);
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            return helper.EnsureDbAvailable(fsql, db, token);
        }

        /// <summary>
        /// 用来做添加删除索引
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void CheckIndex<T>(IFreeSql fsql, string Db, string TableName, IDBAccount dBAccount)
        {
            var helper = SqlHelperFactory.GetSqlHelper(dBAccount);
            List<DbIndex> dbIndexes = helper.ListTableIndexs(fsql,Db, TableName);
            var indexAtts = typeof(T).GetCustomAttributes(typeof(IndexAttribute), true);

            foreach (var item in indexAtts)
            {
                var indexAtt = (IndexAttribute)item;
                // Fields is split on commas without trimming, so "a, b" gives the column name "
                // b".
                helper.FixIndex(fsql, Db, TableName, indexAtt.Name, indexAtt.Fields.Split(',').ToList(), dbIndexes);
            }
        }

    }
}
