/*
 * Extends StudyPoint with the names of the stations that measured the point, its inference modes,
 * and input angles and distance that read and write inherited fields. The vertical mode getter
 * reports IsControlPoint whenever the point is a control point, whatever value was stored. A
 * copying constructor takes coordinates, heights, name and the three point flags from an existing
 * StudyPoint.
 */
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 待推算的点
    /// </summary>
    public class InferApproCoord: StudyPoint
    {
        /// <summary>
        /// 哪些已知点作为测站测了该点
        /// </summary>
        public List<string> MeasureBySts { get; } = new List<string>();
        /// <summary>
        /// 推算模式
        /// </summary>
        public InferMode InferMode { get; set; }
        /// <summary>
        /// Backing value, returned only while IsControlPoint is false; a value set on a control
        /// point stays hidden until that flag is cleared.
        /// </summary>
        VerInferMode verInferMode;
        /// <summary>
        /// 该点高程平差模式
        /// </summary>
        public VerInferMode VerInferMode 
        { 
            get
            {
                if (this.IsControlPoint)
                    return VerInferMode.IsControlPoint;
                return verInferMode; 
            } 
            set { verInferMode = value; }
        }
        /// <summary>
        /// 输入的观测水平角，当使用第二类抽象环的时候
        /// </summary>
        public double InputHar { get => ExpectedLHar; set => ExpectedLHar = value; }
        /// <summary>
        /// 输入的观测竖直角，当使用第二类抽象环的时候
        /// </summary>
        public double InputVar { get => ExpectedLVar; set => ExpectedLVar = value; }
        /// <summary>
        /// 棱镜距，当使用第二类抽象环的时候
        /// </summary>
        public double InputSd { get => orglSd; set => orglSd = value; }
        public bool IsTargetHeightSet { get; set; } = false;

        public InferApproCoord()
        {

        }
        /// <summary>
        /// Copies only the listed members, so MeasureBySts, the modes, the inputs and
        /// IsTargetHeightSet keep their defaults.
        /// </summary>
        public InferApproCoord(StudyPoint sp) 
        {
            this.N = sp.N;
            this.E = sp.E;
            this.Z = sp.Z;
            this.TargetHeight = sp.TargetHeight;
            this.STATION_HIGHT = sp.STATION_HIGHT;
            this.POINT_NAME = sp.POINT_NAME;
            this.IsControlPoint = sp.IsControlPoint;
            this.IsStation = sp.IsStation;
            this.IsVerControlPoint = sp.IsVerControlPoint;
        }
    }
}
