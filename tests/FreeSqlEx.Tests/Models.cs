using System;
using FreeSql.DataAnnotations;

namespace FreeSqlEx.Tests
{
    // Test data: a small model of a measured point per cycle, the same table one version later with a column more, and
    // one earlier with the point name column in lower case.
    [Table(Name = "fx_point")]
    [Index("cycIndex", "CYC,POINT_NAME")]
    public class FxPoint
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public string POINT_NAME { get; set; }
        public int CYC { get; set; }
        public double N { get; set; }
        public bool IsExcluded { get; set; }
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; }
        [Column(IsIgnore = true)]
        public string Note { get; set; }
    }

    [Table(Name = "fx_point")]
    public class FxPointV2 : FxPoint
    {
        public double SD { get; set; }
    }

    [Table(Name = "fx_point")]
    public class FxPointLowerCase
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public string point_name { get; set; }
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; }
    }

    [Table(Name = "fx_log")]
    public class FxLog : Identity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long Id { get; set; }
        public string Text { get; set; }
    }
}
