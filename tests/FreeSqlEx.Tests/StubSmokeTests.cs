using System;
using System.IO;
using System.Linq;
using FreeSql;
using FreeSql.DataAnnotations;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeSqlEx.Tests
{
    public enum Kind { A, B, C }

    [Table(Name = "smoke_item")]
    public class SmokeItem
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public string Name { get; set; }
        public int CYC { get; set; }
        public double Value { get; set; }
        public bool Flag { get; set; }
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; }
        public Kind Kind { get; set; }
        public double? Maybe { get; set; }
        [Column(IsIgnore = true)]
        public string Ignored { get; set; }
    }

    public class StubSmokeTests
    {
        private void Run(IFreeSql fsql, string table)
        {
            fsql.Ado.ExecuteNonQuery("DROP TABLE IF EXISTS smoke_item");
            fsql.CodeFirst.SyncStructure(typeof(SmokeItem));
            var t0 = new DateTime(2024, 5, 1, 10, 0, 0);
            for (int i = 0; i < 5; i++)
                fsql.Insert(new SmokeItem { Name = "P" + i, CYC = i, Value = i * 1.5, Flag = i % 2 == 0, Time = t0.AddHours(i), Kind = (Kind)(i % 3), Maybe = i == 2 ? (double?)null : i }).AsTable(n => table).ExecuteIdentity();
            var ids = new[] { 1L, 3L };
            var name = "p3";
            Assert.Equal(5, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Count());
            Assert.Equal(new[] { 4, 3 }, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.CYC > 2).OrderByDescending(s => s.CYC).ToList().Select(s => s.CYC).ToArray());
            Assert.Equal("P3", fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.Name.ToLower() == name).First().Name);
            Assert.Equal(2, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => ids.Contains(s.ID)).Count());
            Assert.Equal(3, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.Flag).Count());
            Assert.Equal(1, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.Maybe == null).Count());
            Assert.Equal(2, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.Kind == Kind.B).Count());
            Assert.Equal(2, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.Time >= t0.AddHours(3)).Count());
            Assert.Equal(t0.AddHours(4), fsql.Select<SmokeItem>().AsTable((ty, n) => table).Max(s => s.Time));
            Assert.Equal(0, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.CYC > 100).Max(s => s.CYC));
            Assert.Equal(Kind.C, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.CYC == 2).First().Kind);
            Assert.Equal(1, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Where(s => s.Name.IndexOf("3") >= 0).Count());
            Assert.Equal(3, fsql.Update<SmokeItem>().AsTable(n => table).Where(s => s.CYC >= 2).Set(s => s.CYC - 1).ExecuteAffrows());
            Assert.Equal(new[] { 0, 1, 1, 2, 3 }, fsql.Select<SmokeItem>().AsTable((ty, n) => table).OrderBy(s => s.CYC).ToList(s => s.CYC).ToArray());
            Assert.Equal(4, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Distinct().ToList(s => s.CYC).Count);
            var dt = fsql.Select<SmokeItem>().AsTable((ty, n) => table).ToDataTable();
            Assert.Equal(5, dt.Rows.Count);
            Assert.Throws<InvalidOperationException>(() => fsql.Transaction(() =>
            {
                fsql.Delete<SmokeItem>().AsTable(n => table).Where(s => s.CYC >= 0).ExecuteAffrows();
                throw new InvalidOperationException("roll back");
            }));
            Assert.Equal(5, fsql.Select<SmokeItem>().AsTable((ty, n) => table).Count());
            Assert.Equal(2, fsql.Delete<SmokeItem>().AsTable(n => table).Where(s => s.Flag == false).ExecuteAffrows());
            Assert.Single(fsql.Ado.Query<string>("SELECT Name FROM smoke_item WHERE CYC = 0"));
        }

        [Fact]
        public void Sqlite()
        {
            var file = Path.Combine(Path.GetTempPath(), "smoke_" + Guid.NewGuid().ToString("N") + ".db");
            using (var fsql = new FreeSqlBuilder().UseConnectionString(DataType.Sqlite, "Data Source=" + file + ";Attachs=smoke_att.db;Pooling=true;Max Pool Size=20").UseAutoSyncStructure(false).Build())
            {
                Run(fsql, "smoke_item");
            }
        }

        [Fact]
        public void MySql()
        {
            var cs = "Data Source = localhost;Port = 3306;User ID = root;Password = 123456;Initial Catalog = information_schema;Charset = gbk;Max pool size = 20;Min Pool Size = 5;Command Timeout = 180;Allow User Variables=True;SslMode = none";
            using (var sys = new FreeSqlBuilder().UseConnectionString(DataType.MySql, cs).Build())
            {
                if (!sys.DbFirst.GetDatabases().Contains("freesql_smoke")) sys.Ado.ExecuteNonQuery("CREATE DATABASE freesql_smoke DEFAULT CHARACTER SET gbk COLLATE gbk_chinese_ci");
            }
            using (var fsql = new FreeSqlBuilder().UseConnectionString(DataType.MySql, cs.Replace("information_schema", "freesql_smoke")).Build())
            {
                Run(fsql, "freesql_smoke.smoke_item");
            }
        }
    }
}
