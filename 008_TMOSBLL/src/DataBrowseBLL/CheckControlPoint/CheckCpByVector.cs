/*
 * Checks control-point stability for one station by comparing each point's coordinate vector
 * between a base epoch and a current epoch. Same-named observations are turned into coordinates,
 * and their difference vectors are collected. Each vector length is ranked by its distance from
 * the mean length, in units of a mean error. SetAngs is shared with the seven-parameter check to
 * put both epochs' horizontal directions on a common reference before coordinates are computed.
 */
using QuariLor;
using QuariLor.HypothesisTest;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_BLL.DataBrowseBLL.CheckControlPoint
{
    /// <summary>
    /// 通过矢量，检测控制点稳定性
    /// </summary>
    public class CheckCpByVector
    {
        public event Action<string, object> LogBroadCastEvent;
        void Log(string str)
        {
            if(LogBroadCastEvent!=null)
            {
                LogBroadCastEvent(str + "\r\n", this);
            }
        }
        /// <summary>
        /// Current-epoch observations with no base counterpart never get their coordinates computed
        /// here.
        /// </summary>
        public List<MoveRank> CalOneStMoveRange(IEnumerable<BaseAdjData> baseCycs,IEnumerable<BaseAdjData> CalCycs,bool setBase)
        {//一测站的方向观测数据
            List<MoveRank> moveRanks = new List<MoveRank>();
            if(setBase)
            {
                SetAngs(baseCycs, CalCycs);
            }
            Dictionary<string, Coordinate> dirs = new Dictionary<string, Coordinate>();
            foreach(var baseC in baseCycs)
            {
                AngCoordCaculater.CulCoordinate(baseC, baseC.TargetHeight, baseC.dAvgSD, baseC.dAvgHar, baseC.dAvgVar, null);
                foreach(var calC in CalCycs)
                {
                    if(baseC.POINT_NAME==calC.POINT_NAME)
                    {
                        AngCoordCaculater.CulCoordinate(calC, calC.TargetHeight, calC.dAvgSD, calC.dAvgHar, calC.dAvgVar, null);
                        // Dictionary.Add throws if a point name appears twice in baseCycs.
                        dirs.Add(calC.POINT_NAME, new Coordinate()
                        {
                            N = calC.N - baseC.N,
                            E = calC.E - baseC.E,
                            Z = calC.Z - baseC.Z
                        });
                        break;
                    }
                }
            }
            var dirLenghts = dirs.Values.Select(c => c.GetLenght()).ToArray();
            // If the epochs share no point, Average throws on the empty array.
            var ave_length = dirLenghts.Average();
            var ave_length_crit = ChiSquare_.GetMeanError(dirLenghts);
            Log(string.Format(FormatHelper.GetWord("Mean_square_error_in_length_of_two_identical_vectors_format"), ave_length_crit));
            foreach(var d in dirs)
            {
                var length = d.Value.GetLenght();
                // For example, lengths averaging 2.0 with a mean error of 0.5 give a length of 3.2
                // the value 2.4, truncated to rank 2 and two stars.
                var rank = Math.Abs((length-ave_length)/ave_length_crit);
                var m = new MoveRank() { POINT_NAME = d.Key, Rank = (int)rank };
                m.Description = new string('☆', (int)rank);
                moveRanks.Add(m);
                Log(string.Format(FormatHelper.GetWord("ThePointCoordinateVectorBetweenPeroidFormat"), d.Key, d.Value.N, d.Value.E, d.Value.Z, length));
            }
            return moveRanks;
        }
        /// <summary>
        /// 设置立镜点方向（令两期数据一致）
        /// </summary>
        /// <param name="baseCycs">起算方向</param>
        /// <param name="CalCycs">计算的</param>
        public static void SetAngs(IEnumerable<BaseAdjData> baseCycs, IEnumerable<BaseAdjData> CalCycs)
        {
            // The reference is the common point with the smallest horizontal direction in the base
            // epoch. OrderBy is deferred and yields the original objects, so SetAng's changes land
            // on the caller's items.
            var bc = baseCycs.OrderBy(c => c.dAvgHar);
            var cc = CalCycs.OrderBy(c => c.dAvgHar);
            string BaseDir = FormatHelper.GetWord("Empty");
            foreach(var c in bc)
            {
                foreach(var c1 in cc)
                {
                    if(c.POINT_NAME==c1.POINT_NAME)
                    {
                        BaseDir = c.POINT_NAME;
                        break;
                    }
                }
                if(!string.IsNullOrEmpty(BaseDir))
                {
                    break;
                }
            }
            if(string.IsNullOrEmpty(BaseDir))
            {
                return;
            }
            SetAng(BaseDir,bc);
            SetAng(BaseDir, cc);
        }
        private static void SetAng(string BaseDir,IEnumerable<BaseAdjData> datas)
        {
            // The reference direction is taken before any value is changed, so every direction is
            // reduced by the same reference.
            var basePt = datas.FirstOrDefault(p => p.POINT_NAME == BaseDir);
            // The average is only a fallback, since a name chosen by SetAngs is present in both
            // sets.
            var ave_ang = basePt != null ? basePt.dAvgHar : datas.Average(p => p.dAvgHar);
            foreach(var d in datas)
            {
                d.dAvgHar = AngCoordCaculater.GetdAzimuth(d.dAvgHar, ave_ang);
            }
        }
    }
}
