/*
 * Holds one raw instrument reading: station, round, target, horizontal and vertical angle in
 * degrees, slant distance, time, stated accuracies, target height, text angle forms and tilts. The
 * statistics code groups these readings by round and point name and splits them by face using Var.
 * The copy constructor takes every value from an IOriginalData except StationId, which keeps its
 * default of -1.
 */
using System;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Model
{
    public class BaseOriginalData
    {
        /// <summary>
        /// 虽然有StationId，但是StationName还是要有，为了查询更加快，而且数据导出导入也需要
        /// </summary>
        [Description("虽然有StationId，但是StationName还是要有，为了查询更加快，而且数据导出导入也需要")]
        [Pro(DisplayName = "测站名", IsMajorProperty = true, Index = 1)]
        public string StationName { get; set; } = string.Empty;

        [Pro(DisplayName = "测回", IsMajorProperty = true, Index = 2)]
        public int CH { get; set; } = 0;

        [Pro(DisplayName = "点名", IsMajorProperty = true, Index = 3)]
        public string POINT_NAME { get; set; } = string.Empty;

        [Pro(DisplayName = "测量Har(°)", Index = 4, IsMajorProperty = true, Unit = Unit.Deg)]
        public double Har { get; set; } = 0;

        /// <summary>
        /// The averaging code treats values below 180 as face left and values above 180 as face
        /// right.
        /// </summary>
        [Pro(DisplayName = "测量Var(°)", Index = 5, IsMajorProperty = true, Unit = Unit.Deg)]
        public double Var { get; set; } = 0;

        [Pro(DisplayName = "斜距", Index = 6, IsMajorProperty = true, Unit = Unit.M)]
        public double SD { get; set; } = 0;
        /// <summary>
        /// 测量时间，目前假设最小精度单位是分钟
        /// </summary>
        public virtual DateTime SEARCH_TIME { get; set; } = DateTime.Now;
        /// <summary>
        /// 这个是测量得到的数据，仪器很快就告诉我们要先行设置的仪器精度
        /// </summary>
        [Pro(DisplayName = "水平角中误差(″)", IsMajorProperty = false, Unit = Unit.Sec)]
        public double HarAcc { get; set; } = 0;

        [Pro(DisplayName = "竖直角中误差(″)", IsMajorProperty = false, Unit = Unit.Sec)]
        public double VarAcc { get; set; } = 0;

        [Pro(DisplayName = "斜距中误差(mm)", IsMajorProperty = false, Unit = Unit.MM)]
        public double SdAcc { get; set; } = 0;

        /// <summary>
        /// Defaults to -1 and is not set by the IOriginalData constructor.
        /// </summary>
        public long StationId { get; set; } = -1;

        [Pro(DisplayName = "目标高", IsMajorProperty = false, Unit = Unit.M)]
        public double TargetHeight { get; set; } = 0;

        [Pro(DisplayName = "测量Har(°.′″)", IsMajorProperty = false, Unit = Unit.DMS)]
        public string POINT_HAR { get; set; } = "0.0000";

        [Pro(DisplayName = "测量Var(°.′″)", IsMajorProperty = false, Unit = Unit.DMS)]
        public string POINT_VAR { get; set; } = "0.0000";
        /// <summary>
        /// 横倾
        /// </summary>
        [Pro(DisplayName = "横向倾斜(″)", IsMajorProperty = false, Unit = Unit.MM)]
        public double CrossIncl { get; set; } = 0;
        /// <summary>
        /// 竖倾
        /// </summary>
        [Pro(DisplayName = "纵向倾斜(″)", IsMajorProperty = false, Unit = Unit.MM)]
        public double LenIncl { get; set; } = 0;

        /// <summary>
        /// Leaves the defaults: empty names, zero numbers, "0.0000" text angles, and SEARCH_TIME
        /// set to the creation time.
        /// </summary>
        public BaseOriginalData() { }

        public BaseOriginalData(IOriginalData original)
        {
            this.StationName = original.StationName;
            this.CH = original.CH;
            this.POINT_NAME = original.POINT_NAME;
            this.Har = original.Har;
            this.Var = original.Var;
            this.SD = original.SD;
            this.SEARCH_TIME = original.SEARCH_TIME;
            this.HarAcc = original.HarAcc;
            this.VarAcc = original.VarAcc;
            this.SdAcc = original.SdAcc;
            this.TargetHeight = original.TargetHeight;
            this.POINT_HAR = original.POINT_HAR;
            this.POINT_VAR = original.POINT_VAR;
            this.CrossIncl = original.CrossIncl;
            this.LenIncl = original.LenIncl;
        }

        /// <summary>
        /// Computed on every read from the raw SD and Var; nothing is cached.
        /// </summary>
        public virtual double HD { get { return AngCoordCaculater.GetHD(this.SD, this.Var); } }

        /// <summary>
        /// Member-wise copy; the fields declared here are values or strings, so the copy and the
        /// original hold no shared mutable state from this class.
        /// </summary>
        public virtual BaseOriginalData Clone()
        {
            return (BaseOriginalData)this.MemberwiseClone();
        }
    }
}
