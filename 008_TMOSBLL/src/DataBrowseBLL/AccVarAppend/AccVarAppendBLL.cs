/*
 * Manages per-point deformation additive constants (north, east and height offsets in mm, each
 * valid from a start cycle) for one task of one project. Refresh loads the task's points, its
 * largest cycle and its stored constants. Add, Remove and Import then change the database and the
 * observable list together, so the list mirrors what was saved. Refresh must run before Add,
 * Remove or Import, because appendConstBLL is only created there. Messages and errors go out
 * through risMsgBroadCast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System.IO;

namespace TMOS_BLL.DataBrowseBLL.AccVarAppend
{
    /// <summary>
    /// 变形类
    /// </summary>
    public class AccVarAppendBLL : MsgBroadcaster
    {
        /// <summary>
        /// 变形点位 
        /// </summary>
        public List<PointNameID> PointNameIds { get; } = new List<PointNameID>();
        /// <summary>
        /// 变形常数
        /// </summary>
        public ObservableRangeCollection<AccVarAppendConst> AccVarAppendConsts { get; } = new ObservableRangeCollection<AccVarAppendConst>();
        /// <summary>
        /// 当前工程
        /// </summary>
        public readonly TMOSProject TMOSProject;
        /// <summary>
        /// 当前任务
        /// </summary>
        public readonly TMOSTask Task;

        /// <summary>
        /// 当前选中点位
        /// </summary>
        public PointNameID SelectedPoint { get; set; }


        /// <summary>
        /// 最大周期
        /// </summary>
        public int MaxCyc { get; set; }

        /// <summary>
        /// 使用起始有效周期
        /// </summary>
        public int StartUseFromCyc { get; set; } = 1;

        /// <summary>
        /// 变形常数业务层
        /// </summary>
        public AccVarAppendConstBLL appendConstBLL { get; set; }

        /// <summary>
        /// 当前选中的附加常数
        /// </summary>
        public AccVarAppendConst SelectedAccVarAppendConst { get; set; }

        public AccVarAppendBLL(TMOSProject fmosProject, TMOSTask task)
        {
            TMOSProject = fmosProject;
            Task = task;
        }


        /// <summary>
        /// 水平附加常数mm
        /// </summary>
        public double AccdNAppend { get; set; }

        /// <summary>
        /// 垂直附加常数mm
        /// </summary>
        public double AccdEAppend { get; set; }

        /// <summary>
        /// 高程附加常数mm
        /// </summary>
        public double AccdZAppend { get; set; }





        /// <summary>
        /// 刷新状态
        /// </summary>
        public void Refresh()
        {
            long taskId = Task.ID;
            var tmosPointNameIDBLL =
                new TMOSDbManager<PointNameID>(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // Points are copied in whatever the list call yields, without checking its return
            // value.
            tmosPointNameIDBLL.ListAll(out var points);
            // Lists are cleared before they are filled again, so a second Refresh replaces points
            // and constants.
            PointNameIds.Clear();
            PointNameIds.AddRange(points);
            var tmosCycInfoBLL = new CycInfoBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // MaxCyc and its change notice are updated only when the largest cycle for this task
            // is found; otherwise the earlier value stays.
            if (tmosCycInfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out int max))
            {
                MaxCyc = max;
                risPropertyChanged("MaxCyc");
            }

            appendConstBLL = new AccVarAppendConstBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // Stored constants carry a PointId, and POINT_NAME is filled from the loaded points. A
            // row whose point is not found keeps its stored name. The list is replaced only when
            // the query succeeds.
            if (appendConstBLL.List(t => t.TaskId == taskId, out var x))
            {
                foreach (var item in x)
                {
                    var pn = PointNameIds.FirstOrDefault(t => t.ID == item.PointId);
                    if (pn != null)
                    {
                        item.POINT_NAME = pn.POINT_NAME;
                    }
                }
                AccVarAppendConsts.Clear();
                AccVarAppendConsts.AddRange(x);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
            if (SelectedPoint == null)
            {
                return;
            }
            long pid = SelectedPoint.ID;
            // At most one constant may exist per point and start cycle. A second entry for the
            // same pair is refused with a message before anything is written.
            if (AccVarAppendConsts.FirstOrDefault(t => t.PointId == pid && t.FromCyc == StartUseFromCyc) != null)
            {
                risMsgBroadCast(FormatHelper.GetWord("There_is_already_an_additive_constant_for_this_cycle"));
                return;
            }
            var add = new AccVarAppendConst()
            {
                FromCyc = StartUseFromCyc,
                PointId = pid,
                TaskId = Task.ID,
                AccdNAppend = AccdNAppend,
                AccdEAppend = AccdEAppend,
                AccdZAppend = AccdZAppend,
                POINT_NAME = SelectedPoint.POINT_NAME
            };
            // The row joins the list only after the database accepts it, so a failed insert leaves
            // the list unchanged.
            if (appendConstBLL.Add(add))
            {
                AccVarAppendConsts.Add(add);
            }
            else
            {
                risMsgBroadCast(appendConstBLL.LastException.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Remove()
        {
            if (SelectedAccVarAppendConst == null)
            {
                return;
            }
            var t = SelectedAccVarAppendConst;
            // The list entry is removed only when the database delete succeeds.
            if (appendConstBLL.Delete(t))
            {
                AccVarAppendConsts.Remove(t);
            }
        }

        /// <summary>
        /// 导入附加常数
        /// </summary>
        /// <param name="fileName"></param>
        public void Import(string fileName, bool isUseSumAcc = true)
        {
            long taskId = Task.ID;
            // Finds the latest start cycle already stored for this task. When it is above zero,
            // its rows become the base that isUseSumAcc adds to.
            appendConstBLL.Max(t => t.FromCyc, t => t.TaskId == taskId, out int maxValue);
            List<AccVarAppendConst> maxAddmodels = new List<AccVarAppendConst>();
            if (maxValue > 0)
            {
                appendConstBLL.List(t => t.FromCyc == maxValue && t.TaskId == taskId, out maxAddmodels);
            }

            var pointNameRelaBLL = new ReportPointNameReplaceBLL(TMOSProject.DBName);
            pointNameRelaBLL.ListAll(out var pointNames);

            // 不存在同名的 则改成映射名的 依然不存在则跳过
            var temp = File.ReadAllLines(fileName);
            // Each line is expected as cycle, point name, N, E, Z. Empty fields are dropped by the
            // split, so "5,,P1,1,2,3" reads as five fields.
            var vs = new List<AccVarAppendConst>(temp.Length);
            for (var i = 0; i < temp.Length; i++)
            {
                var columns = temp[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string errorTips = FormatHelper.GetWord("AccVarAppendImportErrorTipsFormat", i);
                // Any malformed line stops the whole import before anything is saved, because rows
                // are only written in the second loop.
                if (columns.Length < 5)
                {
                    risMsgBroadCast(errorTips);
                    return;
                }

                if (!int.TryParse(columns[0], out int cyc))
                {
                    risMsgBroadCast(errorTips);
                    return;
                }

                if (!double.TryParse(columns[2], out double hdAppend))
                {
                    risMsgBroadCast(errorTips);
                    return;
                }
                if (!double.TryParse(columns[3], out double vdAppend))
                {
                    risMsgBroadCast(errorTips);
                    return;
                }
                if (!double.TryParse(columns[4], out double zdAppend))
                {
                    risMsgBroadCast(errorTips);
                    return;
                }

                // The name is matched directly first, then through the replacement table
                // (TargetPointName to SourcePointName). Lines that still match no point are
                // skipped without a message.
                var pn = PointNameIds.FirstOrDefault(t => t.POINT_NAME == columns[1]);
                if (pn == null)
                {
                    var pns = pointNames.FirstOrDefault(t => t.TargetPointName == columns[1]);
                    if (pns == null)
                    {
                        continue;
                    }
                    pn = PointNameIds.FirstOrDefault(t => t.POINT_NAME == pns.SourcePointName);
                }
                if (pn == null)
                {
                    continue;
                }

                var app = new AccVarAppendConst()
                {
                    POINT_NAME = pn.POINT_NAME,
                    PointId = pn.ID,
                    AccdNAppend = hdAppend,
                    AccdEAppend = vdAppend,
                    AccdZAppend = zdAppend,
                    TaskId = Task.ID,
                    FromCyc = cyc
                };
                // With summing on, the latest stored constants for the point are added in. For
                // example, file N = 1.0 plus stored N = 2.0 gives 3.0, while a point with no
                // stored row keeps the file values.
                if (isUseSumAcc)
                {
                    var mod = maxAddmodels.FirstOrDefault(t => t.PointId == pn.ID);
                    if (mod != null)
                    {
                        app.AccdNAppend += mod.AccdNAppend;
                        app.AccdEAppend += mod.AccdEAppend;
                        app.AccdZAppend += mod.AccdZAppend;
                    }
                }

                vs.Add(app);
            }

            foreach (var app in vs)
            {
                // Duplicates are checked against the live list, which grows with each saved row. A
                // second file line for the same point and cycle is therefore skipped.
                if (AccVarAppendConsts.FirstOrDefault(t => t.PointId == app.PointId && t.FromCyc == app.FromCyc) != null)
                {
                    continue;
                }
                // A failed insert stops the import, but rows saved before it stay in the database
                // and the list.
                if (appendConstBLL.Add(app))
                {
                    AccVarAppendConsts.Add(app);
                }
                else
                {
                    risMsgBroadCast(AlveTix.OtherModel.APPTool.ErrorLogProccessor.ToExpMsg(appendConstBLL.LastException));
                    return;
                }
            }
        }
    }
}
