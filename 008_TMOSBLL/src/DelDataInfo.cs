using System.Collections.Generic;

namespace QuataLor.Base.TableStructure
{
    /// <summary>
    /// 要删除的一条观测: 周期, 测回, 测点与测站 (MsDataBLL.DeleteAsync)
    /// </summary>
    public class DelDataInfo
    {
        public int CYC { get; set; }
        public int CH { get; set; }
        public long PointId { get; set; }
        public long StationId { get; set; }
    }

    /// <summary>
    /// 删除的参数: 要删除的观测 (MsDataBLL.Delete)
    /// </summary>
    public class DeleteParam
    {
        public List<DelDataInfo> DelInfos { get; set; }
    }
}
