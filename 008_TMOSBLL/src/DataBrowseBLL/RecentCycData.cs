/*
 * Holds the original observations of one point and exposes values from the first observation:
 * cycle, round, name and point id. When the list is empty these are 0, 0, "" and -1. Coordinate is
 * computed on first read from the first round returned by ChStatisticsBLL.GetOnePointCh, then
 * cached. InvokeChCount and DisToAvg are set by callers and shown in
 * GetRecentCycDataResult.Remark.
 */
using System.Collections.Generic;
using QuariLor;
using TMOS_DAL.MODEL;
using OrglData = TMOS_DAL.MODEL.OriginalData;

namespace TMOS_BLL.DataBrowseBLL
{
    public class RecentCycData
    {
        public List<OriginalData> OrglDatas { get; } = new List<OriginalData>();
        /// <summary>
        /// 周期，返回的是第一个观测数据的周期
        /// </summary>
        public int CYC {
            get {
                if (OrglDatas.Count > 0)
                    return OrglDatas[0].CYC;
                else
                    return 0;
            }
        }
        /// <summary>
        /// 测回
        /// </summary>
        public int CH
        {
            get
            {
                if (OrglDatas.Count > 0)
                    return OrglDatas[0].CH;
                else
                    return 0;
            }
        }
        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME
        {
            get
            {
                if (OrglDatas.Count > 0)
                    return OrglDatas[0].POINT_NAME;
                else
                    return "";
            }
        }
        public long PointId {
            get {
                if (OrglDatas.Count > 0)
                    return OrglDatas[0].PointId;
                else
                    return -1;
            }
        }
        public MissingPoint MissingPoint { get; set; }
        private Coordinate coordinate=null;
        public Coordinate Coordinate
        {
            get
            {
                // Once computed, the coordinate is reused, so observations added to OrglDatas
                // afterwards do not change it.
                if (coordinate != null)
                    return coordinate;
                Model.MathMethod.ChStatisticsBLL chbll = new Model.MathMethod.ChStatisticsBLL();
                { //计算测回
                    Ch[] chs = chbll.GetOnePointCh(OrglDatas);
                    coordinate = new Coordinate();
                    AngCoordCaculater.CulCoordinate(coordinate, chs[0].TargetHeight, chs[0].dAvgSD, chs[0].dAvgHar, chs[0].dAvgVar, null);
                }
                return coordinate;
            }
        }
        public int InvokeChCount { get; set; }
        public double DisToAvg { get; set; }
    }
}
