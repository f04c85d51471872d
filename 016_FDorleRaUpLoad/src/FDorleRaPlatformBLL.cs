/*
 * Plug-in that drives the upload from a dialog and sends the result rows of one chosen cycle
 * through its FDorleRaPlatform instance. It loads the projects and keeps the last serial number,
 * project and task in an INI file. Selection cascades: setting SelectProject loads that project's
 * Tasks, and setting SelectTask reads the highest cycle into MaxCyc, so a project must be chosen
 * before a task. UpLoad runs the database read and the send on the thread pool and reports each
 * outcome through MsgBroadCastEvent, which is raised on that worker thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuariLor;
using AlveTix;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FDorleRaUpLoad
{
    public class FDorleRaPlatformBLL : BaseUpLoadPlugIn<FDorleRaPlatform>, IPlugIn
    {
        string IPlugIn.Name => Name;
        public FDorleRaPlatformBLL()
        {

        }
        int targetCyc;
        public int TargetCyc { set { targetCyc = value; } get { return targetCyc; } }
        string DBName;
        /// <summary>
        /// Carries each status or error message, with this plug-in as sender. Subscribers may be
        /// called from a thread-pool thread.
        /// </summary>
        public event Action<string, object> MsgBroadCastEvent;
        private void risMsgBroadCastEvent(string msg)
        {
            MsgBroadCastEvent?.Invoke(msg, this);
        }

        List<TMOSProject> projects = new List<TMOSProject>();
        public List<TMOSProject> Projects { set => projects = value; get => projects; }
        TMOSProject selectProject;
        public TMOSProject SelectProject
        {
            get => selectProject;
            set
            {
                // A null or equal project is ignored, so selecting the same project again does not
                // reload tasks. If listing tasks fails, the previous Tasks list stays.
                if (value != null && !value.Equals(selectProject))
                {
                    selectProject = value;
                    DBName = value.DBName;
                    if (new TMOSTaskBLL(value.DBName).ListAll(out List<TMOSTask> ts))
                    {
                        Tasks = ts;
                    }
                }
            }
        }
        List<TMOSTask> tasks = new List<TMOSTask>();
        public List<TMOSTask> Tasks { set => tasks = value; get => tasks; }
        TMOSTask task;
        public TMOSTask SelectTask
        {
            get => task;
            set
            {
                if (value != null && !value.Equals(task))
                {
                    task = value;

                    // Uses SelectProject's database, so a project must already be selected. The
                    // max cycle is taken over this task's original data rows, and MaxCyc keeps its
                    // old value if the query fails.
                    if (new OriginalDataBLL(SelectProject.DBName).Max(p => p.CYC, p => p.TaskId == value.ID, out int maxcyc))
                    {
                        MaxCyc = maxcyc;
                    }
                }
            }
        }
        /// <summary>
        /// Forwards to the platform's liushuihao, which GetBytesArray stamps into each packet on
        /// the UpLoad path.
        /// </summary>
        public string Liushuihao { set => upLoadToPlatBLL.liushuihao = value; get => upLoadToPlatBLL.liushuihao; }
        int maxCyc;
        public int MaxCyc { get => maxCyc; protected set => maxCyc = value; }
        AlveTix.INIHelper iniHelper;
        string section = "武汉中岩数据上传信息";
        public void Initial()
        {
            if (new TMOSProjectBLL().ListAll(out List<TMOSProject> ps))
            {
                Projects = ps;
            }
            // The INI file sits next to the executable; a missing section leaves the serial number
            // and selections untouched.
            string CorrPath = System.IO.Path.Combine(Application.StartupPath, "服务信息.ini");
            iniHelper = new INIHelper()
            {
                IniPath = CorrPath
            };
            ArrayList sections = iniHelper.ReadSections();
            if (sections.Contains(section))
            {
                Liushuihao = iniHelper.IniReadValue(section, "流水号");
                string pj = iniHelper.IniReadValue(section, "默认项目"), ts = iniHelper.IniReadValue(section, "默认任务");
                if (Projects.Exists(p => p.ProjectName == pj))
                {
                    SelectProject = Projects.Find(p => p.ProjectName == pj);
                }
                // Must follow the project selection, because Tasks is only filled by the
                // SelectProject setter.
                if (Tasks.Exists(t => t.TaskName == ts))
                {
                    SelectTask = Tasks.Find(t => t.TaskName == ts);
                }
            }
        }
        /// <summary>
        /// Shows the dialog modally and returns true whatever the user does.
        /// </summary>
        public bool Do()
        {
            Frm_UpLoad frm = new Frm_UpLoad(this);
            frm.ShowDialog();
            return true;
        }

        public void UpLoad()
        {
            if (SelectProject == null || SelectTask == null)
            {
                risMsgBroadCastEvent("必须选择项目和任务");
                return;
            }
            // With remembering on, the current values are saved; otherwise the saved values are
            // blanked, so the next Initial restores empty settings.
            if (Remenber)
            {
                iniHelper.IniWriteValue(section, "流水号", Liushuihao);
                iniHelper.IniWriteValue(section, "默认项目", SelectProject.ProjectName);
                iniHelper.IniWriteValue(section, "默认任务", SelectTask.TaskName);
            }
            else
            {
                iniHelper.IniWriteValue(section, "流水号", "");
                iniHelper.IniWriteValue(section, "默认项目", "");
                iniHelper.IniWriteValue(section, "默认任务", "");
            }

            // The work item reads task and targetCyc when it runs, not when it is queued. It
            // broadcasts a message and returns early if the query fails or finds no rows for the
            // cycle.
            ThreadPool.QueueUserWorkItem(async o =>
            {
                DataCollection dataCollection = new DataCollection()
                {
                    Task = task,
                    TMOSProject = SelectProject,
                    DataCyc = TargetCyc,
                };
                // Reads from DBName, the selected project's database, with an adjustor name taken
                // from the task.
                CycBLL cycbll = new CycBLL(TMOS_BLL.TaskExtend.GetAdjustorName(task), DBName);
                if (cycbll.List(c => c.CYC == targetCyc && c.TaskId == task.ID, out List<Cyc> cycs))
                {
                    if (cycs.Count > 0)
                    {
                        dataCollection.Cycs.AddRange(cycs);
                    }
                    else
                    {
                        risMsgBroadCastEvent(string.Format("没有周期{0}的结果数据上传失败", TargetCyc));
                        return;
                    }
                }
                else
                {
                    risMsgBroadCastEvent("上传失败" + cycbll.LastException.Message);
                    return;
                }
                // On success the rows are packed and sent; on failure the result's ErrorMessage is
                // broadcast as the reason.
                CommonExecuteResult<string> executeResult = await upLoadToPlatBLL.SendResultData(dataCollection);
                if (executeResult.IsSuccess)
                {
                    risMsgBroadCastEvent("上传成功");
                }
                else
                {
                    risMsgBroadCastEvent(string.Format("上传失败，原因：{0}\r\n", executeResult.ErrorMessage));
                }
            });
        }
    }
}
