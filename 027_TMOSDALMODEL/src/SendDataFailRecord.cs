/*
 * Records one failed data send in fmos_senddatafailrecord for a task, cycle and platform entry,
 * along with how many retries followed the first attempt.
 */
using FreeSql.DataAnnotations;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_senddatafailrecord")]
    public class SendDataFailRecord : IDentity
    {
        public int CYC { get; set; } = 0;
        public long TaskId { get; set; } = -1;
        [Description("重新尝试次数，不包括第一次")]
        public int ReTryTime { get; set; } = 0;
        public long PlatFormInfoId { get; set; } = -1;

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
    }



}
