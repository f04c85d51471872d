/*
 * Holds one station's direction observations together with the counts and flags used to classify
 * the station during inference. SetPtCount fills the counts and the control-station flag from name
 * collections, so they stay at zero or false until it is called. GetCpCount counts against a list
 * of approximate values passed in instead. Clone gives a copy whose observations and precision are
 * separate objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    public class StDatas
    {
        /// <summary>
        /// 测站名
        /// </summary>
        public string StationName { get; set; }

        /// <summary>
        /// 方向观测值
        /// </summary>
        public List<IAdjData> Datas { get; private set; } = new List<IAdjData>();

        /// <summary>
        /// Each observation is checked on its own, so repeated sightings of one control point add
        /// up. For example, targets A, B, A with only A a control point give 2. A target not found
        /// in apps is not counted, and if names repeat in apps only the first match is used.
        /// </summary>
        public int GetCpCount(List<BaseApproximateValue> apps)
        {
            int pcCount = 0;
            foreach (var item in Datas)
            {
                var app = apps.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (app != null && app.IsControlPoint)
                    pcCount++;
            }
            return pcCount;
        }

        /// <summary>
        /// 后视点数
        /// </summary>
        public int BackSightCpCount { get; set; } = 0;

        /// <summary>
        /// 前视测站数
        /// </summary>
        public int FontSightStCount { get; set; } = 0;

        /// <summary>
        /// 后视初始坐标点个数
        /// </summary>
        public int BackInitialCpCount { get; set; } = 0;

        /// <summary>
        /// 后视观测值
        /// </summary>
        public IAdjData BackStOrCp { get; set; }

        /// <summary>
        /// 前视测站观测值 
        /// </summary>
        public IAdjData FrontSt { get; set; }

        /// <summary>
        /// 第一个已知方向观测数据
        /// </summary>
        public IAdjData FirstBackCp { get; set; }

        /// <summary>
        /// 是否是已知测站
        /// </summary>
        public bool IsStControlPoint { get; set; } = false;

        /// <summary>
        /// 测站观测仪器的精度
        /// </summary>
        public InstrumentPrecision InstruPrecision { get; set; } = new InstrumentPrecision();


        /// <summary>
        /// Recomputes every count from scratch on each call, using the collections as they are at
        /// that moment. One observation can add to several counts when its target name appears in
        /// more than one collection.
        /// </summary>
        public void SetPtCount(
            IEnumerable<string> initialCpNames,
            IEnumerable<string> controlPoints,
            IEnumerable<string> stations)
        {
            IsStControlPoint = controlPoints.Contains(StationName);
            // Counts observations rather than distinct points, so two sightings of one control
            // point give 2.
            BackSightCpCount = Datas.Count(s => controlPoints.Contains(s.POINT_NAME));
            FontSightStCount = Datas.Count(s => stations.Contains(s.POINT_NAME));
            BackInitialCpCount = Datas.Count(s => initialCpNames.Contains(s.POINT_NAME));
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public StDatas Clone()
        {
            // MemberwiseClone copies the name, counts and flag but would share references, so the
            // lines below replace the list, the observations and the precision with fresh copies.
            StDatas ret = (StDatas)this.MemberwiseClone();
            ret.Datas = new List<IAdjData>(Datas.Count);
            foreach (var item in this.Datas)
            {
                ret.Datas.Add(item.CloneAdjData());
            }
            // These references get their own copies, so in the clone they are not the same objects
            // as any item in ret.Datas, even when the original pointed at an element of Datas.
            if (BackStOrCp != null)
            {
                ret.BackStOrCp = BackStOrCp.CloneAdjData();
            }
            if (FrontSt != null)
            {
                ret.FrontSt = FrontSt.CloneAdjData();
            }
            if (FirstBackCp != null)
            {
                ret.FirstBackCp = FirstBackCp.CloneAdjData();
            }
            if (InstruPrecision != null)
            {
                ret.InstruPrecision = InstruPrecision.Clone();
            }
            return ret;
        }
    }
}
