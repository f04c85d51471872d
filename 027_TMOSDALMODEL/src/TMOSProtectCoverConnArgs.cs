/*
 * Persists protection cover connection arguments from ProtectCoverConnArgs in
 * fmos_protectcoverconnargs, adding the owning instrument id, a cover name, a protocol name and
 * free user data.
 */
using FreeSql.DataAnnotations;
using TsControlor.Manager;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 防护罩连接参数类。
    /// </summary>
    [Table(Name = "fmos_protectcoverconnargs")]
    public class TMOSProtectCoverConnArgs : ProtectCoverConnArgs, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// UserData is limited to a 1000-character column.
        /// </summary>
        [Column(DbType = "varchar(1000)")]
        public string UserData { get; set; }

        public long InstrumentId { get; set; } = -1;

        public string ProtectCoverName { get; set; }

        public string Protocol { get; set; }


        public TMOSProtectCoverConnArgs() : base()
        {
        }
    }
}
