/*
 * Implements ISqlHelper for MySQL. It builds one FreeSql instance per database name from an
 * account and keeps them in a static dictionary, so every MySqlHelper that SqlHelperFactory
 * creates shares one cache. The connection string comes from a template picked by the account's
 * SSL settings. Server-level work, such as probing the connection and listing or creating
 * databases, runs through an instance for information_schema. The remaining methods read and
 * change table schema with raw SQL, covering indexes and columns the model no longer has; these
 * methods swallow SQL errors.
 */
using FreeSql;
using FreeSql.Aop;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FreeSqlEx
{
    public class MySqlHelper : BaseSqlHelper, ISqlHelper
    {

        public MySqlHelper() : base() { }
        public MySqlHelper(IDBAccount dBAccount) : base(dBAccount) { }
        /// <summary>
        /// 针对MYSQL数据库，系统数据库一般用information_schema查看
        /// </summary>
        private const string MysqlSysDb = "information_schema";
        /// <summary>
        /// Static and shared by all helpers; TestConnection overwrites it with the server's
        /// max_connections value each time a probe succeeds.
        /// </summary>
        private static int MaxConnections = int.MaxValue;
        /// <summary>
        /// Placeholders, in order: {0} server, {1} port, {2} user, {3} password, {4} database. All
        /// templates share the gbk charset, a pool of 5 to 20 connections and a 180-second command
        /// timeout, and differ only in SslMode and certificate paths.
        /// </summary>
        private static string mysqlConnFormat_none_ssl = string.Join(";",
                                                            "Data Source = {0}",
                                                           "Port = {1}",
                                                           "User ID = {2}",
                                                           "Password = {3}",
                                                           "Initial Catalog = {4}",
                                                           "Charset = gbk",
                                                           "Max pool size = 20",
                                                           "Min Pool Size = 5",
                                                            "Command Timeout = 180",
                                                           "Allow User Variables=True",
                                                           "SslMode = none");
        //使用 ssl 但不使用证书
        private static string mysqlConnFormat_use_ssl_without_certificate = string.Join(";",
                                                            "Data Source = {0}",
                                                           "Port = {1}",
                                                           "User ID = {2}",
                                                           "Password = {3}",
                                                           "Initial Catalog = {4}",
                                                           "Charset = gbk",
                                                           "Max pool size = 20",
                                                           "Min Pool Size = 5",
                                                            "Command Timeout = 180",
                                                           "Allow User Variables=True",
                                                           "SslMode = Required");
        //需要使用ssl ，并且使用证书 证书 CA 验证三级证书
        private static string mysqlConnFormat_use_ssl_only_sslca = string.Join(";",
                                                            "Data Source = {0}",
                                                           "Port = {1}",
                                                           "User ID = {2}",
                                                           "Password = {3}",
                                                           "Initial Catalog = {4}",
                                                           "Charset = gbk",
                                                           "Max pool size = 20",
                                                           "Min Pool Size = 5",
                                                            "Command Timeout = 180",
                                                           "Allow User Variables=True",
                                                           "SslMode = VerifyCA",
                                                           "SslCa = {5}");
        //需要使用ssl ，并且使用完整证书 证书 CA 验证三级证书 
        private static string mysqlConnFormat_use_ssl_full_certificate = string.Join(";",
                                                           "Data Source = {0}",
                                                          "Port = {1}",
                                                          "User ID = {2}",
                                                          "Password = {3}",
                                                          "Initial Catalog = {4}",
                                                          "Charset = gbk",
                                                          "Max pool size = 20",
                                                          "Min Pool Size = 5",
                                                           "Command Timeout = 180",
                                                          "Allow User Variables=True",
                                                          "SslMode = VerifyFull",
                                                          "SslCa = {5}",
                                                          "SslCert = {6}",
                                                          "SslKey = {7}"
                                                           );

        /// <summary>
        /// Always connects to information_schema with the given account, whatever db is passed, on
        /// an instance of its own that it releases afterwards, so a probe leaves no pooled instance
        /// behind; an instance cached before for information_schema is set aside meanwhile and kept.
        /// </summary>
        public CommonExecuteResult TestConnection(IDBAccount dBAccount, string db = MysqlSysDb)
        {
            // The lock is held across the whole probe. The nested GetSpecificDbFreeSql locks the
            // same static dictionary on the same thread, and C# locks are re-entrant, so this does
            // not deadlock. Other threads wait until the cached instance has been put back.
            lock (FreeSqls)
            {
            // The instance already cached for information_schema is taken out first. That way
            // GetSpecificDbFreeSql builds a fresh one, and the later TryRelease disposes only the
            // fresh one.
            FreeSqls.TryGetValue(MysqlSysDb, out var cached);
            FreeSqls.Remove(MysqlSysDb);
            try
            {
                var fsql = FreeSqlHelper.GetSpecificDbFreeSql(MysqlSysDb, dBAccount);
                fsql.Ado.ExecuteNonQuery(" select count(*) from `information_schema`.`SCHEMATA`");
                // Row 0, column 1 of the SHOW VARIABLES result is the value of the first matching
                // variable. If it cannot be converted to an int, the probe is reported as failed
                // even though the query before it succeeded.
                MaxConnections = Convert.ToInt32(fsql.Ado.ExecuteDataTable("show variables like '%max_connections%';").Rows[0][1]);
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }
            finally
            {
                // Runs on success and on failure alike. It disposes and removes the probe
                // instance, then restores the instance that was cached earlier, so no new instance
                // stays cached.
                TryRelease(MysqlSysDb);
                if (cached != null)
                {
                    FreeSqls.Add(MysqlSysDb, cached);
                }
            }
            }
        }

        #region IFreeSql
        /// <summary>
        /// Keys are the database names exactly as passed, so "Shop" and "shop" get separate
        /// instances. Every method that reads or changes the cache locks this dictionary.
        /// </summary>
        static Dictionary<string, IFreeSql> FreeSqls = new Dictionary<string, IFreeSql>();

        /// <summary>
        /// Disposes the cached instance for db and removes it. A dispose error is only printed, and
        /// the entry is removed anyway. Returns false if nothing was cached under that name.
        /// </summary>
        public bool TryRelease(string db)
        {
            lock (FreeSqls)
            {
                string k = db;
                if (!FreeSqls.ContainsKey(k))
                {
                    return false;
                }

                var cachedFreeSql = FreeSqls[k];
                try
                {
                    cachedFreeSql.Dispose();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                return FreeSqls.Remove(k);
            }
        }
        public IFreeSql GetFreeSql(string DB, IDBAccount dBAccount)
        {
            lock (FreeSqls)
            {
                string k = DB;
                //获取FreeSql时候不指定数据库则以第一个为标准
                if (FreeSqls.ContainsKey(k))
                {
                    return FreeSqls[k];
                }
                else if (FreeSqls.Count > 0)
                {
                    return FreeSqls.Values.First();
                }
              

                return GetSpecificDbFreeSql(DB, dBAccount);
            }
        }

        /// <summary>
        /// Returns the cached instance for DB or builds a new one. The new instance gets the
        /// logging and enum hooks from SetFsqlCallBack and is cached before it is returned, so
        /// later calls with the same name reuse it.
        /// </summary>
        public IFreeSql GetSpecificDbFreeSql(string DB, IDBAccount dBAccount)
        {
            lock (FreeSqls)
            {
                string k = DB;
                if (FreeSqls.ContainsKey(k))
                {
                    return FreeSqls[k];
                }
                var type = FreeSql.DataType.MySql;
                string conn = string.Format(mysqlConnFormat_none_ssl, dBAccount.Server, dBAccount.Port, dBAccount.UserID, dBAccount.PassWord, DB);
                // No SSL uses SslMode none. SSL without a certificate uses Required. SSL with a
                // certificate uses VerifyCA, with the account's CAFile as placeholder {5}.
                if (dBAccount.IsUseSSL)
                {
                    if (!dBAccount.IsUseCertificate)
                    {
                        conn = string.Format(mysqlConnFormat_use_ssl_without_certificate, dBAccount.Server, dBAccount.Port, dBAccount.UserID, dBAccount.PassWord, DB);
                    }
                    else
                    {
                        conn = string.Format(mysqlConnFormat_use_ssl_only_sslca, dBAccount.Server, dBAccount.Port, dBAccount.UserID, dBAccount.PassWord, DB, dBAccount.CAFile);

                    }
                }
                var fsql = FreeSqlHelper.GetIFreeSql(conn, type);
                FreeSqlHelper.SetFsqlCallBack(DB, fsql);
                FreeSqls.Add(k, fsql);
                return fsql;
            }
        }
        //test whether db is not existed and create it
        public CommonExecuteResult CreateDbWhileDbNoExisted(string DB, IDBAccount dBAccount)
        {
            // The comparison lowercases DB. GetExistedDbNames returns an empty list when it fails,
            // and in that case creation is attempted anyway.
            var dbs = GetExistedDbNames(dBAccount);
            if (dbs.Contains(DB.ToLower()))
            {
                return CommonExecuteResult.Success;
            }
            //创建数据库，默认字符集设置
            try
            {
                var fsql = GetFreeSql(MysqlSysDb, dBAccount);
                // Backticks in the name are doubled so the name stays one quoted identifier. For
                // example, shop`x becomes `shop``x`. Because GetFreeSql can fall back to another
                // cached instance, the statement may run on a connection to some other database.
                fsql.Ado.ExecuteNonQuery("Create database `" + DB.Replace("`", "``") + "` DEFAULT CHARACTER SET gbk COLLATE gbk_chinese_ci");
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }

        }

        public List<string> GetExistedDbNames(IDBAccount dBAccount)
        {
            try
            {
                // If the query or the connection fails, the result is an empty list, which callers
                // cannot tell apart from a server that has no databases.
                var fsql = GetFreeSql(MysqlSysDb, dBAccount);
                return fsql.DbFirst.GetDatabases();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }


        /// <summary>
        /// Empties the shared static cache, so instances taken through any MySqlHelper are
        /// disposed. Dispose errors are printed and do not stop the loop.
        /// </summary>
        public void ReleaseAllIFSql()
        {
            lock (FreeSqls)
            {
                foreach (var IFreeSql in FreeSqls.Values)
                {
                    try
                    {
                        IFreeSql.Dispose();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                FreeSqls.Clear();
            }
        }
        #endregion
        #region   callback
        /// <summary>
        /// mysql 获取表名
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public string GetTableName(string db, string tableName)
        {
            // Qualifies the table with its database without quoting, e.g. db "shop" and table
            // "orders" give shop.orders. The schema statements below build their SQL from this.
            return db + "." + tableName;
        }

        /// <summary>
        /// mysql无需处理callback
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public Action<CommandBeforeEventArgs> GetCommanBeforeHandler(string DB, string tableName)
        {
            // Returns null, and SyncStructureTool calls the handler with ?.Invoke, so MySQL
            // statements are never rewritten during a sync.
            return null;
        }





        protected override void CreateIndex(IFreeSql fsql, string Db, string TableName, string indexName, IEnumerable<string> Columns)
        {
            try
            {
                //in MySql tablename and indexname  can be same
                var columnList = string.Join(",", Columns);
                // With the names from getIndexName, Db "shop", table "orders", index "ix" and
                // columns a and b give: alter table shop.orders add index orders_ix (a,b). Any
                // error, including an existing index, is swallowed.
                var sql = @"alter table " + GetTableName(Db, TableName) + " add index "+indexName + " (" + columnList+")";
                fsql.Ado.ExecuteNonQuery(sql);
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the table's columns with SHOW COLUMNS. If that fails, for example because the
        /// table does not exist, nothing is dropped.
        /// </summary>
        public void DropObsoleteProperties<T>(IFreeSql fsql, string db, string tableName)
        {

            List<string> collumnNames = new List<string>();
            try
            {
                var dt = fsql.Ado.ExecuteDataTable($" show columns from " + GetTableName(db, tableName) + ";");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var name = dt.Rows[i]["Field"].ToString();
                    collumnNames.Add(name);
                }
            }
            catch
            {
                return;
            }
            //得到模型中的字段列表
            List<string> modelColumnNames = new List<string>(150);

            foreach (var item in typeof(T).GetProperties())
            {
                // Properties marked [Obsolete] are left out of the model list, so their columns
                // count as unused below and get dropped. Properties whose Column attribute sets
                // IsIgnore are left out the same way.
                if (item.IsDefined(typeof(ObsoleteAttribute), false))
                {
                    continue;
                }
                if (item.IsDefined(typeof(FreeSql.DataAnnotations.ColumnAttribute), false))
                {
                    var columnAttribute = (FreeSql.DataAnnotations.ColumnAttribute)item.GetCustomAttributes(typeof(FreeSql.DataAnnotations.ColumnAttribute), false)[0];
                    if (columnAttribute.IsIgnore)
                    {
                        continue;
                    }
                }
                // Matched by the property name, ignoring case.
                modelColumnNames.Add(item.Name);
            }
            // Each table column with no matching model property is dropped. The first failing
            // ALTER ends the method, so any later unused columns stay until the next call.
            for (int i = 0; i < collumnNames.Count; i++)
            {
                var item = collumnNames[i];
                if (!modelColumnNames.Contains(item, StringComparer.OrdinalIgnoreCase))
                {
                    try
                    {
                        fsql.Ado.ExecuteNonQuery("ALTER TABLE "+ GetTableName(db, tableName) + " DROP " + item + ";");
                    }
                    catch { return; }
                }
            }
        }

        protected override void DropIndex(IFreeSql fsql,  string Db, string TableName, string indexName)
        {
            try
            {
                // Errors, including an index that is already gone, are swallowed.
                var sql = string.Format("alter table " + GetTableName(Db, TableName) + " drop index " + indexName + ";");
                fsql.Ado.ExecuteNonQuery(sql);

            }
            catch { }
        }
        /// <summary>
        /// 获取一个表的所有索引
        /// </summary>
        /// <param name="fsql"></param>
        /// <returns></returns>
        public  List<DbIndex> ListTableIndexs(IFreeSql fsql, string Db, string TableName)
        {
            List<DbIndex> dbIndexes = new List<DbIndex>();
            //Mysql
            string sql = "show index from " + GetTableName(Db, TableName) + ";";
            DataTable dt;
            try
            {
                dt = fsql.Ado.ExecuteDataTable(sql);
            }
            catch (Exception)
            {
                
                return dbIndexes;
            }
            // SHOW INDEX returns one row per column of each index. Rows are grouped by Key_name in
            // the order returned; for example, (PRIMARY, Id), (orders_ix, a), (orders_ix, b) give
            // PRIMARY [Id] and orders_ix [a, b]. The primary key is listed too.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var column = dt.Rows[i]["Column_name"].ToString();
                var indexName = dt.Rows[i]["Key_name"].ToString();
                var dbindex = dbIndexes.Find(t => t.IndexName == indexName);
                if (dbindex == null)
                {
                    dbindex = new DbIndex() { TableName = TableName,  IndexName = indexName };
                    dbIndexes.Add(dbindex);
                }
                dbindex.Columns.Add(column);

            }
            return dbIndexes;
        }
        /// <summary>
        /// Prefixes the table name, e.g. table "orders" with index "ix" gives "orders_ix".
        /// </summary>
        protected override string getIndexName(string indexName, string db, string tableName)
        {
            return tableName+"_"+indexName;
        }




        #endregion

        /// <summary>
        /// Nothing is checked for MySQL; the result is an already completed success.
        /// </summary>
        public Task<CommonExecuteResult> EnsureDbAvailable(IFreeSql fsql, string db, CancellationToken token)
        {
            return Task.FromResult(CommonExecuteResult.Success);
        }
    }
}
