/*
 * Supplies traverse data for reports from the database of the selected project, filtered by the
 * selected task's ID. SelectProject and SelectTask must both be set before any method is called.
 * GetAdjustInput gathers observations, study points and station info into an AdjustInput, and the
 * adjustment and closure-error methods build on it. GetSetting can write a default setting row
 * when the task has none.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.Model.MathMethod;
using QuariLor.TraverseNet.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{
    public class TraverseDataProvider : ITraverseDataProvider
    {
        public TMOS_DAL.MODEL.TMOSProject SelectProject { get; set; }
        public TMOS_DAL.MODEL.TMOSTask SelectTask { get; set; }

        public async Task<TMOS_BLL.Model.MathMethod.TMOSTotalAdjResultPackage> GetAdjResult()
        {
            var travll = new TMOS_BLL.Model.MathMethod.Adjust.TraverseAdjustor();

            var input = await GetAdjustInput();

            var res = travll.CalOneCycDatas(input);
            // Returns the adjustment content without checking whether the calculation succeeded.
            return res.Content;
        }

        public IEnumerable<BaseCh> GetChDatas()
        {
            ChBLL bll = new ChBLL(SelectProject.DBName);
            var taskid = SelectTask.ID;
            bll.List(t => t.TaskId == taskid, out List<Ch> chs);

            return chs;
        }

        public async Task<CommonExecuteResult<ClosureError>> GetClosureError()
        {
            var adjInput=await GetAdjustInput();
            var package = adjInput.GetPackage();
            CTraverseSorter traverseSorter = new CTraverseSorter();
            // Extracts the traverse line from the adjustment input, using its control points and
            // the instrument precision of each station.
            TraverseDatas traverse = traverseSorter.GetPureTraverseDatas(adjInput.GetTraverseLinePoint(), adjInput.Csps, adjInput.GetStInstrPrecisions());
            TraverseInferInput traInput = new TraverseInferInput(traverse, package.CycApproValues);
            TraverseNetInferor tarveseNetInferor = new TraverseNetInferor();
            //先求网的近似值
            tarveseNetInferor.InferApproximateValues(traInput);
            TraverseClassicInferor classicalInferor = new TraverseClassicInferor();
            // The classic inferor reads the same approximate-value collection that the net
            // inference filled in just before, so the two calls must stay in this order.
            return classicalInferor.GetClosureError(traverse, package.CycApproValues);
        }
        private async Task<AdjustInput> GetAdjustInput()
        {
            AdjustCycDataBLL adjbll = new AdjustCycDataBLL(SelectProject, SelectTask);
            ChBLL chbll = new ChBLL(SelectProject.DBName);
            var taskId = SelectTask.ID;
            chbll.List(t => t.TaskId == taskId, out List<Ch> chs);

            StudyPointBLL spbll = new StudyPointBLL(SelectProject.DBName);
            spbll.ListAll(out List<StudyPoint> sps);



            // Station info is requested only for stations that have observations in this task;
            // Distinct removes repeated station IDs.
            var stIds = chs.Select(c => c.StationId).Distinct();
            var stInfos = AdjustCycDataBLL.GetStInfo(stIds, 1, taskId, SelectProject.DBName);

            // Study points are converted to initial adjustment points, and the adjustor arguments
            // come from the task's own settings.
            return await adjbll.GetTsInferInput<AdjustInput>(chs, sps.Select(t => ConvertSpTool.GetAdjIniPoint(t)), stInfos, false, TaskExtend.GetAdjustorArgs(SelectTask, SelectProject.DBName));
        }
        public TraverseSetting GetSetting()
        {
            TraverseSettingBLL bll = new TraverseSettingBLL(SelectProject.DBName);
            var taskid = SelectTask.ID;
            bll.GetModel(t => t.TaskId == taskid, out TraverseSetting setting);
            // When the task has no setting yet, a default one is created and saved, so later calls
            // find it instead of adding another.
            if (setting == null)
            {
                setting = new TraverseSetting() { TaskId = taskid };
                bll.Add(setting);
            }
            return setting;
        }

        public List<CycInfo> GetStationInfos()
        {
            CycInfoBLL bll = new CycInfoBLL(SelectProject.DBName);
            var taskid = SelectTask.ID;
            // Returns every CycInfo of the task; the report matches them to traverse stations by
            // name.
            bll.List(t => t.TaskId == taskid, out List<CycInfo> stations);
            return stations;
        }
    }
}
