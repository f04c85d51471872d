/*
 * Computes per-period deformation values for monitored points: the "this" change against the
 * nearest earlier period of the same point, and the accumulated change against a bound base
 * period, plus daily rates from both. ThisVariation picks reference records from the supplied
 * earlier periods and passes them to This_Subtraction. AcVariation resolves each binding through
 * GetAcVariationBasies and GetAcVariationBase, which search the VerBaseDatas lists first, then
 * query cycBLL, and record misses in NoExistedAdjustedDatas so that repeated misses only broadcast
 * a message. CalSubtractionSpeed divides by day counts that the subtraction methods fill in, so it
 * has to run after them.
 */
using QuariLor;
using System;
using System.Linq;
using System.Collections.Generic;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;
using TMOS_BLL.Model.MathMethod.Adjust;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    /// Reference snapshot of one point in one period: its coordinates and averaged observations,
    /// which the subtraction methods read as the "base" side.
    /// </summary>
    public class BaseVariationPoint : IBaseVariationPoint
    {
        public int CYC { get; set; }
        public long PointId { get; set; }
        public DateTime Time { get; set; }
        public bool IsControlPoint { get; set; }
        public double N_NoProjection { get; set; }
        public double E_NoProjection { get; set; }
        public double Z_NoProjection { get; set; }
        public double dAvgHar { get; set; }
        public double dAvgVar { get; set; }
        public double dAvgSD { get; set; }
        /// <summary>
        /// Defaults to -1, so an instance built without a Cyc matches only current records whose
        /// StationId is also -1 in the station comparisons.
        /// </summary>
        public long StationId { get; set; } = -1;
        public bool IsVerControlPoint { get; set; }

        public BaseVariationPoint()
        { }

        /// <summary>
        /// When cycBase is null, every property keeps its default, including StationId = -1.
        /// </summary>
        public BaseVariationPoint(TMOS_DAL.MODEL.Cyc cycBase)
        {
            if (cycBase != null)
            {
                this.CYC = cycBase.CYC;
                this.N_NoProjection = cycBase.N_NoProjection;
                this.E_NoProjection = cycBase.E_NoProjection;
                this.Z_NoProjection = cycBase.Z_NoProjection;
                this.IsControlPoint = cycBase.IsControlPoint;
                this.PointId = cycBase.PointId;
                this.Time = cycBase.Time;
                this.dAvgHar = cycBase.dAvgHar;
                this.dAvgVar = cycBase.dAvgVar;
                this.dAvgSD = cycBase.dAvgSD;
                this.StationId = cycBase.StationId;
            }
        }
    }
    /// <summary>
    /// Adds inherited accumulated offsets, which Ac_Subtraction adds to the accumulated
    /// differences; they stay 0 unless GetAcVariationBase finds an inherited record.
    /// </summary>
    public class AcVariationBase : BaseVariationPoint
    {
        public AcVariationBase()
        { }
        public AcVariationBase(TMOS_DAL.MODEL.Cyc cycBase) : base(cycBase)
        { }
        public double Inherit_dN { get; set; }
        public double Inherit_dE { get; set; }
        public double Inherit_dZ { get; set; }
    }
    /// <summary>
    /// Lookup lists shared by the accumulated-change calls; records found in the database are
    /// appended here, so passing the same instance again avoids repeated queries. 300 is only an
    /// initial capacity.
    /// </summary>
    public class VerBaseDatas
    {
        public List<Cyc> LastCycs { get; } = new List<Cyc>(300);
        internal List<Cyc> MostLikelyBaseCycs { get; } = new List<Cyc>(300);
        internal List<Cyc> MostLikelyInheritCycs { get; } = new List<Cyc>(300);
    }
    public class CalVariationBLL
    {
        CycBLL cycBLL;
        CycBindingBaseKeyBLL Cbbkbll;
        TMOSTask task;
        string OpenningDB;
        public Action<string, object> MsgBroadCast { get; set; }
        /// <summary>
        /// The sender argument is not forwarded; listeners always receive this instance as the
        /// sender.
        /// </summary>
        void risMsgBroadCast(string msg, object sender = null)
        {
            if (MsgBroadCast != null)
                MsgBroadCast(msg, this);
        }
        public TMOSTask Task
        {
            get
            {
                return task;
            }
            set
            {
                // A null task leaves the previously built helpers in place; a non-null one
                // rebuilds both with the current OpenningDB.
                task = value;
                if (value != null)
                {
                    Cbbkbll = new CycBindingBaseKeyBLL(OpenningDB) { MsgBroadCast = risMsgBroadCast };
                    cycBLL = new CycBLL(value.GetAdjustorName(), OpenningDB) { MsgBroadCast = risMsgBroadCast };
                }
            }
        }
        /// <summary>
        /// Point/period pairs already known to have no data. This class never clears the list, so a
        /// miss is remembered for the lifetime of the instance and later lookups for it skip the
        /// database.
        /// </summary>
        public List<NotExistedAdjustedPoint> NoExistedAdjustedDatas { get; set; } = new List<NotExistedAdjustedPoint>(1);
        public CalVariationBLL(TMOSTask task, string OpenningDB)
        {
            // Must be assigned before Task, because the Task setter reads OpenningDB to build the
            // helpers.
            this.OpenningDB = OpenningDB;
            Task = task;
        }
        public void ThisVariation(IEnumerable<IThisVariation> oneCycData, List<Cyc> lastCycs, bool calControlPoint = false)
        {
            // Only the first record's CYC is checked, so a batch is treated as period 1 whenever
            // its first element is.
            if (oneCycData.Count() == 0)
                return;
            //首期不参与计算
            if (oneCycData.First().CYC == 1)
                return;
            List<IBaseVariationPoint> baseCycData = new List<IBaseVariationPoint>();
            //找出点次相同的
            foreach (var thisCycData in oneCycData)
            {
                // For each current point, keep the earlier record whose CYC is closest; e.g.
                // current CYC 5 with base records at 3 and 4 gives differences 2 and 1, so period
                // 4 is chosen.
                int minDifference = int.MaxValue;
                Cyc tMin = null;
                foreach (var tBase in lastCycs)
                {
                    if (thisCycData.PointId == tBase.PointId)
                    {
                        int tempDifference = thisCycData.CYC - tBase.CYC;
                        if (tempDifference < minDifference)
                        {
                            minDifference = tempDifference;
                            tMin = tBase;
                        }
                    }
                }
                if (tMin != null)
                {
                    // A second pass adds every record of that point at the chosen period, because
                    // one point can hold several records per period (for example from different
                    // stations), which This_Subtraction tells apart by StationId.
                    foreach (var tBase in lastCycs)
                    {
                        if (thisCycData.PointId == tBase.PointId)
                        {
                            if (tBase.CYC == tMin.CYC)
                                baseCycData.Add(new BaseVariationPoint(tBase));
                        }
                    }
                }
            }
            This_Subtraction(oneCycData, baseCycData, calControlPoint);
        }
        /// <summary>
        /// 计算累计变化量，如果给定的基准周期中，没有找到的话，再去数据库中找
        /// </summary>
        /// <param name="oneCycData"></param>
        /// <param name="bindInfo"></param>
        /// <param name="verBaseDatas"></param>
        /// <param name="calControlPoint"></param>
        [System.ComponentModel.Description("计算累计变化量，如果给定的基准周期中，没有找到的话，再去数据库中找")]
        public void AcVariation(IEnumerable<IAcVariation> oneCycData, IEnumerable<CycBindingBaseKey> bindInfo, VerBaseDatas verBaseDatas, bool calControlPoint = false)
        {
            if (oneCycData.Count() == 0)
                return;
            //首期不参与计算
            if (oneCycData.First().CYC == 1)
                return;
            var acBaseData = new List<AcVariationBase>(bindInfo.Count());
            ProgressDescription pd = new ProgressDescription(bindInfo.Count(), 1, FormatHelper.GetWord("Calculate_the_cumulative_change_amount"));

            // Bindings for points absent from the current data are skipped and do not advance the
            // progress value, so pd.Value can end below the total it was created with.
            foreach (var v in bindInfo)
            {
                if (oneCycData.FirstOrDefault(t => t.PointId == v.PointId) == null)
                    continue;
                pd.Value++;
                OnProgressChanged?.Invoke(pd);

                var temp = GetAcVariationBasies(v, verBaseDatas);
                if (temp != null && temp.Count > 0)
                {
                    acBaseData.AddRange(temp);
                }
            }
            Ac_Subtraction(oneCycData, acBaseData, calControlPoint);
        }
        List<AcVariationBase> GetAcVariationBasies(CycBindingBaseKey v, VerBaseDatas verBaseDatas)
        {
            // BaseKey must parse as an integer period number; otherwise the binding contributes no
            // base data.
            if (!int.TryParse(v.BaseKey, out int baseCyc))
                return null;
            List<Cyc> Tq;
            Tq = verBaseDatas.MostLikelyBaseCycs.Where(p => p.PointId == v.PointId && p.CYC == baseCyc).ToList();
            if (Tq.Count == 0)
            {
                // A pair already recorded as missing only re-broadcasts the message and skips the
                // database query.
                if (NoExistedAdjustedDatas.FirstOrDefault(t => t.PointId == v.PointId && t.Cyc == baseCyc) != null)
                {
                    risMsgBroadCast(FormatHelper.GetWord("PointNoPeroidDataAtThePeroidAndSetAcVarZero", v.POINT_NAME, v.BaseKey));
                    return null;
                }
                var pid = v.PointId;
                var taskId = Task.ID;
                // A failed query and an empty result are both treated as missing; the pair is
                // recorded so later calls stop at the check above.
                if (!cycBLL.List(t => t.TaskId == taskId &&
                t.CYC == baseCyc && t.PointId == pid, out Tq)
                || Tq.Count == 0)
                {
                    risMsgBroadCast(FormatHelper.GetWord("PointNoPeroidDataAtThePeroidAndSetAcVarZero", v.POINT_NAME, v.BaseKey));
                    NoExistedAdjustedDatas.Add(new NotExistedAdjustedPoint()
                    {
                        PointName = v.POINT_NAME,
                        Cyc = baseCyc,
                        PointId = pid
                    });
                    return null;
                }
                // Database hits get CheckNoProjectionCoord before they are cached and used as
                // bases.
                Tq.ForEach(t => t.CheckNoProjectionCoord());
                verBaseDatas.MostLikelyBaseCycs.AddRange(Tq);
            }
            var result = new List<AcVariationBase>(Tq.Count);
            foreach (var cycBase in Tq)
            {
                result.Add(GetAcVariationBase(v, verBaseDatas, cycBase));
            }
            return result;
        }
        /// <summary>
        /// Builds the base for one record and, when inheritance is configured, fills
        /// Inherit_dN/dE/dZ. Inheritance applies only if InheritAc is set and InheritCyc parses to
        /// something other than -1. InheritPointId -1 means inherit from the same point; otherwise
        /// from InheritPointId. Each branch searches the inherit list, then the base list, then the
        /// missing list, and finally the database.
        /// </summary>
        AcVariationBase GetAcVariationBase(CycBindingBaseKey v, VerBaseDatas verBaseDatas, Cyc cycBase)
        {
            AcVariationBase temp = new AcVariationBase(cycBase);
            if (!v.InheritAc)
                return temp;
            if (!int.TryParse(v.InheritCyc, out int inheritCyc) || inheritCyc == -1)
                return temp;
            Cyc icyc = null;
            if (v.InheritPointId != -1)
            {
                icyc = verBaseDatas.MostLikelyInheritCycs.FirstOrDefault(t => t.CYC == inheritCyc && t.PointId == v.InheritPointId);
                icyc = icyc ?? verBaseDatas.MostLikelyBaseCycs.FirstOrDefault(t => t.CYC == inheritCyc && t.PointId == v.InheritPointId);
                if (icyc == null)
                {
                    if (NoExistedAdjustedDatas.FirstOrDefault(t => t.PointId == v.InheritPointId && t.Cyc == inheritCyc) != null)
                    {
                        risMsgBroadCast(FormatHelper.GetWord("PointNoPeroidDataAtThePeroidAndSetAcVarZero", v.POINT_NAME, v.BaseKey));
                        return temp;
                    }
                    // On a failed lookup the inherit pair is recorded as missing and the base is
                    // returned without inherited offsets.
                    if (!cycBLL.GetModel(t => t.TaskId == Task.ID && t.CYC == inheritCyc && t.PointId == v.InheritPointId, out icyc))
                    {
                        NoExistedAdjustedDatas.Add(new NotExistedAdjustedPoint()
                        {
                            PointName = v.InheritPoint,
                            Cyc = inheritCyc,
                            PointId = v.InheritPointId
                        });
                        risMsgBroadCast(FormatHelper.GetWord("CanNotFoundPointAtPeriodAndCannnotInherVarFormat", v.InheritCyc, v.InheritPoint, v.POINT_NAME));
                    }
                }
                else
                {
                    verBaseDatas.MostLikelyInheritCycs.Add(icyc);
                    verBaseDatas.MostLikelyBaseCycs.Add(icyc);
                }
            }
            else
            {
                icyc = verBaseDatas.MostLikelyInheritCycs.FirstOrDefault(t => t.CYC == inheritCyc && t.PointId == v.PointId);
                icyc = icyc ?? verBaseDatas.MostLikelyBaseCycs.FirstOrDefault(t => t.CYC == inheritCyc && t.PointId == v.PointId);
                if (icyc == null)
                {
                    if (NoExistedAdjustedDatas.FirstOrDefault(t => t.PointId == v.PointId && t.Cyc == inheritCyc) != null)
                    {
                        risMsgBroadCast(FormatHelper.GetWord("PointNoPeroidDataAtThePeroidAndSetAcVarZero", v.POINT_NAME, v.BaseKey));
                        return temp;
                    }
                    // A successful same-point database lookup is cached in both lists for later
                    // bindings.
                    if (!cycBLL.GetModel(t => t.TaskId == Task.ID && t.CYC == inheritCyc && t.PointId == v.PointId, out icyc))
                    {
                        risMsgBroadCast(FormatHelper.GetWord("CannotFoundPeroidDataOfPointAndCannotInhVarFormat", v.InheritCyc, v.POINT_NAME, v.POINT_NAME));
                        NoExistedAdjustedDatas.Add(new NotExistedAdjustedPoint()
                        {
                            PointName = v.POINT_NAME,
                            Cyc = inheritCyc,
                            PointId = v.PointId
                        });
                    }
                    else
                    {
                        verBaseDatas.MostLikelyInheritCycs.Add(icyc);
                        verBaseDatas.MostLikelyBaseCycs.Add(icyc);
                    }
                }
            }
            // Copies the inherited record's own accumulated differences, so the accumulated chain
            // continues from that record's values.
            if (icyc != null)
            {
                temp.Inherit_dN = icyc.Ac_dN_NoProjection;
                temp.Inherit_dE = icyc.Ac_dE_NoProjection;
                temp.Inherit_dZ = icyc.Ac_dZ_NoProjection;
            }
            return temp;
        }
        /// <summary>
        /// 计算变化量
        /// </summary>
        /// <param name="thisCycData"></param>
        public static void This_Subtraction(IEnumerable<IThisVariation> thisCycData, IEnumerable<IBaseVariationPoint> baseCYCs, bool calCalControlPoint = false)
        {
            // The first base record with a matching PointId sets the coordinate differences; later
            // matches only update the day count and the station-based angle differences.
            // Coordinates are multiplied by 1000 before subtracting: e.g. N 100.0123 against
            // 100.0100 gives This_dN ≈ 2.3.
            foreach (var tThis in thisCycData)
            {
                bool isSetBase = false;
                foreach (var tBase in baseCYCs)
                {
                    if (tThis.PointId != tBase.PointId)
                        continue;
                    if (!isSetBase)
                    {
                        isSetBase = true;
                        // Plan differences are skipped for control points, and height differences
                        // for height control points, unless calCalControlPoint is set; skipped
                        // fields keep their existing values.
                        if (calCalControlPoint || !tThis.IsControlPoint)
                        {
                            tThis.This_dN = tThis.N_NoProjection * 1000 - tBase.N_NoProjection * 1000;
                            tThis.This_dE = tThis.E_NoProjection * 1000 - tBase.E_NoProjection * 1000;
                            // This_dNE is computed only while it is still 0, so a value already
                            // present on the record is kept.
                            if (tThis.This_dNE == 0)
                                tThis.This_dNE = Math.Sqrt(tThis.This_dN * tThis.This_dN + tThis.This_dE * tThis.This_dE);
                        }
                        if (calCalControlPoint || !tThis.IsVerControlPoint)
                            tThis.This_dZ = tThis.Z_NoProjection * 1000 - tBase.Z_NoProjection * 1000;
                    }
                    // Keeps the largest whole-day gap across the matched base records; the cast
                    // truncates, so a 2.9-day gap counts as 2.
                    var tDay = (int)(tThis.Time - tBase.Time).TotalDays;
                    if (tDay > tThis.DaysToLastCyc)
                        tThis.DaysToLastCyc = tDay;
                    if(tThis.StationId == tBase.StationId)
                    {
                        // Angle differences are valid only between observations from the same
                        // station. The horizontal angle goes through GetdAzimuth rather than a
                        // plain subtraction, and angles are multiplied by 3600. The loop stops at
                        // the first station match.
                        tThis.This_dAvgHar = AngCoordCaculater.GetdAzimuth(tThis.dAvgHar, tBase.dAvgHar) * 3600;
                        tThis.This_dAvgVar = tThis.dAvgVar * 3600 - tBase.dAvgVar * 3600;
                        tThis.This_dAvgSd = tThis.dAvgSD * 1000 - tBase.dAvgSD * 1000;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 计算变化速率
        /// </summary>
        /// <param name="cyc"></param>
        public static void CalSubtractionSpeed(CulCyc cyc)
        {
            // Both rate methods read day counts that This_Subtraction and Ac_Subtraction set, so
            // those must run first.
            CalThisSubtractionSpeed(cyc);
            CalAcSubtractionSpeed(cyc);
        }
        public event ProgressChange OnProgressChanged;

        private static void CalThisSubtractionSpeed(IThisVariation ThisCYC)
        {
            var a = ThisCYC.DaysToLastCyc;
            // Any gap below one day, including 0 and negative gaps, uses the difference itself as
            // the rate and avoids dividing by zero; otherwise e.g. This_dN 6 over 3 days gives 2
            // per day.
            if (a == 0 || a < 1)
            {
                ThisCYC.This_dNspd = ThisCYC.This_dN;
                ThisCYC.This_dEspd = ThisCYC.This_dE;
                ThisCYC.This_dZspd = ThisCYC.This_dZ;
                return;
            }
            ThisCYC.This_dNspd = ThisCYC.This_dN / a;
            ThisCYC.This_dEspd = ThisCYC.This_dE / a;
            ThisCYC.This_dZspd = ThisCYC.This_dZ / a;
        }
        private static void CalAcSubtractionSpeed(IAcVariation ThisCYC)
        {
            // Same rule for accumulated rates, using DaysToBaseCyc; e.g. Ac_dZ -4 over 8 days
            // gives -0.5 per day.
            var a = ThisCYC.DaysToBaseCyc;
            if (a == 0 || a < 1)
            {
                ThisCYC.Ac_dNspd = ThisCYC.Ac_dN;
                ThisCYC.Ac_dEspd = ThisCYC.Ac_dE;
                ThisCYC.Ac_dZspd = ThisCYC.Ac_dZ;
                return;
            }
            ThisCYC.Ac_dNspd = ThisCYC.Ac_dN / a;
            ThisCYC.Ac_dEspd = ThisCYC.Ac_dE / a;
            ThisCYC.Ac_dZspd = ThisCYC.Ac_dZ / a;
        }

        /// <summary>
        /// 计算累计变化量
        /// </summary>
        /// <param name="thisCycData"></param>
        public static void Ac_Subtraction(IEnumerable<IAcVariation> thisCycData, IEnumerable<AcVariationBase> baseCYCs, bool calCalControlPoint = false)
        {
            // Works like This_Subtraction but adds the base's inherited offsets: e.g. a coordinate
            // difference of 4.0 plus Inherit_dN 1.5 gives Ac_dN 5.5.
            foreach (var tThis in thisCycData)
            {
                bool isSetBase = false;
                foreach (var tBase in baseCYCs)
                {
                    if (tThis.PointId != tBase.PointId)
                        continue;
                    if (!isSetBase)
                    {
                        isSetBase = true;
                        if (calCalControlPoint || !tThis.IsControlPoint)
                        {
                            tThis.Ac_dN = tThis.N_NoProjection * 1000 - tBase.N_NoProjection * 1000;
                            tThis.Ac_dE = tThis.E_NoProjection * 1000 - tBase.E_NoProjection * 1000;
                            tThis.Ac_dN += tBase.Inherit_dN;
                            tThis.Ac_dE += tBase.Inherit_dE;
                            if (tThis.Ac_dNE == 0)
                                tThis.Ac_dNE = Math.Sqrt(tThis.Ac_dN * tThis.Ac_dN + tThis.Ac_dE * tThis.Ac_dE);
                        }
                        if (calCalControlPoint || !tThis.IsVerControlPoint)
                        {
                            tThis.Ac_dZ = tThis.Z_NoProjection * 1000 - tBase.Z_NoProjection * 1000;
                            tThis.Ac_dZ += tBase.Inherit_dZ;
                        }
                    }
                    // Unlike This_Subtraction there is no break here, so when several base records
                    // share the station, the last matching one sets the angle differences.
                    if (tThis.StationId == tBase.StationId)
                    {
                        tThis.Ac_dAvgHar = AngCoordCaculater.GetdAzimuth(tThis.dAvgHar, tBase.dAvgHar) * 3600;
                        tThis.Ac_dAvgVar = tThis.dAvgVar * 3600 - tBase.dAvgVar * 3600;
                        tThis.Ac_dAvgSd = tThis.dAvgSD * 1000 - tBase.dAvgSD * 1000;
                    }
                    var tDay = (int)(tThis.Time - tBase.Time).TotalDays;
                    if (tDay > tThis.DaysToBaseCyc)
                        tThis.DaysToBaseCyc = tDay;
                }
            }
        }

        /// <summary>
        /// Returns the current records whose PointId appears nowhere in baseDs. Contains on the
        /// ArrayList compares the boxed long values by value, so a match does not depend on object
        /// identity.
        /// </summary>
        private static List<IBaseVariationPoint> FindDefectPoint(IEnumerable<IBaseVariationPoint> thisDs, IEnumerable<IBaseVariationPoint> baseDs)
        {
            var ddPoint = new List<IBaseVariationPoint>();
            var b = baseDs.Select(c => c.PointId).Distinct();
            var t = thisDs.Select(c => c.PointId).Distinct();
            var xxc = new System.Collections.ArrayList();
            foreach (long dPointName in t)
            {
                if (!b.Contains(dPointName))
                    xxc.Add(dPointName);
            }
            foreach (var dv in thisDs)
            {
                if (xxc.Contains(dv.PointId))
                    ddPoint.Add(dv);
            }
            return ddPoint;
        }
    }
}
