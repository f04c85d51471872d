/*
 * Holds one raw observation, with angles both in numeric degrees and as DMS strings, plus
 * accuracies, tilt and target height. The copy constructor takes its values from any
 * IOriginalData. Clone makes an independent copy. HD is computed on each read from SD and the
 * numeric Var by AngCoordCaculater.GetHD, so it follows later edits to either.
 */
using QuariLor.Extend;
using System;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Model
{
    public class BaseOriginalData
    {
        /// <summary>
        /// Starts as an empty string rather than null, so string work on a fresh instance does not
        /// throw.
        /// </summary>
        [Pro(DisplayName = "测站名", IsMajorProperty = true, Index = 1)]
        [Description("虽然有StationId，但是StationName还是要有，为了查询更加快，而且数据导出导入也需要")]
        public string StationName { get; set; } = string.Empty;
        [Pro(DisplayName = "测回", IsMajorProperty = true, Index = 2)]
        public int CH { get; set; } = 0;
        [Pro(DisplayName = "点名", IsMajorProperty = true, Index = 3)]
        public string POINT_NAME { get; set; } = string.Empty;
        [Pro(DisplayName = "测量Har(°)", Index = 4, IsMajorProperty = true, Unit = Unit.Deg)]
        public double Har { get; set; } = 0;
        [Pro(DisplayName = "测量Var(°)", Index = 5, IsMajorProperty = true, Unit = Unit.Deg)]
        public double Var { get; set; } = 0;
        [Pro(DisplayName = "斜距", Index = 6, IsMajorProperty = true, Unit = Unit.M)]
        public double SD { get; set; } = 0;
        public virtual DateTime SEARCH_TIME { get; set; } = DateTime.Now;
        [Pro(DisplayName = "水平角中误差(″)", IsMajorProperty = false, Unit = Unit.Sec)]
        public double HarAcc { get; set; } = 0;
        [Pro(DisplayName = "竖直角中误差(″)", IsMajorProperty = false, Unit = Unit.Sec)]
        public double VarAcc { get; set; } = 0;
        [Pro(DisplayName = "斜距中误差(mm)", IsMajorProperty = false, Unit = Unit.MM)]
        public double SdAcc { get; set; } = 0;
        /// <summary>
        /// -1 marks a record with no station link. The copy constructor does not set it, so a
        /// copied record keeps -1.
        /// </summary>
        public long StationId { get; set; } = -1;
        [Pro(DisplayName = "目标高", IsMajorProperty = false, Unit = Unit.M)]
        public double TargetHeight { get; set; } = 0;
        [Pro(DisplayName = "测量Har(°.′″)", IsMajorProperty = false, Unit = Unit.DMS)]
        public string POINT_HAR { get; set; } = "0.0000";
        [Pro(DisplayName = "测量Var(°.′″)", IsMajorProperty = false, Unit = Unit.DMS)]
        public string POINT_VAR { get; set; } = "0.0000";
        [Pro(DisplayName = "横向倾斜(″)", IsMajorProperty = false, Unit = Unit.MM)]
        public double CrossIncl { get; set; } = 0;
        [Pro(DisplayName = "纵向倾斜(″)", IsMajorProperty = false, Unit = Unit.MM)]
        public double LenIncl { get; set; } = 0;
        public BaseOriginalData()
        {
        }
        /// <summary>
        /// A null original throws NullReferenceException on the first read. Only the listed fields
        /// are copied, so dN, dE, DoubleC, IndexError and the Max values of the source are dropped.
        /// </summary>
        public BaseOriginalData(IOriginalData original)
        {
            StationName = original.StationName;
            CH = original.CH;
            POINT_NAME = original.POINT_NAME;
            Har = original.Har;
            Var = original.Var;
            SD = original.SD;
            // SEARCH_TIME is virtual, so a derived override's setter runs here before that derived
            // constructor's body.
            SEARCH_TIME = original.SEARCH_TIME;
            HarAcc = original.HarAcc;
            VarAcc = original.VarAcc;
            SdAcc = original.SdAcc;
            TargetHeight = original.TargetHeight;
            POINT_HAR = original.POINT_HAR;
            POINT_VAR = original.POINT_VAR;
            CrossIncl = original.CrossIncl;
            LenIncl = original.LenIncl;
        }
        /// <summary>
        /// Hd by RobotObsP，减轻负担，这个不在app中使用
        /// </summary>
        public virtual double HD { get => AngCoordCaculater.GetHD(SD, Var); }
        /// <summary>
        /// MemberwiseClone keeps the runtime type, so the cast succeeds. Every field is a value
        /// type, DateTime or immutable string, so editing the copy never touches the original.
        /// </summary>
        public virtual BaseOriginalData Clone()
        {
            return MemberwiseClone() as BaseOriginalData;
        }
    }
}
