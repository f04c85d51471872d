/*
 * Holds the observations, approximate coordinates, constraints, instrument precisions, corrections
 * and excluded data of one observation cycle, and builds copies of it. DeepClone copies every list
 * into a new package, and CloneSt copies only the part that belongs to one station. Both copies
 * look up approximate values and constraint endpoints by point name, so the names in observations,
 * approximate values and constraints must match exactly for entries to be linked.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 一个观测周期数据包，1次测回也属于1个周期
    /// </summary>
    public class OneCycDataPackage
    {
        [Description("数据")]
        public List<IAdjData> CycDatas { get; } = new List<IAdjData>(BUFFERSIZE);
        /// <summary>
        /// Used only as the starting capacity of the large lists; it does not limit how many items
        /// they can hold.
        /// </summary>
        public const int BUFFERSIZE = 3000;

        [Description("近似坐标。各个点的近似值，包括测站和控制点")]
        public List<BaseApproximateValue> CycApproValues { get; } = new List<BaseApproximateValue>(BUFFERSIZE);

        #region 点位约束信息
        /// <summary>
        /// 约束条件
        /// </summary>
        [Description("约束条件")]
        public List<TNAppendConstrain> AppendConstrains { get; } = new List<TNAppendConstrain>(50);
        #endregion

        #region 各种粗差筛除信息
        /// <summary>
        /// Unlike the other lists, these two have setters, so the whole list can be replaced rather
        /// than only filled.
        /// </summary>
        public List<ExcludeData> HarExcludeDatas { get; set; } = new List<ExcludeData>();
        public List<ExcludeData> HDExcludeDatas { get; set; } = new List<ExcludeData>();
        [Description("测站仪器精度")]
        public List<StInstrPrecision> StPrecisions { get; } = new List<StInstrPrecision>(50);
        [Description("观测值平差前改正数")]
        public List<BaseHdVdHarCorrection> HdVdHarCorrections { get; } = new List<BaseHdVdHarCorrection>(50);
        #endregion

        [Description("归心改正")]
        public List<BaseCenteringCorr> CenteringCorrections { get; } = new List<BaseCenteringCorr>(50);

        /// <summary>
        /// 预先认为不稳定的点
        /// </summary>
        [Description("预先认为不稳定的点")]
        public List<string> UnstablePoints { get; } = new List<string>(BUFFERSIZE);


        /// <summary>
        /// 深度拷贝
        /// </summary>
        /// <returns></returns>
        [Description("深度拷贝")]
        public OneCycDataPackage DeepClone()
        {
            // UnstablePoints is copied as well, so the clone keeps the same presumed unstable points.
            var extruct = new OneCycDataPackage();
            extruct.UnstablePoints.AddRange(this.UnstablePoints);

            //一，先拷贝基础数据
            //1，复制基础数据
            foreach (var item in this.CycDatas)
            {
                extruct.CycDatas.Add(item.CloneAdjData());
            }
            //2，复制近似坐标
            foreach (var item in this.CycApproValues)
            {
                extruct.CycApproValues.Add(item.Clone());
            }

            //二，以下是额外补充信息拷贝
            //1，额外约束
            foreach (var item in this.AppendConstrains)
            {
                extruct.AppendConstrains.Add(item.Clone());
            }

            // The cloned constraints are pointed at the clone's own approximate values, looked up
            // by endpoint name, so they do not reference objects of the source package; a name
            // with no match leaves that endpoint null.
            foreach (var item in extruct.AppendConstrains)
            {
                item.P1 = extruct.CycApproValues.FirstOrDefault(t => t.POINT_NAME == item.P1Name);
                item.P2 = extruct.CycApproValues.FirstOrDefault(t => t.POINT_NAME == item.P2Name);
            }

            //2，拷贝仪器标称精度（也即是网的精度）       
            foreach (var item in this.StPrecisions)
            {
                extruct.StPrecisions.Add(item.Clone());
            }

            //3，拷贝修正值
            foreach (var item in HdVdHarCorrections)
            {
                extruct.HdVdHarCorrections.Add(item.Clone0());
            }

            //4，拷贝归心改正
            foreach (var item in this.CenteringCorrections)
            {
                extruct.CenteringCorrections.Add(item.Clone());
            }
            //5，拷贝可能的合限差筛除内容
            foreach (var item in this.HarExcludeDatas)
            {
                extruct.HarExcludeDatas.Add(item.Clone());
            }
            foreach (var item in this.HDExcludeDatas)
            {
                extruct.HDExcludeDatas.Add(item.Clone());
            }

            return extruct;
        }

        [Description("获取导线连线点")]
        public List<IAdjData> GetTraverseLinePoint()
        {

            List<IAdjData> exportData = new List<IAdjData>();

            foreach (var item in CycDatas)
            {
                // FirstOrDefault gives null when no approximate value has the observation's point
                // name, and such an observation is skipped.
                var approVal = CycApproValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                // Only observations whose target is a control point or a station are kept, in the
                // order of CycDatas.
                if (approVal != null && (approVal.IsControlPoint || approVal.IsStation))
                {
                    exportData.Add(item);
                }
            }
            return exportData;
        }

        /// <summary>
        /// Builds a package holding just the data of the named station; a name that matches nothing
        /// gives a package with empty lists.
        /// </summary>
        public OneCycDataPackage CloneSt(string stationName)
        {
            OneCycDataPackage pack = new OneCycDataPackage();
            pack.CycDatas.AddRange(this.CycDatas.Where(t => t.StationName == stationName).Select(t => t.CloneAdjData()));
            foreach (var item in pack.CycDatas)
            {
                // One approximate value is cloned per observation, so a point observed twice at
                // this station gets two entries, and later name lookups take the first.
                var value = this.CycApproValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (value != null)
                {
                    pack.CycApproValues.Add(value.Clone());
                }
            }
            // The station itself is usually not an observed point, so its approximate value is
            // added separately; if an observation also targets it, it appears twice.
            var stepoint = this.CycApproValues.FirstOrDefault(t => t.POINT_NAME == stationName);
            if (stepoint !=null)
            {
                pack.CycApproValues.Add(stepoint.Clone());
            }

            //1，额外约束
            foreach (var item in this.AppendConstrains)
            {
                // A constraint is kept only when both of its endpoints are observed from this
                // station, checked against the copied observations rather than the approximate
                // values.
                IAdjData h1 = pack.CycDatas.FirstOrDefault(t => t.POINT_NAME == item.P1Name);
                IAdjData h2 = pack.CycDatas.FirstOrDefault(t => t.POINT_NAME == item.P2Name);
                if (h1 !=null&&h2!=null)
                {
                    pack.AppendConstrains.Add(item.Clone());
                }               
            }

            foreach (var item in pack.AppendConstrains)
            {
                item.P1 = pack.CycApproValues.FirstOrDefault(t => t.POINT_NAME == item.P1Name);
                item.P2 = pack.CycApproValues.FirstOrDefault(t => t.POINT_NAME == item.P2Name);
            }

            var si = StPrecisions.FirstOrDefault(t => t.StationName == stationName);
            if (si != null)
            {
                // This entry is added as the same object, not a clone, so a change made through
                // either package shows in both.
                pack.StPrecisions.Add(si);
            }

            // Exclusions and corrections are filtered by station name and cloned, so edits to the
            // new package leave this one untouched.
            pack.HarExcludeDatas.AddRange(this.HarExcludeDatas.Where(t => t.StationName == stationName).Select(t=>t.Clone()));
            pack.HDExcludeDatas.AddRange(this.HDExcludeDatas.Where(t => t.StationName == stationName).Select(t => t.Clone()));
            pack.HdVdHarCorrections.AddRange(this.HdVdHarCorrections.Where(t => t.StationName == stationName).Select(t=>t.Clone0()));
            pack.CenteringCorrections.AddRange(this.CenteringCorrections.Where(t=>t.StationName==stationName).Select(t=>t.Clone()));

            return pack;
        }
    }
}
