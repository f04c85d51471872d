/*
 * Implements the Dameng-specific SQL helper. It creates and caches FreeSql connections by database
 * name in a static dictionary, creates tablespaces, maps table and index names by prefixing the
 * database name, and brings table columns and indexes in line with an entity type. Every access to
 * the shared FreeSqls dictionary happens under a lock on that dictionary, and because C# locks are
 * re-entrant, GetFreeSql can call GetSpecificDbFreeSql while holding it. GetSpecificDbFreeSql is
 * where connections are created, and TryRelease and ReleaseAllIFSql dispose them. Many DDL methods
 * swallow errors, so a failed statement leaves the schema unchanged without notice.
 */
using FreeSql;
using FreeSql.Aop;
using FreeSql.DataAnnotations;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace FreeSqlEx
{
    public class DaMengSqlHelper : BaseSqlHelper, ISqlHelper
    {
        /// <summary>
        /// 已创建的数据库连接
        /// </summary>
        private static Dictionary<string, IFreeSql> FreeSqls = new Dictionary<string, IFreeSql>();

        /// <summary>
        /// 与服务器的连接字符串
        /// </summary>
        private const string daMengConnString = "server={0};port={1};user={2};password={3};database={4};poolsize=5";

        public DaMengSqlHelper() { }

        public DaMengSqlHelper(IDBAccount dBAccount) : base(dBAccount)
        {
        }

        /// <summary>
        /// The exact DB entry is tried first, then any cached connection (whichever Values
        /// enumerates first), even one opened for another database. A new connection is created
        /// only when the cache is empty, so once one exists, a different DB name gets that
        /// connection rather than its own.
        /// </summary>
        public IFreeSql GetFreeSql(string DB, IDBAccount dBAccount)
        {
            lock (FreeSqls)
            {
                if (FreeSqls.ContainsKey(DB))
                {
                    return FreeSqls[DB];
                }
                else if (FreeSqls.Count > 0)
                {
                    //如果连接管理器中只存了一个连接,则使用这一个连接进行查询操作(此处用于设计模式架构切换时的兼容)
                    return FreeSqls.Values.First();
                }
                return GetSpecificDbFreeSql(DB, dBAccount);
            }
        }

        /// <summary>
        /// 测试本管理环境下配置的数据库连接情况
        /// </summary>
        /// <param name="dBAccount"></param>
        /// <param name="sysdb"></param>
        /// <returns></returns>
        public CommonExecuteResult TestConnection(IDBAccount dBAccount, string sysdb = "SYSDBA")
        {
            // Any cached sysdb entry is taken out first, so the test builds a fresh connection
            // with the supplied account instead of reusing the cached one.
            IFreeSql cached;
            lock (FreeSqls)
            {
                FreeSqls.TryGetValue(sysdb, out cached);
                FreeSqls.Remove(sysdb);
            }
            try
            {
                // Registers a sysdb connection with the given account in the shared cache; the finally
                // block removes and disposes it again and puts back one cached before the test.
                IFreeSql fsql = GetSpecificDbFreeSql(sysdb, dBAccount);
                // Reading the tablespace list checks both login and catalog access. Any exception
                // becomes a failed result that carries it.
                var sql = "SELECT TABLESPACE_NAME FROM DBA_TABLESPACES";
                var storageTableSql = " SELECT COUNT(*) from \"SYSDBA\".\"##HISTOGRAMS_TABLE\" ";
                var ret = fsql.Ado.Query<string>(sql);
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }
            finally
            {
                //测试过后不保存子数据库的连接字符串．
                TryRelease(sysdb);
                // Puts back the connection that was taken out earlier. If none was cached, the
                // sysdb key stays absent.
                if (cached != null)
                {
                    lock (FreeSqls)
                    {
                        FreeSqls[sysdb] = cached;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes and removes the db entry. A dispose error is only printed, and the entry is
        /// still removed. Returns false when db was not cached.
        /// </summary>
        public bool TryRelease(string db)
        {
            lock (FreeSqls)
            {
                if (FreeSqls.ContainsKey(db))
                {
                    var fsql = FreeSqls[db];
                    try
                    {
                        fsql.Dispose();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    return FreeSqls.Remove(db);
                }
                return false;
            }
        }

        public IFreeSql GetSpecificDbFreeSql(string DB, IDBAccount dBAccount)
        {
            lock (FreeSqls)
            {
                if (FreeSqls.ContainsKey(DB))
                {
                    return FreeSqls[DB];
                }
                else
                {
                    var dataType = DataType.Dameng;
                    // Fills the template's placeholders in order with server, port, user, password
                    // and DB, so the database name becomes the connection's database value.
                    var conn = string.Format(daMengConnString, dBAccount.Server, dBAccount.Port, dBAccount.UserID, dBAccount.PassWord, DB);
                    //必须先检查数据库目录是否存在，否则可能会提示数据库目录无权限之类的报错．
                    {
                        CheckDbDir();
                    }
                    // The connection is registered with FreeSqlHelper before it is cached. The
                    // ContainsKey check under the same lock keeps Add from meeting a duplicate
                    // key.
                    var fsql = FreeSqlHelper.GetIFreeSql(conn, dataType);
                    fsql.Aop.SyncStructureBefore += (s, e) =>
                    {
                    };
                    fsql.Aop.ConfigEntity += (s, e) =>
                    {
                    };
                    FreeSqlHelper.SetFsqlCallBack(DB, fsql);
                    FreeSqls.Add(DB, fsql);
                    return fsql;
                }
            }
        }

        /// <summary>
        /// 获取当前数据库中所有数据库名称
        /// </summary>
        /// <returns></returns>
        public List<string> GetExistedDbNames(IDBAccount dBAccount)
        {
            try
            {
                // Goes through GetFreeSql with the account's user ID as key, so an already cached
                // connection may be used instead. Any failure yields an empty list, which callers
                // read as no tablespaces existing.
                IFreeSql sysdatabase = GetFreeSql(dBAccount.UserID, dBAccount);
                var queryStr = "SELECT TABLESPACE_NAME FROM DBA_TABLESPACES;";
                return sysdatabase.Ado.Query<string>(queryStr);
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public CommonExecuteResult CreateDbWhileDbNoExisted(string DB, IDBAccount dBAccount)
        {
            var dbNames = GetExistedDbNames(dBAccount);
            // The match ignores case, so an existing "PLANT" satisfies DB "plant" and the method
            // returns success without creating anything.
            if (dbNames.FirstOrDefault(t => t.ToLower() == DB.ToLower()) != null)
            {
                return CommonExecuteResult.Success;
            }
            var res = CheckDbDir();
            if (!res.IsSuccess)
            {
                return res;
            }
            // Names with quotes, semicolons or whitespace are rejected, because DB is placed
            // unquoted into the CREATE TABLESPACE text.
            if (DB != null && DB.IndexOfAny(new[] { '\'', '"', ';', ' ', '\t', '\r', '\n' }) >= 0)
            {
                return new CommonExecuteResult(new ArgumentException("数据库名称包含非法字符", nameof(DB)));
            }
            // DBDirectory "/data/dm" and DB "Plant" give "/data/dm/Plant.DBF".
            var dbPath = System.IO.Path.Combine(dBAccount.DBDirectory, DB) + ".DBF";
            try
            {
                // Single quotes in the path are doubled so that it stays a single SQL string
                // literal.
                var queryStr = $"CREATE TABLESPACE {DB} DATAFILE '{dbPath.Replace("'", "''")}' SIZE 64 AUTOEXTEND ON;";
                IFreeSql sysdatabase = GetFreeSql(dBAccount.UserID, dBAccount);
                sysdatabase.Ado.ExecuteNonQuery(queryStr);
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }
        }

        /// <summary>
        /// Disposes every cached connection, printing dispose errors without stopping, then empties
        /// the cache so later calls create new connections.
        /// </summary>
        public void ReleaseAllIFSql()
        {
            lock (FreeSqls)
            {
                foreach (var item in FreeSqls.Values)
                {
                    try
                    {
                        item.Dispose();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                FreeSqls.Clear();
            }
        }

        public string GetTableName(string db, string tableName)
        {
            // db "Plant" and tableName "Sensor" give "Plant_Sensor". Index names and the column
            // and index queries are built on this.
            return $"{db}_{tableName}";
        }

        public Action<CommandBeforeEventArgs> GetCommanBeforeHandler(string db, string tableName)
        {
            // The handler edits the command text before it runs, using plain substring
            // replacement. With db "Plant" and table "Sensor", each "Sensor" becomes
            // "Plant_Sensor", then each "SENSOR" becomes "Plant_SENSOR" when the two spellings
            // differ in case.
            return (e) =>
            {
                if (e.Command.CommandText.Contains(tableName))
                {
                    e.Command.CommandText = e.Command.CommandText.Replace(tableName, $"{db}_{tableName}");
                }
                if (tableName != tableName.ToUpper() && e.Command.CommandText.Contains(tableName.ToUpper()))
                {
                    e.Command.CommandText = e.Command.CommandText.Replace(tableName.ToUpper(), $"{db}_{tableName.ToUpper()}");
                }
                // CREATE TABLE statements also get "TABLESPACE Plant" inserted before LOGGING, so
                // the table is stored in the db's tablespace.
                if (e.Command.CommandText.Contains("CREATE TABLE"))
                {
                    e.Command.CommandText = e.Command.CommandText.Replace("LOGGING", $"TABLESPACE {db} LOGGING");
                }
            };
        }

        public void DropObsoleteProperties<T>(IFreeSql fsql, string db, string tableName)
        {
            var dt = (System.Data.DataTable)null;
            var tableColumns = new List<string>();
            try
            {
                // The mapped name goes into a string literal with its quotes doubled. If this
                // column query fails, the method returns before any ALTER runs.
                dt = fsql.Ado.ExecuteDataTable($" SELECT COLUMN_NAME FROM USER_TAB_COLUMNS WHERE TABLE_NAME = '{GetTableName(db, tableName).Replace("'", "''")}';");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    tableColumns.Add(dt.Rows[i]["COLUMN_NAME"].ToString());
                }
            }
            catch
            {
                return;
            }

            var modelColumns = new List<string>(150);
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
            {
                // Obsolete properties, and those with Column(IsIgnore = true), stay out of
                // modelColumns, so their columns are dropped by the loop below.
                if (property.IsDefined(typeof(ObsoleteAttribute), false)) continue;
                if (property.IsDefined(typeof(ColumnAttribute), false))
                {
                    var attribute = (ColumnAttribute)property.GetCustomAttributes(typeof(ColumnAttribute), false)[0];
                    if (attribute.IsIgnore) continue;
                }
                modelColumns.Add(property.Name);
                // The name comparison is exact and case-sensitive, so a column stored as "NAME"
                // does not match property "Name" and leads to an add attempt.
                if (!tableColumns.Contains(property.Name))
                {
                    addColumn(property, fsql, db, tableName);
                }
            }

            //移除实体类以外的数据表相应字段
            for (int i = 0; i < tableColumns.Count; i++)
            {
                var col = tableColumns[i];
                // Every table column without a matching kept property is dropped, including ones
                // the entity never declared. Drop errors are ignored.
                if (!modelColumns.Contains(col))
                {
                    var dropSql = $"ALTER TABLE \"{GetTableName(db, tableName)}\" DROP \"{col}\";";
                    try
                    {
                        fsql.Ado.ExecuteNonQuery(dropSql);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 向指定的数据库中添加指定的字段
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <param name="fsql"></param>
        /// <param name="db"></param>
        /// <param name="tableName"></param>
        private void addColumn(PropertyInfo propertyInfo, IFreeSql fsql, string db, string tableName)
        {
            // Maps the property type to a column type. Nullable forms such as int? match no
            // branch, so the method returns without adding a column.
            string type = "DOUBLE DEFAULT 0";
            if (propertyInfo.PropertyType == typeof(double))
            {
                type = "DOUBLE DEFAULT 0";
            }
            else if (propertyInfo.PropertyType == typeof(int))
            {
                type = "INT DEFAULT 0";
            }
            else if (propertyInfo.PropertyType == typeof(string))
            {
                type = "NVARCHAR2(255)";
            }
            else if (propertyInfo.PropertyType == typeof(long))
            {
                type = "NUMBER(21,0) DEFAULT -1";
            }
            else if (propertyInfo.PropertyType == typeof(bool))
            {
                type = "NUMBER(1,0) DEFAULT 0";
            }
            else if (propertyInfo.PropertyType.IsEnum)
            {
                type = "NUMBER(11,0) DEFAULT 0";
            }
            else if (propertyInfo.PropertyType == typeof(DateTime))
            {
                type = "DATETIME(6) DEFAULT '1970-01-01 00:00:00'";
            }
            else
            {
                return;
            }
            var dropSql = $"ALTER TABLE \"{GetTableName(db, tableName)}\" ADD COLUMN \"{propertyInfo.Name}\" {type}";
            try
            {
                fsql.Ado.ExecuteNonQuery(dropSql);
            }
            catch
            {
            }
        }

        public List<DbIndex> ListTableIndexs(IFreeSql fsql, string Db, string TableName)
        {
            List<DbIndex> allIndex = new List<DbIndex>();

            var sql = $"SELECT * FROM USER_IND_COLUMNS WHERE TABLE_NAME = '{GetTableName(Db, TableName).Replace("'", "''")}'";

            DataTable dataTable;

            try
            {
                dataTable = fsql.Ado.ExecuteDataTable(sql);
            }
            catch (Exception)
            {
                return allIndex;
            }

            // Rows arrive one per indexed column, and rows that share INDEX_NAME are merged. For
            // example, (IDX_A, Time), (IDX_A, Kind) and (IDX_B, Code) give two entries, IDX_A with
            // [Time, Kind].
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dataRow = dataTable.Rows[i];

                string colName = dataRow["COLUMN_NAME"].ToString();
                string indexName = dataRow["INDEX_NAME"].ToString();

                //获取对应的索引

                var tableIndex = allIndex.Find(t => t.IndexName == indexName);

                if (tableIndex == null)
                {
                    // Stores the unprefixed TableName, not the mapped name used in the query.
                    tableIndex = new DbIndex()
                    {
                        TableName = TableName,
                        IndexName = indexName
                    };
                    allIndex.Add(tableIndex);
                }

                tableIndex.Columns.Add(colName);
            }

            return allIndex;
        }


        protected override void CreateIndex(IFreeSql fsql, string Db, string TableName, string indexName, IEnumerable<string> Columns)
        {
            try
            {
                // Column names are quoted, so Time and Kind give "Time","Kind", while the index
                // name is inserted unquoted. Errors are swallowed.
                string colStr = string.Join(",", Columns.Select(t => $"\"{t}\""));

                var sql = $"CREATE INDEX {indexName} ON \"{GetTableName(Db, TableName)}\"({colStr})";

                fsql.Ado.ExecuteNonQuery(sql);
            }
            catch
            {
            }
        }

        protected override void DropIndex(IFreeSql fsql, string Db, string TableName, string indexName)
        {
            try
            {
                // Drops by name alone. A failure, such as the index not existing, is ignored.
                var sql = $"DROP INDEX {indexName}";

                fsql.Ado.ExecuteNonQuery(sql);
            }
            catch
            {
            }

        }

        protected override string getIndexName(string indexName, string db, string tableName)
        {
            // db "Plant", table "Sensor" and index "Time" give "Plant_Sensor_Time".
            return $"{GetTableName(db, tableName)}_{indexName}";
        }

        public Task<CommonExecuteResult> EnsureDbAvailable(IFreeSql fsql, string db, CancellationToken token)
        {
            // Returns an already completed success without touching fsql, so callers never wait or
            // see a failure here.
            return Task.FromResult(CommonExecuteResult.Success);
        }
    }
}
