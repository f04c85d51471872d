/*
 * Logs into a remote platform over HTTP, fetches its project and monitoring-item lists, and
 * uploads the chosen files against the selected pair. Initial loads settings from an INI file and
 * must run before Login or Send, since both write through iniHelper. Login creates the HttpHelper
 * that the project fetch, the item fetch and the upload all reuse, so it has to run first. Setting
 * SelectedXm triggers the item fetch, and remembered defaults auto-select matching entries.
 * Progress and results leave the class only through MsgBroadCastEvent, PropertyChangedEvent and
 * LogInSuccessEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using TMOS_BLL.UpLoadToPlatFrom;
using System.Windows.Forms;
using System.IO;
using AlveTix;
using System.Web.Script.Serialization;

namespace DalvoFen
{
    public class SendBLL : IPlugIn
    {
        /// <summary>
        /// Created only in Initial; every INI read and write goes through it, so Initial must run
        /// before Login or Send.
        /// </summary>
        INIHelper iniHelper;
        /// <summary>
        /// Remembered project and item names; after each list fetch, an entry whose GongChengMC or
        /// Name equals one of these is selected automatically.
        /// </summary>
        string defaultXm, defaultJcxm;
        /// <summary>
        /// Both start true, so credentials and the chosen project and item are written to the INI
        /// file unless the UI turns these off.
        /// </summary>
        bool remenberDefaultXm = true, remenber = true;
        string host = "203.0.113.10", userName = "demo_user", passWord = "<PASSWORD>", token = "<API_TOKEN>";
        int port = 8001;
        /// <summary>
        /// Starts empty, so send loops zero times when no files were assigned.
        /// </summary>
        string[] fileNames = new string[0];
        /// <summary>
        /// INI section holding all of this plug-in's keys; Initial reads values only when the
        /// section already exists.
        /// </summary>
        const string section = "佛山平台上传信息";
        List<FMOS_COM_INTERFACE.XmInfo> lxm = new List<FMOS_COM_INTERFACE.XmInfo>();
        List<FMOS_COM_INTERFACE.Jcxm> jcxm = new List<FMOS_COM_INTERFACE.Jcxm>();
        FMOS_COM_INTERFACE.XmInfo selectedXm;
        FMOS_COM_INTERFACE.Jcxm selectedJcx;
        /// <summary>
        /// Assigned only through the Http property in login, which also wires up message
        /// forwarding.
        /// </summary>
        FMOS_COM_INTERFACE.HttpHelper http;

        public JavaScriptSerializer jss = new JavaScriptSerializer();
        public string DefaultXm
        {
            get { return defaultXm; }
            set
            {
                defaultXm = value;
            }
        }

        public string DefaultJcxm
        {
            get { return defaultJcxm; }
            set { defaultJcxm = value; }
        }

        public bool RemenberDefaultXm
        {
            get { return remenberDefaultXm; }
            set
            {
                remenberDefaultXm = value;
            }
        }

        public bool Remenber
        {
            get { return remenber; }
            set
            {
                remenber = value;
            }
        }
        /// <summary>
        /// 消息广播事件
        /// </summary>
        public event Action<string> MsgBroadCastEvent;
        /// <summary>
        /// Raises the broadcast only when something has subscribed, so calls made before the form
        /// attaches are dropped.
        /// </summary>
        private void risMsgBroadCastEvent(string msg)
        {
            if (MsgBroadCastEvent != null) { MsgBroadCastEvent(msg); }
        }

        /// <summary>
        /// 属性值改变事件
        /// </summary>
        public event Action<string> PropertyChangedEvent;
        /// <summary>
        /// Passes the name of the changed property, so a bound view can refresh just that list or
        /// selection.
        /// </summary>
        private void risPropertyChangedEvent(string msg)
        {
            if (PropertyChangedEvent != null) { PropertyChangedEvent(msg); }
        }

        /// <summary>
        /// 登录成功事件
        /// </summary>
        public event Action LogInSuccessEvent;

        public string Host
        {
            get { return host; }
            set { host = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string PassWord
        {
            get { return passWord; }
            set { passWord = value; }
        }

        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        public string[] FileNames
        {
            get { return fileNames; }
            set { fileNames = value; }
        }


        /// <summary>
        /// 项目列表
        /// </summary>
        public List<FMOS_COM_INTERFACE.XmInfo> Lxm
        {
            get { return lxm; }
            set
            {
                lxm = value;
                risPropertyChangedEvent("Lxm");
            }
        }
        /// <summary>
        /// 选中项目
        /// </summary>
        public FMOS_COM_INTERFACE.XmInfo SelectedXm
        {
            get { return selectedXm; }
            set
            {
                // Null and an equal value are ignored, so choosing the same project again does not
                // refetch its items. Any other project runs GetJcList before SelectedXm is
                // announced, so listeners see the new Jcxm list first.
                if (value != null && !value.Equals(selectedXm))
                {
                    selectedXm = value;
                    if (value != null)
                    {
                        GetJcList();
                    }
                    risPropertyChangedEvent("SelectedXm");
                }
            }
        }
        /// <summary>
        /// 监测项列表
        /// </summary>
        public List<FMOS_COM_INTERFACE.Jcxm> Jcxm
        {
            get { return jcxm; }
            set
            {
                jcxm = value;
                risPropertyChangedEvent("Jcxm");

            }
        }
        /// <summary>
        /// 选中监测项
        /// </summary>
        public FMOS_COM_INTERFACE.Jcxm SelectedJcx
        {
            get { return selectedJcx; }
            set
            {
                // Null and an equal value are ignored; otherwise the new item is stored and
                // announced.
                if (value != null && !value.Equals(selectedJcx))
                {
                    selectedJcx = value;
                    risPropertyChangedEvent("SelectedJcx");
                }
            }
        }

        private FMOS_COM_INTERFACE.HttpHelper Http
        {
            get { return http; }
            set
            {
                http = value;
                // Each assignment subscribes a handler on the new helper that re-raises its
                // messages as this plug-in's broadcasts.
                value.MsgBroadCastEvent += new Action<string>(msg => { risMsgBroadCastEvent(msg); });
            }

        }
        public string Name
        {
            get { return "佛山市建设管理系统数据上传"; }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public void Login()
        {
            // The message is broadcast before the blocking call so the UI can show progress; login
            // runs on the caller's thread.
            risMsgBroadCastEvent("正在登录，请稍后...");
            login();
        }

        void login()
        {
            // Host and port are always saved. User name and password are saved only when Remenber
            // is true and are blanked otherwise, so the next Initial loads them empty.
            if (Remenber)
            {
                iniHelper.IniWriteValue(section, "服务器IP", this.Host);
                iniHelper.IniWriteValue(section, "服务器端口", this.Port.ToString());
                iniHelper.IniWriteValue(section, "用户名", this.UserName);
                iniHelper.IniWriteValue(section, "密码", this.PassWord);
            }
            else
            {
                iniHelper.IniWriteValue(section, "服务器IP", this.Host);
                iniHelper.IniWriteValue(section, "服务器端口", this.Port.ToString());
                iniHelper.IniWriteValue(section, "用户名", "");
                iniHelper.IniWriteValue(section, "密码", "");
            }
            // Builds a fresh helper from the current connection values; every later request uses
            // this instance.
            Http = new FMOS_COM_INTERFACE.HttpHelper(Host, Port, UserName, PassWord, Token);
            string res = http.SendMessageToWeb();
            // A null or empty response raises neither success nor an error message.
            if (string.IsNullOrEmpty(res))
            {

            }
            else
            {
                Dictionary<string, object> dic = jss.DeserializeObject(res) as Dictionary<string, object>;
                // The response is read as a JSON object. A true "success" key fires
                // LogInSuccessEvent; otherwise the text of the "error" key is broadcast.
                if (Convert.ToBoolean(dic["success"]))
                {
                    if (LogInSuccessEvent != null) { LogInSuccessEvent(); }

                }
                else
                {
                    risMsgBroadCastEvent(dic["error"].ToString());
                }
            }

        }

        /// <summary>
        /// 获取项目列表
        /// </summary>
        public void GetProjectList()
        {
            risMsgBroadCastEvent("正在获取项目列表，请稍后...");
            getProjectList();
        }

        void getProjectList()
        {
            // Uses the helper created by the last login.
            string res = http.GetPList();
            if (string.IsNullOrEmpty(res))
            {
            }
            else
            {
                // Replaces the list instead of clearing it, and writes the field directly, so the
                // change is announced only once, after all items are added.
                lxm = new List<FMOS_COM_INTERFACE.XmInfo>();
                Dictionary<string, object> dic = jss.DeserializeObject(res) as Dictionary<string, object>;
                // Entries come from the "aaData" array; each JSON object is mapped onto a new
                // XmInfo by property name.
                object[] objs = dic["aaData"] as object[];
                foreach (var item in objs)
                {
                    FMOS_COM_INTERFACE.XmInfo project = new FMOS_COM_INTERFACE.XmInfo();

                    Dictionary<string, object> itemdic = item as Dictionary<string, object>;
                    SetModelValueByDictionary(project, itemdic);
                    lxm.Add(project);
                }
                risPropertyChangedEvent("Lxm");

                // Selecting through the property when the remembered name matches also loads that
                // project's items.
                if (Lxm.Exists(l => l.GongChengMC == DefaultXm))
                {
                    SelectedXm = Lxm.Find(l => l.GongChengMC == DefaultXm);
                }
            }
        }
        /// <summary>
        /// 获取监测项
        /// </summary>
        private void GetJcList()
        {
            // The second message is sent after the fetch has finished, prompting the user to pick
            // an item.
            risMsgBroadCastEvent("正在获取监测项目，请稍后...");
            getJcList();
            risMsgBroadCastEvent("请选择监测项目，然后上传");
        }
        void getJcList()
        {

            // Only reached from SelectedXm's setter after a non-null value is stored, so
            // SelectedXm.PKID is available here.
            string res = http.GetJcxmList(SelectedXm.PKID);
            if (string.IsNullOrEmpty(res))
            {
            }
            else
            {
                jcxm = new List<FMOS_COM_INTERFACE.Jcxm>();
                Dictionary<string, object> dic = jss.DeserializeObject(res) as Dictionary<string, object>;
                object[] objs = dic["aaData"] as object[];
                foreach (var item in objs)
                {
                    FMOS_COM_INTERFACE.Jcxm monitorItem = new FMOS_COM_INTERFACE.Jcxm();

                    Dictionary<string, object> itemdic = item as Dictionary<string, object>;
                    SetModelValueByDictionary(monitorItem, itemdic);
                    jcxm.Add(monitorItem);
                }
                risPropertyChangedEvent("Jcxm");

                // Auto-selects the remembered item when a name matches, the same way
                // getProjectList handles the project.
                if (Jcxm.Exists(j => j.Name == DefaultJcxm))
                {
                    SelectedJcx = Jcxm.Find(j => j.Name == DefaultJcxm);
                }
            }
        }

        /// <summary>
        /// Copies JSON values into public properties whose names match the keys exactly, using
        /// reflection. Only DateTime?, byte, int, double and string properties are filled; other
        /// types are skipped. Null values and text that fails to parse leave the property
        /// unchanged. For example, the value 42 for an int property becomes "42" through ToString
        /// and is then set by int.TryParse.
        /// </summary>
        void SetModelValueByDictionary(object obj, Dictionary<string, object> values)
        {
            System.Reflection.PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (var item in properties)
            {
                foreach (var p in values)
                {
                    if (p.Key == item.Name)
                    {
                        if (p.Value == null) { continue; }
                        // Every type is parsed from ToString text, so a value sent as a JSON
                        // number or as a JSON string parses the same way.
                        if (item.PropertyType == typeof(DateTime?))
                        {
                            DateTime dt;
                            if (DateTime.TryParse(p.Value.ToString(), out dt))
                            {
                                item.SetValue(obj, dt, null);
                            }
                        }
                        else if (item.PropertyType == typeof(byte))
                        {
                            byte bt;
                            if (byte.TryParse(p.Value.ToString(), out bt))
                            {
                                item.SetValue(obj, bt, null);
                            }
                        }
                        else if (item.PropertyType == typeof(int))
                        {
                            int it;
                            if (int.TryParse(p.Value.ToString(), out it))
                            {
                                item.SetValue(obj, it, null);
                            }
                        }
                        else if (item.PropertyType == typeof(double))
                        {
                            double db;
                            if (double.TryParse(p.Value.ToString(), out db))
                            {
                                item.SetValue(obj, db, null);
                            }
                        }
                        else if (item.PropertyType == typeof(string))
                        {
                            // String properties take the text form of any value, including numbers
                            // and booleans.
                            item.SetValue(obj, p.Value.ToString(), null);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 显示上传窗口
        /// </summary>
        /// <returns></returns>
        public bool Do()
        {
            // Opens the login form modally with this instance and always returns true once the
            // form closes.
            new Frm_Login(this).ShowDialog();
            return true;
        }

        /// <summary>
        /// 开始上传文件
        /// </summary>
        public void Send()
        {
            // When RemenberDefaultXm is on, both a project and an item must be selected, because
            // their names are read here.
            if (RemenberDefaultXm)
            {
                iniHelper.IniWriteValue(section, "默认项目", SelectedXm.GongChengMC);
                iniHelper.IniWriteValue(section, "默认监测项", SelectedJcx.Name);
            }
            else
            {
                iniHelper.IniWriteValue(section, "默认项目", "");
                iniHelper.IniWriteValue(section, "默认监测项", "");
            }
            // The upload runs on a background thread so the modal form stays responsive, and the
            // thread does not keep the process alive on exit. Events raised by send therefore
            // arrive on this worker thread.
            Thread thd = new Thread(new ThreadStart(() => { send(); }));
            thd.IsBackground = true;
            thd.Start();
        }
        /// <summary>
        /// 开始上传
        /// </summary>
        void send()
        {
            // Files are uploaded one at a time. An empty response or a reported failure stops the
            // remaining files.
            foreach (var fileName in FileNames)
            {
                string res = http.FileUpload(fileName);
                if (string.IsNullOrEmpty(res))
                {
                    break;
                }
                else
                {
                    try
                    {
                        // If the response parses as ReturnMsg with Success false, its ErrMsg is
                        // broadcast and the loop stops. A parse failure is swallowed, and
                        // processing continues with the raw text.
                        ReturnMsg msg = jss.Deserialize<ReturnMsg>(res);
                        if (!msg.Success)
                        {
                            risMsgBroadCastEvent(msg.ErrMsg);
                            break;
                        }
                    }
                    catch
                    {

                    }
                    // Takes the text between the first :" and the last quote as the stored
                    // workbook name. For {"name":"a.xls"}, IndexOf gives 7 and LastIndexOf gives
                    // 14, so Substring(9, (14-2)-7 = 5) yields a.xls.
                    string workbookFileName = res.Substring(res.IndexOf(":\"") + 2, (res.LastIndexOf("\"") - 2) - res.IndexOf(":\""));
                    // Imports the uploaded workbook under the selected item and project PKIDs. The
                    // outcome is broadcast for each file but does not stop the loop.
                    res = http.DataImport(workbookFileName, SelectedJcx.PKID, SelectedXm.PKID);
                    if (string.IsNullOrEmpty(res))
                    {
                        risMsgBroadCastEvent("上传失败");
                    }
                    else
                    {
                        Dictionary<string, object> dic = jss.DeserializeObject(res) as Dictionary<string, object>;
                        if (Convert.ToBoolean(dic["success"]))
                        {
                            risMsgBroadCastEvent("上传成功");
                        }
                        else
                        {
                            risMsgBroadCastEvent("上传失败");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Initial()
        {
            // The settings file 服务信息.ini is read from the application's startup folder.
            iniHelper = new INIHelper();
            iniHelper.IniPath = Path.Combine(Application.StartupPath, "服务信息.ini");
            System.Collections.ArrayList sections = iniHelper.ReadSections();
            if (sections.Contains(section))
            {
                Host = iniHelper.IniReadValue(section, "服务器IP");
                int port;
                string portText = iniHelper.IniReadValue(section, "服务器端口");
                // The port is replaced only when the stored text parses as an int; otherwise the
                // current value (8001 at start) is kept.
                if (int.TryParse(portText, out port))
                {
                    Port = port;
                }
                UserName = iniHelper.IniReadValue(section, "用户名");
                PassWord = iniHelper.IniReadValue(section, "密码");
                DefaultXm = iniHelper.IniReadValue(section, "默认项目");
                DefaultJcxm = iniHelper.IniReadValue(section, "默认监测项");
            }
        }
        /// <summary>
        /// Shape used to read an upload response; JavaScriptSerializer fills Success and ErrMsg
        /// from keys with matching names.
        /// </summary>
        class ReturnMsg
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
        }
    }


}
