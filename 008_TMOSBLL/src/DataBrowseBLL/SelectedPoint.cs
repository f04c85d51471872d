/*
 * Study point row mapped to the fmos_studypoint table, with an added Remark that the column
 * mapping ignores; ReportBLL chooses points by an exact Remark match.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using AlveTix.OtherModel;
using System.Runtime.CompilerServices;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 选择的点
    /// </summary>
    [SimplifiedTable]
    [Table(Name = "fmos_studypoint")]
    public class SelectedPoint : PointRote, IChoosable
    {
        private string remark;

        /// <summary>
        /// 监测点类型
        /// </summary>
        [Column(IsIgnore = true)]
        public string Remark
        {
            get => remark;
            set
            {
                remark = value;
                // Raises a change notification on every assignment, even when the value is
                // unchanged.
                risPropertyChanged("Remark");
            }
        }
    }
}
