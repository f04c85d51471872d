/*
 * Keeps a measurement order of targets built from study points and notifies listeners whenever
 * that order changes. Each operation that can reorder the list first lets the base class do the
 * work. It then raises ReOrderMsListEvent with a new list copied from Targets, so a subscriber's
 * list is not altered by later reorders. Resume chooses where an interrupted cycle continues by
 * matching a point ID and face against the current order.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 作为一个点群序列,提供客户端或服务端功能函数,以便于实现TMOS重心
    /// </summary>
    public class MsPointList : BaseMsPointList<StudyPoint>
    {

        public event Action<List<Target>> ReOrderMsListEvent;

        /// <summary>
        /// 象控制点每周期的参考起始点一样,每一个周期有也有多个参考起始点可选择(以减少坐标系转换) 如果用户将某个点设置为
        /// SetEnotherCpAsBaseDir 则意味着他将在测量此点时会将位置图进行旋转 开始点为此点对应的目标 下一课开始的参考起始点将为此设置点对应的目标
        /// </summary>
        public void SetEnotherCpAsBaseDir()
        {
            // Only control points are offered to the base as candidates for the new starting
            // direction.
            base.SetEnotherCpAsBaseDir(msStudyPoints.Where(c => c.IsControlPoint));
            ReOrderMsListEvent?.Invoke(new List<Target>(Targets));
        }
        /// <summary>
        /// 点群重排序
        /// </summary>
        public override void ReSetBaseDir()
        {
            base.ReSetBaseDir();
            ReOrderMsListEvent?.Invoke(new List<Target>(Targets));
        }
        /// <summary>
        /// 跳过当前目标
        /// </summary>
        /// <returns></returns>
        public override bool Skip()
        {
            bool res = base.Skip();
            // The event fires only when the base actually skipped, so a refused skip leaves
            // listeners untouched.
            if (res)
            {
                ReOrderMsListEvent?.Invoke(new List<Target>(Targets));
            }
            return res;
        }

        /// <summary>
        /// 根据TaskDetail中的信息调整当前的测量目标到某个测量点上，以便于实现测量断开时对之前进度的恢复
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult Resume(long target, bool isLeftSide, MsMethod usedMsMethod, int orgldSize, int errorPointsSize)
        {
            // Estimated list position where measuring stopped: each saved original reading counts
            // once and each error point twice, e.g. 10 readings and 3 error points give 16.
            int idx = orgldSize + errorPointsSize * 2;
            CommonExecuteResult res = new CommonExecuteResult();
            if (Method != usedMsMethod)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("Inconsistent_with_previous_measurement_methods"));
                return res;
            }
            Dictionary<Target, int> Targets_ = new Dictionary<Target, int>();
            foreach (var item in Targets)
            {
                // Face filter: left-side resume keeps targets with Var up to 180, right-side keeps
                // those from 180 up, so a target at exactly 180 is kept for either side.
                if (item.Var > 180 & isLeftSide)
                {
                    continue;
                }
                else if (item.Var < 180 && !isLeftSide)
                {
                    continue;
                }
                if ((item.StudyPoint as StudyPoint).ID == target)
                {
                    // Each matching target is stored with its list index so the one nearest idx
                    // can be picked below.
                    Targets_.Add(item, Targets.IndexOf(item));
                }
                else
                {
                    continue;
                }
            }
            if (Targets_.Count == 0)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("The_point_group_has_been_modified"));
                return res;
            }
            //一次选择最接近的索引
            int minAbs = int.MaxValue;
            foreach (var item in Targets_)
            {
                int absVal = Math.Abs(item.Value - idx);
                // Strict less-than keeps the first of equally close candidates; with idx 16 and
                // matches at 5 and 20, distances 11 and 4 select the target at 20.
                if (absVal < minAbs)
                {
                    minAbs = absVal;
                    CurrentTarget = item.Key;
                }
            }
            res.IsSuccess = true;
            return res;
        }
    }
}
