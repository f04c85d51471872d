/*
 * Describes one project in fmos_project: name, database name, owner, creation time, remarks, a
 * startup flag, display precision settings, and two map points plus a rotation for placing its
 * base image. ToString returns the project name, so lists show it directly. PointCount and
 * TaskCount are held only in memory and announced through UpdateState, while RisPropertyChanged
 * raises an event for every public property.
 */
using System;
using System.ComponentModel;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_project")]
    public class TMOSProject : IDentity, INotifyPropertyChanged
    {
        /// <summary>
        /// ID
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public override string ToString()
        {
            return ProjectName;
        }

        #region  图形辅助设置属性

        /// <summary>
        /// Two pairs of map values for the base image, both 0 by default.
        /// </summary>
        public double ImageMapX1 { get; set; } = 0;
        public double ImageMapY1 { get; set; } = 0;

        public double ImageMapX2 { get; set; } = 0;
        public double ImageMapY2 { get; set; } = 0;
        /// <summary>
        /// 图片旋转角度
        /// </summary>
        public double RotateAngle { get; set; } = 0;
        #endregion

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; } = string.Empty;
        /// <summary>
        /// 项目使用的数据库
        /// </summary>
        public string DBName { get; set; } = string.Empty;
        /// <summary>
        /// 数据所有者
        /// </summary>
        public string Owner { get; set; } = string.Empty;
        /// <summary>
        /// 创建时间
        /// </summary>
        [Column(DbType = "datetime")]
        public DateTime BuildData { get; set; } = DateTime.Now;
        /// <summary>
        /// 备注
        /// </summary>
        public string ReMark { get; set; } = string.Empty;

        /// <summary>
        /// 不允许自动启动项目，在程序启动时将不允许自动重新创建任务
        /// </summary>
        public bool NotAllowAutoStartUp { get; set; } = false;

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        [Description("学习点+控制点数")]
        ///<sumary>
        ///学习点+控制点数
        ///</sumary>
        [Column(IsIgnore = true)]
        public int PointCount { get; set; }

        [Description("学习点+控制点数")]
        ///<sumary>
        ///学习点+控制点数
        ///</sumary>
        [Column(IsIgnore = true)]
        public int TaskCount { get; set; }

        /// <summary>
        /// Announces only the two counters, since their setters raise nothing. Call this after
        /// assigning them.
        /// </summary>
        public void UpdateState()
        {
            risPropertyChanged("PointCount");
            risPropertyChanged("TaskCount");

        }

        protected void risPropertyChanged(string pro)
        {
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(pro));
            }
        }

        public void RisPropertyChanged()
        {

            System.Reflection.PropertyInfo[] pArray = this.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo p in pArray)
            {
                risPropertyChanged(p.Name);
            }
        }
        #endregion

        /// <summary>
        /// The setter below ignores negative values and keeps the old one, so coordinate precision
        /// is never below 0. The default is 4.
        /// </summary>
        private int nCoordinatePre = 4;
        /// <summary>
        /// 坐标单位精度
        /// </summary>
        public int NCoordinatePre { get => nCoordinatePre; set { if (value < 0) { return; } this.nCoordinatePre = value; } }

        /// <summary>
        /// The same rule applies to change values: the default is 2, and setting -1 leaves the
        /// value unchanged.
        /// </summary>
        private int nVariationPre = 2;
        /// <summary>
        /// 变形量单位精度
        /// </summary>
        public int NVariationPre { get => nVariationPre; set { if (value < 0) { return; } this.nVariationPre = value; } }

        [Column(IsIgnore = true)]
        public string ProjectImageUrl
        {
            get
            {
                // Built from the application base directory. A project named P gives the base
                // directory followed by BackUpFiles\P\BaseMap.jpg. The file is not checked for
                // existence.
                return AppDomain.CurrentDomain.BaseDirectory + "BackUpFiles\\" + this.ProjectName + "\\BaseMap.jpg";
            }
        }
        public TMOSProject Clone()
        {
            // MemberwiseClone also copies the PropertyChanged delegate, so the clone raises events
            // to the same handlers as the original.
            return (TMOSProject)this.MemberwiseClone();
        }
    }
}
