/*
 * Loads Ch records for the selected project, task and inclusive cycle range, either as a DataTable
 * for display and export or as entities in the observable ChList. Both loaders first check that a
 * project and a task are selected. They then run the database query on the thread pool and touch
 * ChDataTable or ChList only after the await, once the query has succeeded. The constructor
 * preconfigures the export columns that Output uses. ReCalAsync hands the chosen cycles to a
 * separate CHViewBLL and replaces ChList with its results.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Data;
using AlveTix;
using AlveTix.IO;
using AlveTix.OtherModel;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.DataBrowse
{
    /// <summary>
    /// 照准差处理相关操作
    /// </summary>
    public class ChViewBLL : BaseTableGetter
    {
        private DataTable chDataTable;
        /// <summary>
        /// 展示表
        /// </summary>
        public DataTable ChDataTable
        {
            get { return chDataTable; }
            set
            {
                // A null assignment is ignored, so the previous table stays and no change
                // notification is raised; otherwise the stored table is the result of ChBLL.Clone,
                // not the instance that was passed.
                if (value != null)
                {
                    chDataTable = ChBLL.Clone(value);
                    this.risPropertyChanged("ChDataTable");
                }
            }
        }


        /// <summary>
        /// 获得表格
        /// </summary>
        public async override Task<CommonExecuteResult> GetDt()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            // Without both a project and a task the query cannot be scoped, so a localized error
            // is broadcast and returned without touching ChDataTable.
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            ChBLL cycbll = new ChBLL(CurrentProject.DBName)
            {
                MsgBroadCast = this.risMsgBroadCast
            };
            DataTable list = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Keeps rows whose CYC lies in [SelectMinCyc, SelectMaxCyc] inclusive and whose
                // TaskId matches; with the default 1..1 only cycle 1 is returned.
                if (!cycbll.ExecuteDt(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == Task.ID, out list))
                {
                    res.IsSuccess = false;
                    res.InnerException = cycbll.LastException;
                    this.risMsgBroadCast(res.ErrorMessage);
                    return;
                }
                else
                {
                    res.IsSuccess = true;
                }
                return;
            });
            // On failure ChDataTable keeps its previous contents; the assignment below runs after
            // the await, not inside the worker.
            if (!res.IsSuccess)
            {
                return res;
            }
            ChDataTable = list;
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 显示内容被更改
        /// </summary>
        public Action<IEnumerable<Ch>> OnChListReset { get; set; }

        public  async override Task<CommonExecuteResult> GetEntityList()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Emptied before querying, so a failed query leaves ChList empty rather than stale.
            ChList.Clear();
            List<Ch> list =null;
           await System.Threading.Tasks.Task.Run(() => {
                ChBLL cycbll = new ChBLL(CurrentProject.DBName)
                {
                    MsgBroadCast = this.risMsgBroadCast
                };
                // Copied to a local so the filter uses the task that was selected when the worker
                // started.
                long taskId = Task.ID;
                if (!cycbll.List(t => t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc && t.TaskId == taskId, out list))
                {
                    res.InnerException = cycbll.LastException;
                    this.risMsgBroadCast(res.ErrorMessage);
                    // Subscribers are notified even on failure, with whatever list the failed List
                    // call produced.
                    this.OnChListReset?.Invoke(list);
                    res.IsSuccess = false;
                }
                else
                {
                    res.IsSuccess = true;
                }

            });
            if (!res.IsSuccess)
            {
                return res;
            }
            // On success the results are added as one range, and subscribers receive the same
            // list.
            ChList.AddRange(list);
            this.OnChListReset?.Invoke(list);
            res.IsSuccess = true;
            return res;
        }

        public ObservableRangeCollection<Ch> ChList { get; private set; } = new ObservableRangeCollection<Ch>();

        public ChViewBLL()
        {
            this.OutputSettingBLL = new OutputSettingBLL(typeof(Ch));
            // Localized display names of the Ch properties to export, added to the selected
            // columns in this order; "2C(″)" is matched literally.
            List<string> hasSelect = new List<string>()
                {
                    FormatHelper.GetWord("Peroid"), FormatHelper.GetWord("Round"),
                    FormatHelper.GetWord("StationName"), FormatHelper.GetWord("PointName"),
                    FormatHelper.GetWord("AvgHarDMSHeader"), FormatHelper.GetWord("AvgVarDMSHeader"),
                    FormatHelper.GetWord("SDAvg"), "2C(″)", FormatHelper.GetWord("IndexErrorSec"),
                    FormatHelper.GetWord("SlopeDistanceDiffMn"), FormatHelper.GetWord ("MeasureTime")
                };
            // A snapshot of the unchosen properties is taken once; each name is found by
            // DisplayName, set as the selection and moved with AddProp.
            var Unchose = OutputSettingBLL.UnChoseProp.ToList();
            foreach (var item in hasSelect)
            {
                OutputSettingBLL.SelectedUnChoseProp = Unchose.Find(f => f.DisplayName == item);
                OutputSettingBLL.AddProp();
            }
            this.OutputSettingBLL.OutputHeader = true;
        }

        public OutputSettingBLL OutputSettingBLL { get; private set; }


        /// <summary>
        /// 获取指定测站指定轮次的数据
        /// </summary>
        /// <param name="Cyc"></param>
        /// <param name="stationId"></param>
        /// <returns></returns>
        public CycInfo GetStation(int Cyc, long stationId)
        {

            // Finds one station point's cycle info for one cycle; unlike the Ch queries, this
            // filter has no task condition. CurrentProject must be set.
            CycInfoBLL cyc = new CycInfoBLL(CurrentProject.DBName)
            {
                MsgBroadCast = this.risMsgBroadCast
            };
            CycInfo resultCyc;
            if (cyc.GetModel(c => c.CYC == Cyc && c.PointId == stationId, out resultCyc))
            {
                return resultCyc;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 查询指定测站方向上的均值
        /// </summary>
        /// <param name="Cyc"></param>
        /// <param name="Ch"></param>
        /// <param name="stationId"></param>
        /// <param name="pointId"></param>
        /// <returns></returns>
        public CulCyc GetAvgChData(int Cyc, int Ch, long stationId, long pointId)
        {
            ChBLL chbll = new ChBLL(CurrentProject.DBName)
            {
                MsgBroadCast = this.risMsgBroadCast
            };
            List<Ch> datalist;
            // Rows must match cycle, Ch value, point, station and current task; an empty result
            // and a failed query both fall through to return null.
            if (chbll.List(t => t.CYC == Cyc && t.CH == Ch && t.PointId == pointId && t.StationId == stationId && t.TaskId == Task.ID, out datalist) && datalist.Count > 0)
            {
                var sp = this.GetSp(pointId);
                List<CulCyc> cc = CycStatistics.GetAvgCYCbyStGroup(datalist, null);

                //设置坐标信息和测站信息
                if (sp != null)
                {
                    // Each averaged entry takes the point's control-point flag and N, E, Z
                    // coordinates; if the point lookup returns null, the entries keep their own
                    // values.
                    foreach (var c in cc)
                    {
                        c.IsControlPoint = sp.IsControlPoint;
                        c.N = sp.N;
                        c.E = sp.E;
                        c.Z = sp.Z;

                    }
                }

                if (cc.Count > 0)
                {
                    return cc[0];
                }


            }
            return null;


        }

        /// <summary>
        /// Exports the table last loaded by GetDt, using the columns chosen in the constructor.
        /// </summary>
        public void Output()
        {
            OutputSettingBLL.Invoke(ChDataTable);
        }

        /// <summary>
        /// 重新计算指定轮次
        /// </summary>
        /// <param name="cycs"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<List<Ch>>> ReCalAsync(List<int> cycs)
        {

            // Recalculation is delegated to a new CHViewBLL on every call, which receives this
            // getter's project and task.
            TMOS_BLL.DataBrowseBLL.CHViewBLL chbll = new TMOS_BLL.DataBrowseBLL.CHViewBLL();
            var res = new CommonExecuteResult<List<Ch>>();
            if (this.CurrentProject == null || this.Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                this.risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            chbll.SelectProj = this.CurrentProject;

            await chbll.SetTask(this.Task);

            // Progress from the worker is relayed through this broadcaster's progress handler.
            chbll.DisProcess += this.risDisProcess;
            res = await System.Threading.Tasks.Task.Run(()=> chbll.ReCulCyc(cycs));
            // Only a successful recalculation replaces ChList; ChDataTable is not refreshed here.
            if (res.IsSuccess)
            {
                this.ChList.Clear();
                this.ChList.AddRange(res.Content);
            }
            return res;
        }
    }
}
