/*
 * Records that a point belongs to a point group in fmos_pointsinteam, storing both the group's
 * name and id and the point's name and id, plus an ordinal Idex and an importance flag. IsChoosed
 * and TypeOfPoint are screen-only and not stored.
 */
using FreeSql.DataAnnotations;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 组员，组员的进入和多组员拥有的方面都在这里完成
    /// </summary>
    [Table(Name = "fmos_pointsinteam")]
    public class PointMember : IDentity, INotifyPropertyChanged
    {
        /// <summary>
        /// 编号
        /// </summary>
        [Description("编号")]
        public int Idex { get; set; } = 0;
        /// <summary>
        /// 此点所在点组
        /// </summary>
        [Description("此点所在点组")]
        public string TEAM_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 此点所在点组
        /// </summary>
        [Description("此点所在点组")]
        public long TeamId { get; set; } = -1;
        /// <summary>
        /// 是否为重要的点
        /// </summary>
        [Description("是否为重要的点")]
        public bool IsImportant { get; set; } = false;
        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 改点的外键
        /// </summary>
        public long PointId { get; set; } = -1;
        
        [Column(IsIgnore = true)]
        public bool IsChoosed { get; set; }


        public PointMember()
        {
        }

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        [Column(IsIgnore = true)]
        public string TypeOfPoint { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Shallow copy; it also keeps the PropertyChanged subscribers of the source.
        /// </summary>
        public PointMember Clone()
        {
            return (PointMember)MemberwiseClone();
        }

        /// <summary>
        /// Announces only Idex; views bound to other members are not refreshed by this call.
        /// </summary>
        public void NotifyPropertiesChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Idex"));
        }
    }
}
