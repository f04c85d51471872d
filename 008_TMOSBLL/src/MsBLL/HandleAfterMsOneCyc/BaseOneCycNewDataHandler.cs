/*
 * Shares setup for handlers that reprocess data after one measurement cycle. The constructor
 * clones the task and builds one business-logic object per data table, all bound to the project's
 * database. Each of these objects forwards its messages through the inherited risMsgBroadCast.
 * risOnImportanceMsgBroadCast raises a separate event that adds the project, the cloned task and a
 * cycle number to the message.
 */
using System;
using TMOS_BLL.OperationBLL;
using QuariLor;
using TMOS_DAL;
using QuariLor.TraverseNet.Adjust;
using System.Linq.Expressions;
using TMOS_DAL.MODEL;
using AlveTix.OtherModel;
using System.Threading.Tasks;
using TMOS_BLL.UpLoadToPlatFrom;

namespace TMOS_BLL.MsBLL.HandleAfterMsOneCyc
{
    /// <summary>
    /// 一个周期基降维再处理者
    /// </summary>
    public class BaseOneCycNewDataHandler : MsgBroadcaster
    {
        /// <summary>
        /// 广播重要信息
        /// </summary>
        public event Action<TMOSProject, TMOSTask, int, string> OnImportanceMsgBroadCast;
        protected readonly OriginalDataBLL orglBLL;
        protected readonly AutoReportRegistBLL aRRBLL;
        protected readonly ErrorPointBLL epbll;
        protected readonly WarmDataBLL wpbll;
        protected readonly SendDataFailRecordBLL sendDataFailRecordBLL;
        protected readonly CycInfoBLL cycinfoBLL;
        protected readonly CycBLL cycbll;
        protected readonly ChBLL chBLL;
        /// <summary>
        /// Holds task.Clone() rather than the caller's instance; this is the task passed to
        /// OnImportanceMsgBroadCast listeners.
        /// </summary>
        protected readonly TMOSTask Task;
        protected readonly TMOSProject TMOSProject;
        protected readonly CycDeleteRecordBLL cycDelRecordBLL;
        /// <summary>
        /// 广播重要信息
        /// </summary>
        /// <param name="cyc"></param>
        /// <param name="msg"></param>
        public void risOnImportanceMsgBroadCast(int cyc, string msg)
        {
            // Does nothing when there is no subscriber; the project and task sent are the ones
            // fixed at construction.
            this.OnImportanceMsgBroadCast?.Invoke(TMOSProject, Task, cyc, msg);
        }

        /// <summary>
        /// 重要数据分析
        /// </summary>
        /// <param name="TMOSTask"></param>
        public BaseOneCycNewDataHandler(TMOSTask task, TMOSProject TMOSProject)
        {
            // TMOSProject is assigned first because every object built below reads its DBName.
            this.TMOSProject = TMOSProject;
            Task = task.Clone();
            aRRBLL = new AutoReportRegistBLL(this.TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // Unlike the others, the cycle object is also given the task's adjustor name.
            cycbll = new TMOS_BLL.CycBLL(task.GetAdjustorName(), this.TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            chBLL = new TMOS_BLL.ChBLL(this.TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            sendDataFailRecordBLL = new TMOS_BLL.SendDataFailRecordBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            epbll = new TMOS_BLL.ErrorPointBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            wpbll = new TMOS_BLL.WarmDataBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            orglBLL = new OriginalDataBLL(this.TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            cycDelRecordBLL = new CycDeleteRecordBLL(this.TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            cycinfoBLL = new CYCInfoBLL(this.TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };


        }


    }
}
