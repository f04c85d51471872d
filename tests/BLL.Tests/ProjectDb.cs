using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BLL.Tests
{
    /// <summary>
    /// Project databases for the tests: MariaDB (type 0, localhost root/123456) or SQLite (type 2, files under a
    /// temporary DB root). Every name starts with "blltest_" and is dropped again by the test that made it.
    /// </summary>
    public static class ProjectDb
    {
        public static readonly string SqliteRoot = Path.Combine(Path.GetTempPath(), "bll_tests_db");

        static ProjectDb()
        {
            DBSetting.SetDbRootDir(SqliteRoot);
        }

        public static DBSetting Account(int dbType)
        {
            return new DBSetting { DBType = dbType };
        }

        /// <summary>A new, empty database (any older one of that name dropped first).</summary>
        public static string Create(string name, DBSetting account)
        {
            // Dropping first replaces any database left by a failed earlier run with an empty one.
            Drop(name, account);
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(name, account).IsSuccess);
            return name;
        }

        /// <summary>A new database built the way ProjBLL builds a new project's: created, then MDbStructure.Structure.</summary>
        public static string CreateProject(string name, DBSetting account)
        {
            Create(name, account);
            Assert.True(MDbStructure.Structure(name, account, null), MDbStructure.LastException?.ToString());
            return name;
        }

        public static void Drop(string name, DBSetting account)
        {
            // Cached helpers are released first so no pooled connection or open file still refers
            // to the database being removed.
            FreeSqlHelper.ReleaseAllHelpers(account);
            if (account.DBType == DBSetting.DBTYPE_MYSQL)
            {
                // The drop runs over a connection to information_schema because the target
                // database may not exist; IF EXISTS means a missing name raises no error.
                FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + name + "`");
            }
            else
            {
                var file = Path.Combine(account.DBDirectory, name + ".db");
                if (File.Exists(file)) File.Delete(file);
            }
        }

        public static DataTable Query(string db, DBSetting account, string sql)
        {
            return FreeSqlHelper.GetFreeSql(db, account).Ado.ExecuteDataTable(sql);
        }

        public static List<string> Tables(string db, DBSetting account)
        {
            var dt = account.DBType == DBSetting.DBTYPE_MYSQL
                ? Query(db, account, "SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = '" + db + "'")
                : Query(db, account, "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'");
            // Names are lower-cased so asserts can compare against lower-case table names whatever
            // case the server reports.
            return dt.Rows.Cast<DataRow>().Select(r => r[0].ToString().ToLower()).ToList();
        }

        public static List<string> Columns(string db, DBSetting account, string table)
        {
            var dt = account.DBType == DBSetting.DBTYPE_MYSQL
                ? Query(db, account, "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = '" + db + "' AND TABLE_NAME = '" + table + "'")
                : Query(db, account, "PRAGMA table_info(" + table + ")");
            var col = account.DBType == DBSetting.DBTYPE_MYSQL ? 0 : 1;
            return dt.Rows.Cast<DataRow>().Select(r => r[col].ToString()).ToList();
        }

        public static string Table(string db, DBSetting account, string table)
        {
            return account.DBType == DBSetting.DBTYPE_MYSQL ? "`" + db + "`.`" + table + "`" : table;
        }
    }
}
