/*
 * Represents a cross-section row in fmos_section, extending BaseSection with its name, end point
 * names and owning task, plus in-memory points and ids that FreeSql ignores. GetLenght and
 * GetCenter derive size and centre from StudyPoints when at least two are loaded, and otherwise
 * fall back to the begin and end coordinates. IsChoosed and RisPropertyChanged raise
 * PropertyChanged so a bound list can refresh selection, coordinates and PointCount.
 */
using FreeSql.DataAnnotations;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TsControlor;
using TsControlor.BLL;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 断面
    /// </summary>
    [Table(Name = "fmos_section")]
    public class Section : BaseSection, IDentity, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 断面名
        /// </summary>
        [ProAttribute(DisplayName = "断面名")]
        public string NAME { get; set; } = string.Empty;
        

        /// <summary>
        /// 起点
        /// </summary>
        [ProAttribute(DisplayName = "起点名")]
        public string beginName { get; set; } = string.Empty;

        /// <summary>
        /// 终点
        /// </summary>
        [ProAttribute(DisplayName = "终点名")]
        public string EndName { get; set; } = string.Empty;

        /// <summary>
        /// 所属任务
        /// </summary>
        public long TaskId { get; set; } = -1;

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 测量点
        /// </summary>
        [Column(IsIgnore = true)]
        public List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>();

        /// <summary>
        /// 测量点ID
        /// </summary>
        [Column(IsIgnore = true)]
        public List<long> PointIds { get; } = new List<long>();

        [ProAttribute(DisplayName = "坐标轴E方向点名，作为备注")]
        public string EDirPointName { get; set; } = string.Empty;

        private bool isChoosed = false;

        /// <summary>
        /// 是否被选择
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get => isChoosed;
            set
            {
                isChoosed = value;
                // The event is raised on every assignment, even when the value does not change, so
                // each set refreshes the binding.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChoosed"));
            }


        }

        /// <summary>
        /// 测点个数
        /// </summary>
        [Column(IsIgnore = true)]
        public int PointCount
        {
            get => StudyPoints.Count;
        }

        public double GetLenght()
        {
            // Starting at double.MinValue means that if max is still there after the loops, no
            // pair was compared, which happens when there are fewer than two points.
            double max = double.MinValue;
            // Every ordered pair is compared, so each distance is computed twice. The result is
            // the largest N/E/Z Euclidean distance between any two points: (0,0,0) and (3,4,0)
            // give 5.
            for (var j = 0; j < StudyPoints.Count; j++)
            {
                for (var i = 0; i < StudyPoints.Count; i++)
                {
                    if (j == i)
                    {
                        continue;
                    }
                    //其实是计算间距最大的两个点
                    double n = StudyPoints[j].N - StudyPoints[i].N;
                    double e = StudyPoints[j].E - StudyPoints[i].E;
                    double z = StudyPoints[j].Z - StudyPoints[i].Z;
                    double dis = Math.Sqrt(n * n + e * e + z * z);
                    if (dis > max)
                    {
                        max = dis;
                    }

                }
            }

            // With zero or one point, the result is the distance between begin and end using N and
            // E only. For example, begin (0,0) and end (6,8) give 10.
            if (max == double.MinValue)
            {
                double n = this.EndN - BeginN;
                double e = this.EndE - BeginE;
                max = Math.Sqrt(n * n + e * e );
            }
            return max;
        }

        public Coordinate GetCenter()
        {
            Coordinate coordinate = new Coordinate();

            // Point coordinates are averaged only when there are two or more points. With one or
            // none, the midpoint of begin and end is used, and Z is not set here.
            if (this.StudyPoints.Count > 1)
            {
                coordinate.N = StudyPoints.Select(s => s.N).Average();
                coordinate.E = StudyPoints.Select(s => s.E).Average();
                coordinate.Z = StudyPoints.Select(s => s.Z).Average();
            }
            else
            {
                coordinate.E = (this.BeginE + this.EndE) / 2;
                coordinate.N = (this.BeginN + this.EndN) / 2;
            }
            return coordinate;

        }


        protected void risPropertyChanged(string pro)
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));

        }

        /// <summary>
        /// Raises the BaseSection coordinate names and PointCount, so a view can show a new count
        /// after StudyPoints is edited, because adding to the list raises nothing by itself.
        /// </summary>
        public void RisPropertyChanged()
        {
            risPropertyChanged("BeginN");
            risPropertyChanged("BeginE");
            risPropertyChanged("EndN");
            risPropertyChanged("EndE");
            risPropertyChanged("BaseN");
            risPropertyChanged("BaseE");

            risPropertyChanged("PointCount");
        }
    }
}
