/*
 * Three services manage a project's study points. AddOrUpdateStudyPointsService (id 9) checks the
 * point and its reflector, registers or fetches that reflector in the project database, and saves
 * the point with it. DeleteStudyPointsService (id 10) removes a point by name, and
 * GetStudyPointsService (id 11) lists all points as MonitorPointDetail. Each one resolves the
 * project through GetModel before touching the database, and a failed parse or lookup returns its
 * error message straight away.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using AlveTix.GalrerenComunication;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.API
{
    /// <summary>
    /// 选点界面
    /// </summary>
    public class AddOrUpdateStudyPointsService : BaseService, IService
    {
        /// <summary>
        /// NewPointName and Point.PointName are both passed to AddOrUpdateStudyPoint, in that
        /// order.
        /// </summary>
        private class Args : ProjectInfoArgs
        {
            public string NewPointName { get; set; }
            public MonitorPointDetail Point { get; set; }
        }

        public Task<CommonHttpResponseData> Action(string content)
        {
            var res = GetModel<Args>(content, out var existProject);
            if (!res.IsSuccess)
                return QuariLor.CommonExecuteResultEx.ToResult(new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage));
            if (res.Content.Point == null)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Point_parameter_must_be_filled_in")));
            if (res.Content.Point.Reflector == null)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Point_Regulator_parameter_must_be_filled_in")));

            // ReflectorController.AddOrGet returns the stored definition, which replaces the local
            // one so the saved point refers to the reflector as held in the project database; a
            // failure here stops before the point is written.
            var reflectorDefine = res.Content.Point.Reflector.GetReflectorDefine();
            var addRes = ReflectorController.AddOrGet(existProject.DBName, reflectorDefine);
            if (!addRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(addRes.ErrorMessage));
            }
            reflectorDefine = addRes.Content;
            var args = res.Content;
            // Coordinates, prism height, angles, distance and control flag go in as given; the
            // reply echoes the submitted point, not one read back from storage.
            var addTemp = StudyPointController.AddOrUpdateStudyPoint(existProject.DBName, args.NewPointName, args.Point.PointName, args.Point.N, args.Point.E, args.Point.Z, args.Point.PrismHeight, args.Point.Har, args.Point.Var, args.Point.Sd, args.Point.IsControlPoint, reflectorDefine);
            if (!addTemp.IsSuccess) return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(addTemp.ErrorMessage));

            return Task.FromResult(new CommonHttpResponseData().SetContent(res.Content.Point));
        }

        public string URL { get; } = "/Study/AddOrUpdate";

        public int ServiceId { get; } = 9;
    }

    public class DeleteStudyPointsService : BaseService, IService
    {
        private class Args : ProjectInfoArgs
        {
            public string PointName { get; set; }
        }

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content, out var existProject);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }

            // The point is looked up by name within existProject, and the reply carries an empty
            // string as content after the delete finishes.
            await StudyPointController.DeleteStudyPointAsync(existProject,getModelRes.Content.PointName);
            return new CommonHttpResponseData().SetContent(string.Empty);
        }

        public string URL { get; } = "/Study/DeleteTemp";


        public int ServiceId { get; } = 10;
    }

    /// <summary>
    /// 列出已选点项目
    /// </summary>
    public class GetStudyPointsService : BaseService, IService
    {
        public Task<CommonHttpResponseData> Action(string content)
        {
            var res = GetModel<ProjectInfoArgs>(content, out var existProject);
            if (!res.IsSuccess)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage));
            List<StudyPoint> allStudyPoints = StudyPointController.GetStudyPoints(existProject.DBName);
            // Each StudyPoint is wrapped in a MonitorPointDetail, the same type the add route
            // takes; a project with no points gives an empty list.
            var monitorPointDetails = allStudyPoints.Select(t => new MonitorPointDetail(t)).ToList();
            return Task.FromResult(new CommonHttpResponseData().SetContent(monitorPointDetails));
        }

        public int ServiceId { get; } = 11;
        public string URL { get; } = "/Study/List";


    }
}
