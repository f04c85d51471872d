/*
 * Holds one backsight point for the instrument: its name is read through from the wrapped point,
 * and the reflector starts as the reflectorless setting.
 */
namespace TSUI
{
    using QuariLor.TraverseNet;
    using TsControlor.Model;

    /// <summary>
    /// 后视点
    /// </summary>
    public class BackSightPoint : IBackSightPoint
    {
        public string PointName => Point.POINT_NAME;

        /// <summary>
        /// 棱镜反光杆
        /// </summary>
        public ReflectorDefine Reflector { get; set; } = ReflectorDefine.REFLECTOR_LESS;

        public BaseCsPoint Point { get; set; } = new BaseCsPoint();
    }
}
