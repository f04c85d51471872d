/*
 * Persists download platform settings from BasePlatformInfo together with a local IP and port in
 * fmos_downloadplatformInfo; the port starts at 0.
 */
using FreeSql.DataAnnotations;
using TsControlor.Manager;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_downloadplatformInfo")]
    public class DownLoadPlatformInfo : BasePlatformInfo, IDownLoadPlatformSettting, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

    
        public string LocalIp { get; set; } = string.Empty;

        public int LocalPort { get; set; } = 0;


        public DownLoadPlatformInfo()
        {
        }
    }
}
