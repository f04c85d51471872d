/*
 * Turns stored StudyPoint records into measurement objects for resection. MonitorPoint copies a
 * point's coordinates and parses its stored angle strings into degrees. MonitorPointDetail adds
 * the reflector and prism height and builds a ResectionTarget. ReflectorArgs resolves reflector
 * settings to a TMOSReflectorDefine and prefers a matching built-in default.
 */
namespace TMOS_BLL.API
{
    using System.Linq;
    using QuariLor;
    using TMOS_DAL.MODEL;
    using TsControlor.BLL.Resection;
    using TsControlor.Model;

    public class MonitorPoint : ICoordinate, INE
    {
        public string PointName { get; set; }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }
        public double Har { get; set; }
        public double Var { get; set; }
        public double Sd { get; set; }
        public bool IsControlPoint { get; set; }

        /// <summary>
        /// Har and Var arrive as angle strings and are parsed to degrees, while Sd is copied
        /// unchanged, so the coordinates and the observation all come from the same stored record.
        /// </summary>
        public MonitorPoint(StudyPoint sp)
        {
            this.N = sp.N;
            this.E = sp.E;
            this.Z = sp.Z;
            this.Har = QuariLor.FormatHelper.ParseAngleToDegree(sp.orglHar);
            this.Var = QuariLor.FormatHelper.ParseAngleToDegree(sp.orglVar);
            this.Sd = sp.orglSd;
            this.PointName = sp.POINT_NAME;
            this.IsControlPoint = sp.IsControlPoint;
        }

        public MonitorPoint()
        {

        }
    }



    public class MonitorPointDetail : MonitorPoint
    {
        public MonitorPointDetail() : base()
        {

        }

        public MonitorPointDetail(StudyPoint sp) : base(sp)
        {
            // A point stored without a reflector leaves Reflector null, and GetResectionTarget
            // then uses default reflector arguments.
            if (sp.Reflector != null)
            {
                this.Reflector = new ReflectorArgs() { Name = sp.Reflector.NAME, PrismConst = sp.Reflector.Prism_Constant, ReflectorType = (int)sp.Reflector.RefressType };
            }
            this.PrismHeight = sp.TargetHeight;
        }

        public ReflectorArgs Reflector { get; set; }

        public double PrismHeight { get; set; }

        /// <summary>
        /// The angles go through GetLeftHar and GetLeftVar only when a slope distance exists (Sd
        /// &gt; 0); with Sd of zero or less the parsed angles are used as they are. The same final
        /// h feeds AvgHar, dAvgHar and AdjustAngle, and the horizontal and vertical distances are
        /// derived from Sd and the final v.
        /// </summary>
        public ResectionTarget GetResectionTarget()
        {
            var h = this.Har;
            var v = this.Var;
            if (this.Sd > 0)
            {
                h = QuariLor.AngCoordCaculater.GetLeftHar(h, v);
                v = QuariLor.AngCoordCaculater.GetLeftVar(v);
            }
            // A fresh ReflectorArgs has prism constant 0 and type 0, and GetReflectorDefine looks
            // these up among the defaults.
            return new ResectionTarget(this, (this.Reflector ?? new ReflectorArgs()).GetReflectorDefine())
            {
                Target = new QuariLor.TraverseNet.BaseCsPoint(this) { POINT_NAME = PointName },
                POINT_NAME = PointName,
                TargetHeight = this.PrismHeight,
                AvgHar = QuariLor.FormatHelper.DegreeAngToStringAng(h, 1, QuariLor.AngleStrFormat.NORMAL_ANGLE),
                dAvgHar = h,

                AvgVar = QuariLor.FormatHelper.DegreeAngToStringAng(v, 1, QuariLor.AngleStrFormat.NORMAL_ANGLE),
                dAvgVar = v,

                dAvgSD = this.Sd,

                AdjustAngle = h,
                IsControlPoint = this.IsControlPoint,
                AvgHD = QuariLor.AngCoordCaculater.GetHD(this.Sd, v),
                AvgVD = QuariLor.AngCoordCaculater.GetVD(this.Sd, v),
                StationName = "后交测站",
                IsChoosed = true
            };
        }
    }

    public class ReflectorArgs
    {
        public string Name { get; set; }

        public double PrismConst { get; set; }

        public int ReflectorType { get; set; } = 0;

        /// <summary>
        /// Matching ignores Name and needs exact double equality on the prism constant and the same
        /// type code, so a PrismConst of -25.4 matches only a default storing exactly -25.4. With
        /// no match, a new unsaved define is built that carries this Name and is marked as a 360
        /// prism.
        /// </summary>
        public TMOSReflectorDefine GetReflectorDefine()
        {
            var def =
            TMOSReflectorDefineBLL.DefaultReflectors.FirstOrDefault(t => t.Prism_Constant == PrismConst && (int)t.RefressType == ReflectorType);
            if (def != null)
                return def;

            return new TMOSReflectorDefine()
            {
                NAME = Name,
                Prism_Constant = PrismConst,
                RefressType = (TsControlor.CMD.ReflectorType)ReflectorType,
                PrismType = TsControlor.CMD.BAP_PRISMTYPE.THREESIXTY
            };
        }

    }


}
