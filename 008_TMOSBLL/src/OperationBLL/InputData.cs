/*
 * Records one measurement: the station and point names with their expected counterparts, the
 * averaged distance and angles, their corrections, the resulting N, E, Z, and several point flags.
 * It implements INotifyPropertyChanged, but no setter raises the event; RisPropertyChanged has to
 * be called after changes to announce every public property at once. IsChoosed starts true, so a
 * new record begins selected.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using TMOS_DAL.MODEL;
using TsControlor.Model;
using QuariLor;
using QuariLor.TraverseNet;

namespace TMOS_BLL.OperationBLL
{
    public class InputData : ICoordinate, INE,INotifyPropertyChanged
    {
        public bool IsChoosed
        {
            get { return isChoosed; }
            set { isChoosed = value; }
        }
        /// <summary>
        /// 测站名
        /// </summary>
        public string StationName { get; set; }
        /// <summary>
        /// 该次测量的点名
        /// </summary>
        public string POINT_NAME { get; set; }
        /// <summary>
        /// 原始点名（当闭合差大于误差限差后需要手动输入点名）
        /// </summary>
        public string OrglPointName { get; set; }
        /// <summary>
        /// 应测点的点名
        /// </summary>
        public string ExpectPointName { get; set; }
        /// <summary>
        /// 应测站名
        /// </summary>
        public string ExpectStationName { get; set; }
        /// <summary>
        /// 平均距离
        /// </summary>
        public double dAvgSD { get; set; }
        /// <summary>
        /// 平均水平角
        /// </summary>
        public double dAvgHar { get; set; }
        /// <summary>
        /// 平均竖直角
        /// </summary>
        public double dAvgVar { get; set; }
        /// <summary>
        /// 水平距离改正数
        /// </summary>
        public double HDCorrection { get; set; }
        /// <summary>
        /// 垂直距离改正数
        /// </summary>
        public double VDCorrection { get; set; }
        /// <summary>
        /// 跳站对空间和水平方向的影响（此方向应归算的测站上的方向值）
        /// </summary>
        public double HarCorrection { get; set; }
        /// <summary>
        /// 求得的N值
        /// </summary>
        public double N { get; set; }
        /// <summary>
        /// 求得的E值
        /// </summary>
        public double E { get; set; }
        /// <summary>
        /// 求得的Z值
        /// </summary>
        public double Z { get; set; }
        /// <summary>
        /// 对标签的引用
        /// </summary>
        public ReflectorDefine Reflector { get; set; } = null;

        public int PointId { get; set; }
        /// <summary>
        /// 是否为预设控制点
        /// </summary>
        [Description("是否为预设控制点")]
        public bool IsPreSetControlPoint { get; set; }
        public bool IsInitialPoint { get; set; }
        public bool IsPublicPoint { get; set; }
        public DateTime Time { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for one property name; the null-conditional call skips it when
        /// nothing is subscribed.
        /// </summary>
        protected void risPropertyChanged(string pro) 
        {
            PropertyChanged?.Invoke( this,new PropertyChangedEventArgs(pro));
        }
        public void RisPropertyChanged()
        {
             
            // GetProperties returns every public property, including Reflector and Time, so a
            // listener receives one notification per property, in an order the runtime does not
            // guarantee.
            PropertyInfo[] info = this.GetType().GetProperties();
            foreach (PropertyInfo item in info)
            {
                 this.risPropertyChanged(item.Name);
            }
        }
        /// <summary>
        /// Backing field for IsChoosed; it starts true, so every new record begins selected.
        /// </summary>
        private bool isChoosed = true;



    }
}
