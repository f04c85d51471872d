/*
 * Runs one set of database jobs through FreeSqlEx against two engines: the abstract classes hold
 * the facts, and MariaDbJobsTests (type 0) and SqliteJobsTests (type 2) inherit them, so each fact
 * runs once per engine. Every test makes its own database through NewDb, named from the Db prefix
 * and a suffix, so no test depends on another's rows. Parallel runs are switched off for the
 * assembly because the tests share one server account, one SQLite root directory and the helpers
 * FreeSqlHelper caches per account. UnsupportedDbTests stands apart and only checks the refusals
 * for database types that cannot be served.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlveTix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeSqlEx.Tests
{
    /// <summary>
    /// The database jobs through FreeSqlEx, once against MariaDB (type 0, localhost root/123456) and once against
    /// SQLite (type 2, files under a temporary DB root).
    /// </summary>
    public abstract class DbJobsTests
    {
        /// <summary>
        /// The subclass picks the engine. Every account the tests build, and the branch in NewDb,
        /// follow this value.
        /// </summary>
        protected abstract int DbType { get; }
        /// <summary>
        /// Every database name begins with this prefix and gets a per-test suffix, so each fact
        /// gets a database of its own.
        /// </summary>
        protected const string Db = "fsqlex_jobs";

        /// <summary>
        /// Runs once before the first use of the class. It points SQLite files at a temporary
        /// directory, so type 2 tests never touch the program's own database directory.
        /// </summary>
        static DbJobsTests()
        {
            DBSetting.SetDbRootDir(Path.Combine(Path.GetTempPath(), "fsqlex_tests"));
        }

        protected DBAccount Account(string password = "123456")
        {
            // The password can be overridden only for the wrong-password tests. Each call builds a
            // new DBAccount, so the tests never share one object.
            return new DBAccount { DBType = DbType, Server = "localhost", Port = 3306, UserID = "root", PassWord = password };
        }

        /// <summary>A fresh database for the test (dropped first on MariaDB, file removed on SQLite).</summary>
        protected string NewDb(string name)
        {
            var account = Account();
            // Helpers cached for this account are released before the old database is dropped or
            // its file deleted.
            FreeSqlHelper.ReleaseAllHelpers(account);
            if (DbType == 0)
            {
                // The drop runs over a connection to information_schema, because the database
                // being dropped may not exist yet.
                FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + name + "`");
            }
            else
            {
                // On SQLite a database is the file name + ".db" in the account's DBDirectory.
                // File.Delete does not throw when that file is missing.
                File.Delete(Path.Combine(account.DBDirectory, name + ".db"));
            }
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(name, account).IsSuccess);
            return name;
        }

        /// <summary>
        /// The time is a fixed base plus one hour per cycle, so rows of different cycles never
        /// share a time.
        /// </summary>
        private static FxPoint Point(string name, int cyc, double n) => new FxPoint { POINT_NAME = name, CYC = cyc, N = n, Time = new DateTime(2024, 3, 1).AddHours(cyc) };

        [Fact]
        public void TestConnection_succeeds_with_the_default_account()
        {
            FreeSqlHelper.ReleaseAllHelpers(Account());
            // The second argument names the database the connection test is made against.
            Assert.True(FreeSqlHelper.TestConnection(Account(), "tmos").IsSuccess);
        }

        [Fact]
        public void CreateDbWhileDbNoExisted_makes_a_database_that_GetExistedDbNames_lists()
        {
            var db = NewDb(Db + "_create");
            var account = Account();
            // SyncStructure creates a table, so the database holds something when it is listed.
            Assert.True(SyncStructureTool.SyncStructure<FxPoint>(db, account));
            Assert.Contains(db, FreeSqlHelper.GetExistedDbNames(account));
            // a second call finds it and leaves it
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(db, account).IsSuccess);
        }

        [Fact]
        public void SyncStructure_creates_the_table_and_adds_the_column_a_newer_model_has()
        {
            var db = NewDb(Db + "_sync");
            var account = Account();
            var fsql = FreeSqlHelper.GetSpecificDbFreeSql(db, account);
            // the table as an older version of the program left it, with a row
            fsql.CodeFirst.SyncStructure(typeof(FxPoint));
            Assert.True(new BaseDbManager<FxPoint>(db, account).AddRange(new[] { Point("P1", 1, 1.5) }));

            // FxPointV2 maps to the same fx_point table but has SD. Syncing it must add that
            // column and keep the existing row.
            Assert.True(SyncStructureTool.SyncStructure<FxPointV2>(db, account));

            var manager = new BaseDbManager<FxPointV2>(db, account);
            Assert.True(manager.ListAll(out var rows));
            Assert.Equal("P1", Assert.Single(rows).POINT_NAME);
            // The row written before SD existed reads back 0 in the new column.
            Assert.Equal(0, rows[0].SD);
            // A new row's SD value must be written and read back through the added column, here
            // 0.25.
            Assert.True(manager.AddRange(new[] { new FxPointV2 { POINT_NAME = "P2", SD = 0.25, Time = DateTime.Today } }));
            Assert.True(manager.GetModel(t => t.POINT_NAME == "P2", out var p2));
            Assert.Equal(0.25, p2.SD);
        }

        [Fact]
        public void CheckTable_keeps_a_column_whose_name_differs_from_its_property_only_in_case()
        {
            var db = NewDb(Db + "_case");
            var account = Account();
            // the table as an older version of the program left it, its point name column in lower case, with a row
            FreeSqlHelper.GetSpecificDbFreeSql(db, account).CodeFirst.SyncStructure(typeof(FxPointLowerCase));
            Assert.True(new BaseDbManager<FxPointLowerCase>(db, account).AddRange(new[] { new FxPointLowerCase { point_name = "P1", Time = DateTime.Today } }));

            // CheckTable with the upper-case model must keep the lower-case column and its data.
            // The row must still read back through POINT_NAME.
            Assert.True(SyncStructureTool.CheckTable<FxPoint>(db, account));

            Assert.True(new BaseDbManager<FxPoint>(db, account).ListAll(out var rows));
            Assert.Equal("P1", Assert.Single(rows).POINT_NAME);
        }

        [Fact]
        public void SyncStructure_gives_the_table_the_index_the_model_names()
        {
            var db = NewDb(Db + "_index");
            var account = Account();
            Assert.True(SyncStructureTool.SyncStructure<FxPoint>(db, account));
            var indexes = SqlHelperFactory.GetSqlHelper(account).ListTableIndexs(FreeSqlHelper.GetSpecificDbFreeSql(db, account), db, "fx_point");
            // The name is compared in lower case because the engines may store the model's
            // "cycIndex" in different case. Its columns must keep the model's order, CYC then
            // POINT_NAME.
            var index = Assert.Single(indexes, i => i.IndexName.ToLower() == "fx_point_cycindex");
            Assert.Equal(new[] { "CYC", "POINT_NAME" }, index.Columns);
        }

        [Fact]
        public void BaseDbManager_inserts_queries_updates_deletes_and_counts()
        {
            var db = NewDb(Db + "_crud");
            var account = Account();
            Assert.True(SyncStructureTool.SyncStructure<FxPoint>(db, account));
            var manager = new BaseDbManager<FxPoint>(db, account);

            // Cycles are P1 3, P2 1, P3 2 and P4 4. Filtering CYC >= 2 and ordering by CYC gives
            // P3, P1, P4.
            Assert.True(manager.AddRange(new[] { Point("P1", 3, 1.0), Point("P2", 1, 2.0), Point("P3", 2, 3.0), Point("P4", 4, 4.0) }));
            Assert.True(manager.List(t => t.CYC >= 2 && !t.IsExcluded, t => t.CYC, out var list));
            Assert.Equal(new[] { "P3", "P1", "P4" }, list.Select(t => t.POINT_NAME));

            // P4 is excluded first. Then every CYC above 2 is lowered by one: P1 goes 3 to 2 and
            // P4 goes 4 to 3. The only excluded row therefore shows CYC 3, proving the second
            // update reached it.
            Assert.True(manager.Update(t => t.IsExcluded, true, t => t.POINT_NAME == "P4"));
            Assert.True(manager.Update(t => t.CYC, t => t.CYC - 1, t => t.CYC > 2));
            Assert.True(manager.List(t => t.IsExcluded, out var excluded));
            Assert.Equal(3, Assert.Single(excluded).CYC);

            // Deleting cycle 1 removes P2, leaving P1, P3 and P4, so the count is 3.
            Assert.True(manager.Delete(t => t.CYC == 1));
            Assert.True(manager.Count(t => t.CYC >= 0, out long count));
            Assert.Equal(3, count);
        }

        [Fact]
        public void A_failing_transaction_leaves_the_table_as_it_was()
        {
            var db = NewDb(Db + "_tran");
            var account = Account();
            Assert.True(SyncStructureTool.SyncStructure<FxPoint>(db, account));
            var manager = new BaseDbManager<FxPoint>(db, account);
            Assert.True(manager.AddRange(new[] { Point("P1", 1, 1.0) }));

            // Inside the transaction the manager adds P2 and deletes P1, then throws. The
            // exception must come out of Transaction, and neither change may remain.
            Assert.Throws<InvalidOperationException>(() => manager.fsql.Transaction(() =>
            {
                Assert.True(manager.AddRange(new[] { Point("P2", 2, 2.0) }));
                Assert.True(manager.Delete(t => t.POINT_NAME == "P1"));
                throw new InvalidOperationException("stop");
            }));

            Assert.True(manager.ListAll(out var rows));
            Assert.Equal("P1", Assert.Single(rows).POINT_NAME);
        }
    }

    /// <summary>The rules BaseDbManager's answers rest on, on both databases.</summary>
    public abstract class DbManagerRulesTests : DbJobsTests
    {
        private BaseDbManager<FxPoint> Manager(string name)
        {
            // Each call makes a fresh database from the name and fills it with three rows. JC-01
            // and jc-02 differ in case, and ST-01 has the largest N.
            var db = NewDb(Db + "_" + name);
            Assert.True(SyncStructureTool.SyncStructure<FxPoint>(db, Account()));
            var manager = new BaseDbManager<FxPoint>(db, Account());
            Assert.True(manager.AddRange(new[]
            {
                new FxPoint { POINT_NAME = "JC-01", CYC = 1, N = 1.0, Time = new DateTime(2024, 3, 1) },
                new FxPoint { POINT_NAME = "jc-02", CYC = 2, N = 2.0, Time = new DateTime(2024, 3, 2) },
                new FxPoint { POINT_NAME = "ST-01", CYC = 3, N = 3.0, Time = new DateTime(2024, 3, 3) },
            }));
            return manager;
        }

        [Fact]
        public void Predicates_with_captured_lists_and_string_calls_select_the_same_rows_as_in_memory()
        {
            var manager = Manager("where");
            var cycs = new List<int> { 1, 3 };
            var prefix = "jc";
            var since = new DateTime(2024, 3, 2);
            // The captured list {1, 3} picks cycles 1 and 3, ordered by CYC: JC-01, then ST-01.
            Assert.True(manager.List(t => cycs.Contains(t.CYC), t => t.CYC, out var inList));
            Assert.Equal(new[] { "JC-01", "ST-01" }, inList.Select(t => t.POINT_NAME));
            // Lower-casing matches "jc" in JC-01 and jc-02. The time bound drops JC-01 because its
            // time is a day before jc-02's, leaving only jc-02.
            Assert.True(manager.List(t => t.POINT_NAME.ToLower().Contains(prefix) && t.Time >= since, out var named));
            Assert.Equal("jc-02", Assert.Single(named).POINT_NAME);
            // "-0" sits at index 2 in all three names, so the OR keeps every row even though only
            // ST-01 has N above 2.5.
            Assert.True(manager.List(t => t.POINT_NAME.IndexOf("-0") == 2 || t.N > 2.5, t => t.CYC, out var either));
            Assert.Equal(3, either.Count);
        }

        [Fact]
        public void ListLimitDesc_gives_the_rows_with_the_largest_values()
        {
            // All rows pass CYC > 0. The two largest N values, 3.0 and 2.0, come back in
            // descending order.
            Assert.True(Manager("limit").ListLimitDesc(t => t.CYC > 0, t => t.N, 2, out var top));
            Assert.Equal(new[] { 3.0, 2.0 }, top.Select(t => t.N));
        }

        [Fact]
        public void GetModel_and_Max_without_a_matching_row_report_no_error()
        {
            var manager = Manager("none");
            // False with a null model and no LastException means only that no row matched, not
            // that the call failed.
            Assert.False(manager.GetModel(t => t.CYC == 99, out var model));
            Assert.Null(model);
            Assert.Null(manager.LastException);
            // Max over no rows still succeeds and yields 0.
            Assert.True(manager.Max(t => t.CYC, t => t.CYC > 99, out int max));
            Assert.Equal(0, max);
        }

        [Fact]
        public void A_missing_table_fails_the_call_and_keeps_the_error()
        {
            var db = NewDb(Db + "_missing");
            // No table is synced here, so fx_point does not exist in this database.
            var manager = new BaseDbManager<FxPoint>(db, Account());
            Assert.False(manager.CheckTable());
            Assert.NotNull(manager.LastException);
            // The failed count leaves count at 0.
            Assert.False(manager.Count(t => t.CYC > 0, out long count));
            Assert.Equal(0, count);
        }

        [Fact]
        public void IdentityDbManager_Add_gives_the_model_the_id_the_database_made()
        {
            var db = NewDb(Db + "_identity");
            Assert.True(SyncStructureTool.SyncStructure<FxLog>(db, Account()));
            var manager = new IdentityDbManager<FxLog>(db, Account());
            var first = new FxLog { Text = "a" };
            var second = new FxLog { Text = "b" };
            Assert.True(manager.Add(first));
            Assert.True(manager.Add(second));
            // Add fills each model's Id from the database; two inserts in a row get consecutive
            // values.
            Assert.Equal(first.Id + 1, second.Id);
            // Ordering by Id descending makes the second insert, "b", the one returned.
            Assert.True(manager.GetModelDesc(t => t.Id, t => t.Text != null, out var last));
            Assert.Equal("b", last.Text);
        }
    }

    /// <summary>
    /// MariaDB-only facts that depend on the server checking the password.
    /// </summary>
    public class MariaDbJobsTests : DbManagerRulesTests
    {
        protected override int DbType => 0;

        [Fact]
        public void TestConnection_fails_with_a_wrong_password()
        {
            FreeSqlHelper.ReleaseAllHelpers(Account());
            var result = FreeSqlHelper.TestConnection(Account("wrong-password"), "tmos");
            Assert.False(result.IsSuccess);
            // "Access denied" comes from the server's own refusal, carried in InnerException.
            Assert.Contains("Access denied", result.InnerException.Message);
        }

        [Fact]
        public void TestConnection_fails_with_a_wrong_password_while_the_right_account_is_cached()
        {
            FreeSqlHelper.ReleaseAllHelpers(Account());
            // Listing databases with the right account first leaves a helper cached for it.
            Assert.NotEmpty(FreeSqlHelper.GetExistedDbNames(Account()));
            // The wrong password must still fail, and the right account must keep working
            // afterwards.
            var result = FreeSqlHelper.TestConnection(Account("wrong-password"), "tmos");
            Assert.False(result.IsSuccess);
            Assert.NotEmpty(FreeSqlHelper.GetExistedDbNames(Account()));
        }
    }

    public class SqliteJobsTests : DbManagerRulesTests
    {
        /// <summary>
        /// Adds no facts of its own; it runs the inherited ones against SQLite.
        /// </summary>
        protected override int DbType => 2;
    }

    public class UnsupportedDbTests
    {
        [Fact]
        public void DaMeng_fails_with_a_message_that_no_driver_is_there()
        {
            // Type 3 has a port and user but no driver behind it, so the failure message names the
            // missing driver.
            var result = FreeSqlHelper.TestConnection(new DBAccount { DBType = 3, Port = 5236, UserID = "SYSDBA" }, "SYSDBA");
            Assert.False(result.IsSuccess);
            Assert.Contains("driver", result.InnerException.Message);
        }

        [Fact]
        public void An_unknown_database_type_is_refused()
        {
            // Type 9 matches no supported database type, so the connection test must fail.
            Assert.False(FreeSqlHelper.TestConnection(new DBAccount { DBType = 9 }).IsSuccess);
        }
    }
}
