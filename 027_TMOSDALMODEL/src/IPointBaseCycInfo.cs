/*
 * Per-point base-cycle record: point ID, base cycle number and an InheritAc flag.
 */
namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 点的基准周期信息
    /// </summary>
    public interface IPointBaseCycInfo
    {
        long PointId { get; set; }

        int BaseCyc { get; set; }

        bool InheritAc { get; set; }
    }
}
