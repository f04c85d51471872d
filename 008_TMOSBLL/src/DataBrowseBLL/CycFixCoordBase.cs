/*
 * Describes a base point set that is not stored per cycle: a name, the cycle from which it is
 * used, and its coordinate entries.
 */
using System.Collections.Generic;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 非周期存储的基点
    /// </summary>
    public class CycFixCoordBase
    {
        /// <summary>
        ///  基点名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 从几周期开始使用
        /// </summary>
        public int StartUseCyc { get; set; }

        public string Description
        {
            get
            {
                // Recomputed on each read from a localized format that takes Name and StartUseCyc.
                return FormatHelper.GetFormatString("PeriodBaseStartUseFormat", Name, StartUseCyc);
            }
        }

        public List<CycFixCoordinateBase> CycFixCoordinateBases { get; } = new List<CycFixCoordinateBase>();
    }
}
