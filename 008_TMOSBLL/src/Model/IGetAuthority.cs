using System;
using WupiConmuniation;

namespace TMOS_BLL.Model
{
    /// <summary>
    /// Checks the licence dongle and reads its authority data and expiry.
    /// </summary>
    public interface IGetAuthority
    {
        /// <summary>
        /// 返回是否加密狗已经插入
        /// </summary>
        /// <returns></returns>
        bool IsSolfwareDogInsert();

        /// <summary>
        /// 网win卡中写入数据
        /// </summary>
        /// <returns></returns>
        bool Get(out Authority authority);

        /// <summary>
        /// 获取截止日期
        /// </summary>
        /// <returns></returns>
        DateTime GetTimeOut();

        /// <summary>
        /// The error text from the last check that failed.
        /// </summary>
        string LastError { get; set; }

        /// <summary>
        /// A list of the dongle boxes found.
        /// </summary>
        string BoxList { get; }
    }
}
