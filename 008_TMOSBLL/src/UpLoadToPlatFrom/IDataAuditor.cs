using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 数据审核者
    /// </summary>
    public interface IDataAuditor
    {
        /// <summary>
        /// 数据审核，如果符合要求不会保存，如果不符合要求会抛出异常
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        void ReviewData(DataCollection dataCollection);
    }
}
