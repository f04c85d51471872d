using FreeSql;
using FreeSql.Aop;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace FreeSqlEx
{
    public class SqliteHelper : BaseSqlHelper, ISqlHelper
    {
        public CommonExecuteResult TestConnection(IDBAccount dBAccount, string sysdb = "")
        {
            // Without a name, the probe uses the database "tmos".
            if (string.IsNullOrEmpty(sysdb))
            {
                sysdb = "tmos";
            }
            try
            {
                // Success means only that an instance could be built or was already cached; no
                // query runs. The instance stays in the cache afterwards.
                var fsql = GetFreeSql(sysdb, dBAccount);
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }
        }
        public SqliteHelper() : base() { }
        public SqliteHelper(IDBAccount dBAccount) : base(dBAccount) { }
        /// <summary>
        /// For DBDirectory "data" and DB "shop", the string is Data
        /// Source=Path.Combine("data","shop").db;Attachs=shop.db. Attachs uses the bare name
        /// without the directory.
        /// </summary>
        private const string sqliteConnFormat = "Data Source={0}.db;Attachs={1}.db;Pooling=true;Max Pool Size=20";

        static Dictionary<string, IFreeSql> FreeSqls = new Dictionary<string, IFreeSql>();

        /// <summary>
        /// Unlike the MySQL helper, this never falls back to another cached database. A name that
        /// is not cached always goes on to GetSpecificDbFreeSql.
        /// </summary>
        public IFreeSql GetFreeSql(string DB, IDBAccount dBAccount)
        {
            lock (FreeSqls)
            {
                string k = DB;
                if (FreeSqls.ContainsKey(k))
                {
                    return FreeSqls[k];
                }
                return GetSpecificDbFreeSql(DB, dBAccount);
            }
        }

        public IFreeSql GetSpecificDbFreeSql(string DB, IDBAccount dBAccount)
        {
            lock (FreeSqls)
            {
                string k = DB;
                if (FreeSqls.ContainsKey(k))
                {
                    return FreeSqls[k];
                }
                var type = FreeSql.DataType.Sqlite;
                // A failure to create the directory is ignored here; any resulting problem
                // surfaces later, when the connection is used.
                if (!Directory.Exists(dBAccount.DBDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(dBAccount.DBDirectory);
                    }
                    catch { }
                }
                CheckDbDir();
                var conn = string.Format(sqliteConnFormat, Path.Combine(dBAccount.DBDirectory, DB), DB);
                Console.WriteLine(conn);
                // The .db file's path goes to FileHelper.RemoveReadOnlyAttribute before the
                // instance is built.
                AlveTix.FileHelper.RemoveReadOnlyAttribute(Path.Combine(dBAccount.DBDirectory, DB+ ".db"));
                var fsql = FreeSqlHelper.GetIFreeSql(conn, type);
                FreeSqlHelper.SetFsqlCallBack(DB, fsql);
                FreeSqls.Add(k, fsql);
                return fsql;
            }
        }



        //test whether db is not existed and create it
        public CommonExecuteResult CreateDbWhileDbNoExisted(string DB, IDBAccount dBAccount)
        {
            // DB and the account are not used here; the result is whatever CheckDbDir reports.
            return CheckDbDir();

        }

        public List<string> GetExistedDbNames(IDBAccount dBAccount)
        {
            var dbdir = dBAccount.DBDirectory;
            List<string> files = new List<string>();
            try
            {
                files.AddRange(Directory.GetFiles(dbdir));
            }
            catch { return files; }
            // Keeps only names ending in .db, as a case-sensitive match, and returns them
            // lowercased without the extension. For example, "Shop.db" gives "shop", and
            // "shop.db-journal" is skipped. An unreadable or missing directory gives an empty
            // list.
            return files.Where(s => s.EndsWith(".db")).Select(s => Path.GetFileNameWithoutExtension(s).ToLower()).ToList();
        }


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
        /// <summary>
        /// The cache is left untouched and true is returned for any name. Only ReleaseAllIFSql
        /// disposes SQLite instances.
        /// </summary>
        public bool TryRelease(string db) { return true; }


        #region 处理sqlite数据库的跨数据库联合查询以及DbFirst infoType=usertable错误问题
        /// <summary>
        /// db is ignored, because each SQLite file is its own database and tables are addressed by
        /// bare name.
        /// </summary>
        public string GetTableName(string db, string tableName)
        {
            return tableName;
        }
        /// <summary>
        /// sqlite无需处理callback
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public Action<CommandBeforeEventArgs> GetCommanBeforeHandler(string DB, string tableName)
        {
            return null;
        }
        #endregion

        protected override void CreateIndex(IFreeSql fsql, string Db, string TableName, string indexName, IEnumerable<string> Columns)
        {
            try
            {
                //in Sqlite table and indexname cannot be same
                var columnList = string.Join("\",\"", Columns);
                var sql = string.Format(@"CREATE INDEX ""main"".""{0}"" ON ""{1}"" (""{2}"");", indexName, TableName, columnList);
                fsql.Ado.ExecuteNonQuery(sql);
            }
            catch
            { }
        }

        protected override void DropIndex(IFreeSql fsql, string Db, string TableName, string indexName)
        {
            try
            {
                var sql = @"drop index """ + indexName + @""" ; ";
                fsql.Ado.ExecuteNonQuery(sql);

            }
            catch { }
        }

        public List<DbIndex> ListTableIndexs(IFreeSql fsql, string Db, string TableName)
        {

            List<DbIndex> dbIndexes = new List<DbIndex>();
            // Reads every schema row, then keeps only rows whose type is "index" and whose
            // tbl_name equals TableName exactly.
            string sql = "SELECT * FROM \"sqlite_master\" ;";
            DataTable dt;
            try
            {
                dt = fsql.Ado.ExecuteDataTable(sql);
            }
            catch (Exception)
            {

                return dbIndexes;
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var sqlStr = dt.Rows[i]["sql"].ToString();
                var indexName = dt.Rows[i]["name"].ToString();
                var type = dt.Rows[i]["type"].ToString();
                var tblname = dt.Rows[i]["tbl_name"].ToString();
                if (tblname != TableName)
                {
                    continue;
                }
                if (type != "index")
                {
                    continue;
                }
                var dbindex = dbIndexes.Find(t => t.IndexName == indexName);
                if (dbindex == null)
                {
                    dbindex = new DbIndex() { TableName = TableName, IndexName = indexName };
                    dbIndexes.Add(dbindex);
                }
                //CREATE INDEX "main"."MyTableName_MyIndexName" ON "MyTableName" ("DateInUtc" DESC,"Importance" DESC,"Urgency" DESC)
                //sqlite 创建索引语法：CREATE INDEX "main"."索引名" ON "表名" ("字段名1","字段名2","字段名3");

                var indexSqlPattern = @"^CREATE\s+INDEX\s+""\w+""\s+(ON|on)\s+""\w+""\s?\((\S+)\)";
                // Group 2 holds the text inside the parentheses. For CREATE INDEX "ix" ON "orders"
                // ("a","b") that is "a","b", which gives columns a and b. Automatic indexes have
                // no SQL, so they match nothing and are listed with no columns.
                Match match = Regex.Match(sqlStr, indexSqlPattern);
                if (match.Success)
                {
                    var columns = match.Groups[2].Value.Replace("\"", "").Split(',');
                    dbindex.Columns.AddRange(columns);
                }
            }
            return dbIndexes;
        }

        public void DropObsoleteProperties<T>(IFreeSql fsql, string db, string tableName)
        {

            List<string> collumnNames = new List<string>();
            try
            {
                var dt = fsql.Ado.ExecuteDataTable($" PRAGMA table_info(" + tableName + ");");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var name = dt.Rows[i]["name"].ToString();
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
                modelColumnNames.Add(item.Name);
            }
            // Columns are compared with the model's property names, ignoring case. The first
            // failing ALTER ends the method, and any remaining columns stay.
            for (int i = 0; i < collumnNames.Count; i++)
            {
                var item = collumnNames[i];
                if (!modelColumnNames.Contains(item, StringComparer.OrdinalIgnoreCase))
                {
                    try
                    {
                        fsql.Ado.ExecuteNonQuery("ALTER TABLE " + GetTableName(db, tableName) + " DROP " + item + ";");
                    }
                    catch { return; }
                }
            }
        }

        protected override string getIndexName(string indexName, string db, string tableName)
        {
            return tableName+"_"+indexName;
        }

        public async Task<CommonExecuteResult> EnsureDbAvailable(IFreeSql fsql, string db, CancellationToken token)
        {
            var result = CommonExecuteResult.Success;
            //sqlite检查数据库是否存在，获取一次数据后会创建数据库文件，如果数据库文件在使用不可访问，则会报权限错误可以用此解决
            int i = 0;
            // Repeats the query once a second until it succeeds. If the token is cancelled during
            // a wait, the Task.Delay exception is caught, and the method returns the last failure.
            while (!token.IsCancellationRequested || i++ == 10)
            {
                try
                {
                    fsql.Ado.ExecuteNonQuery("SELECT name FROM sqlite_master WHERE type='table';");
                    return CommonExecuteResult.Success;
                }
                catch (Exception e)
                {
                    result=new CommonExecuteResult(e);
                }
                try
                {
                    await Task.Delay(1000, token);
                }
                catch { return result; }
            }
            return result;
        }
    }
}
