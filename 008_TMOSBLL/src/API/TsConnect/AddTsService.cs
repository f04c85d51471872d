/*
 * Adds an instrument to a project. It rejects a name already stored, saves a TCP-client record
 * built from the request, and notifies the connection controller. It connects immediately only
 * when IsUse is set.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System;
using System.Threading.Tasks;
using TsControlor.Model;

namespace TMOS_BLL.API.TsConnect
{
    public class AddTsService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/AddTemp";

        public int ServiceId => 27;
        private class Args : ProjectInfoArgs
        {
            public string TsName { get; set; }
            public string ServerIp { get; set; }
            public int ServerPort { get; set; }
            public int TsType { get; set; }
            public bool IsUse { get; set; }
        }
        public async Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content, out var existProject);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }
            var resContent = getModelRes.Content;

            //判断是否已经存在
            var tsName = resContent.TsName;
            var tsbll = new InstrumentBLL(existProject.DBName);
            // Duplicate check is by exact name within the project's database.
            if (tsbll.GetModel(t => t.Name == tsName, out var ts))
            {
                return new CommonHttpResponseData().SetErrorMsg(
                    FormatHelper.GetWord("InstrumentAlReadyExistsFormat", resContent.TsName));
            }

            //添加到数据库
            ts = new TMOS_DAL.MODEL.Instrument();
            ts.Name = tsName;
            // The connection method is always TcpClient, with address and port taken from the
            // request. IsUse becomes AutoConnect.
            ts.Connect_METHOD = AlveTix.GalrerenComunication.ConnectMethod.TcpClient;
            ts.PowerControl = true;
            ts.RemoteIP = resContent.ServerIp;
            ts.RemotePort = resContent.ServerPort;
            ts.InstrumentType = GetTsType(resContent.TsType);
            ts.AutoConnect = resContent.IsUse;
            ts.TimeRefresh = true;
            ts.SendHeartBreak = true;
            ts.TMOSProject = existProject;
            if (!tsbll.Add(ts))
            {
                return new CommonHttpResponseData().SetErrorMsg(tsbll.LastException.Message);
            }
            // The controller is notified only after the database add succeeds.
            TsConnController.NotifyAddIntrument(existProject, ts);

            //是否需要连接全站仪
            if (!ts.AutoConnect)
            {
                // Without auto-connect, the response echoes the parsed request back.
                return new CommonHttpResponseData().SetContent(getModelRes.Content);
            }

            // 连接全站仪
            var res = await TsConnController.CreateOrActiveTsAsync(ts, null);
            if (!res.IsSuccess)
            {
                // On a failed connection, the returned instrument is masked and stopped before the
                // error is sent.
                res.Content.MaskSignal();
                res.Content.StopMeasureAndMotor();
                return new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage);
            }

            // On success, the response carries the instrument description from GetTs.
            return new CommonHttpResponseData().SetContent(await this.GetTs(ts, existProject, false));
        }

        public static void Test()
        {
            var a = new Args()
            {
                 TsName = "IX2",
                 IsUse = true,
                 ProjectName = "demo",
                 ServerIp = "192.168.1.104",
                 ServerPort = 7000,
                 TsType = 0,
            };
        }
    }
}
