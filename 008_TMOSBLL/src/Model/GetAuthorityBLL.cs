/*
 * Sets the process-wide authority (the licence rights) at startup and formats it for display.
 * Initial tries sources in this order: an attached debugger, a built-in table keyed by the
 * machine's hardware code, then a dongle read through the injected IGetAuthority. If the dongle's
 * data cannot be read, it falls back to trial rights. Every assignment goes through the static
 * Authority setter, which ignores null and adds implied task types. Summy and IsDogInsert are
 * static text and a flag that Initial writes and GetAuthorityInfoTips reads.
 */
using AlveTix.GalrerenComunication;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using TMOS_DAL.MODEL;
using QuataLor.HardWare;
using WupiConmuniation;
using Version = WupiConmuniation.Version;

namespace TMOS_BLL.Model
{
    public class GetAuthorityBLL
    {
        /// <summary>
        /// Static, so the whole process shares one authority. It holds a default Authority until
        /// Initial assigns one.
        /// </summary>
        static Authority authority = new Authority();

        public static Authority Authority
        {
            get { return GetAuthorityBLL.authority; }
            // The setter changes the assigned object's own AllowTaskTypes list. A shared instance,
            // such as a table entry, therefore keeps the added types for the rest of the process.
            set
            {
                if (value == null)
                {
                    return;//权限不允许为null
                }

                GetAuthorityBLL.authority = value;
                // Traverse is always granted, whatever the source.
                if (!value.AllowTaskTypes.Contains(TaskType.Traverse))
                {
                    value.AllowTaskTypes.Add(TaskType.Traverse);
                }
                // Multi-station fixed monitoring brings the calculation, unite single-station and
                // unite data-receive task types. Each is added only if absent, so assigning the
                // same object again adds no duplicates.
                if (value.AllowTaskTypes.Contains(TaskType.MultiStFxdMs))
                {
                    if (!value.AllowTaskTypes.Contains(TaskType.CalculationTask))
                    {
                        value.AllowTaskTypes.Add(TaskType.CalculationTask);
                    }
                    if (!value.AllowTaskTypes.Contains(TaskType.UniteSingleStTask))
                    {
                        value.AllowTaskTypes.Add(TaskType.UniteSingleStTask);
                    }
                    if (!value.AllowTaskTypes.Contains(TaskType.UniteSingleStDataReceiveTask))
                    {
                        value.AllowTaskTypes.Add(TaskType.UniteSingleStDataReceiveTask);
                    }
                }
            }
        }

        /// <summary>
        /// Fixed rights for the table entry that uses it: two task types, at most two running
        /// tasks, and no expiry.
        /// </summary>
        static Authority TwoTs = new Authority
        {
            Version = Version.DradanixNeiBu,
            AllowTaskTypes = new List<TaskType> { TaskType.SingleStFxdMs, TaskType.MultiStFxdMs },
            MaxTaskCount = 2,
            TimeOutTime = DateTime.MaxValue
        };

        /// <summary>
        /// Maps a hardware code to its rights. Initial looks up the code here before any dongle
        /// check. The entries are built once, when the type is initialized.
        /// </summary>
        private static Dictionary<string, Authority> authorities = new Dictionary<string, Authority>()//测试使用的软个密锁序列号
        {
            {"488a6a7fb928ae95666f6e526631532b",new Authority().SetVersionAuthority(Version.TrialEdition) },   //测试
            {"e34e5b0a096f4aeeca6255028bec1e56",new Authority().SetVersionAuthority(Version.TrialEdition) },   //软锁测试1


            {"0ade4fe58996c647a0d904cade68c3ba",TwoTs},   //备用

            {"cd38bc6b7caa75794752ee94bc37d8c7",new Authority().SetVersionAuthority(Version.TrialEdition) },   //备用
            {"2da17b84d0c58a9dafa78a9ff0886e20",new Authority().SetVersionAuthority(Version.TrialEdition) },   //备用

            {"347346829b95076f8948ad570c962cd0",new Authority().SetVersionAuthority(Version.AuthorityEditionTs) },//生产使用，感应设备
            {"BRM6NQKTANQMBS8T5S42CWG1X54EGJ4XZB0Z88K81XQEEQWW4EZ0",new Authority().SetVersionAuthority(Version.AuthorityEditionTs) },
            {"B1XJR202Q2BAF6JBPW2AXBGGS5V9DK3EVNTB82CVTRGJ2TG0W8E0",new Authority().SetVersionAuthority(Version.AuthorityEditionTs) },
            {"EE24Y4G0KFZCMPMZ9SS0SJJEEJGDN9GVT989FK28TQVNBZAQQE40",new Authority().SetVersionAuthority(Version.AuthorityEditionTs) },

            //测试三站
            {"68f039cb575a278e8ele7de8880e019a",new Authority().SetVersionAuthority(Version.TrialEdition) },

            

            //只用于到期客户测试，不用于销售,
            {"ff29c47c2707473fbe2c493643edcec2",new Authority().SetVersionAuthority(Version.TrialEdition).Apply(it => it.MaxTaskCount = 3) },
        };

        /// <summary>
        /// 感应加密锁有关的字符串
        /// </summary>
        public static string Summy { get; set; }

        /// <summary>
        /// Resolved from DIC each time a GetAuthorityBLL is constructed.
        /// </summary>
        private IGetAuthority GetAuthorityTool = DIC.GetInstance<IGetAuthority>();
        public string DogList { get; private set; }

        public CommonExecuteResult Initial()
        {
            // With a debugger attached, the AuthorityEditionTs rights are granted without reading
            // the hardware code or a dongle. Summy is left as it was.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                GetAuthorityBLL.Authority = new Authority().SetVersionAuthority(Version.AuthorityEditionTs);
                return CommonExecuteResult.Success;
            }

            string h = DIC.GetInstance<IHardWareCodeProvider>().GetHardWareCode();

            // A listed hardware code wins over any inserted dongle, and IsDogInsert is not
            // changed.
            if (authorities.ContainsKey(h))
            {
                Authority = authorities[h];
                Summy = FormatHelper.GetWord("NoEncryptionDeviceFound");//"找不到加密狗, "
                return CommonExecuteResult.Success;
            }

            // On the dongle path, Summy first holds the expiry time. If reading the rights fails,
            // it is replaced by the error text, so the expiry is no longer shown.
            var isInsert = GetAuthorityTool.IsSolfwareDogInsert();
            if (isInsert)
            {
                DateTime tl = GetAuthorityTool.GetTimeOut();
                Summy = FormatHelper.GetFormatString("ExpirationTimeFormat", tl);

                Authority ath = new Authority();

                var ret = GetAuthorityTool.Get(out ath);
                if (ret)//获取用户设置的权限
                {
                    // IsDogInsert is set only when the dongle's rights were read. Initial never
                    // sets it back to false.
                    IsDogInsert = true;
                    Authority = ath;//将读出来的权限设置到软件
                }
                else//获取用户设置的权限失败，则设置默认的权限
                {
                    Summy = FormatHelper.GetFormatString("ReadAuthorityErrorFormat", GetAuthorityTool.LastError);
                    // Both branches return Success, so a present dongle with unreadable data still
                    // lets the program run with trial rights.
                    SetDefaultAuthorityWhileGetUserDataFail();
                }

                return CommonExecuteResult.Success;//加密狗已经插入
            }

            // Reaching here means the hardware code is not listed and no dongle was found, so
            // Initial fails with the localized no-permission message.
            if (!authorities.ContainsKey(h))
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NotUsePermission")));//"没有使用权限"
            }

            Authority = authorities[h];//将读出来的权限设置到软件
            Summy = FormatHelper.GetWord("NoEncryptionDeviceFound");//"找不到加密狗, "

            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 当前的加密狗是否插入，自定义的权限保存硬件的时候修改
        /// </summary>
        public static bool IsDogInsert { get; set; }

        /// <summary>
        /// The setter runs when the new object is assigned, before Initial and SetVersionAuthority
        /// act on that same object. Its added task types therefore come first.
        /// </summary>
        private void SetDefaultAuthorityWhileGetUserDataFail()
        {
            Authority = new Authority();
            Authority.Initial();
            Authority.SetVersionAuthority(Version.TrialEdition);


            // Appends the last error and a localized default-permissions note, separated by "|",
            // to the message Initial already set.
            Summy += "|" + GetAuthorityTool.LastError + "|" + FormatHelper.GetWord("UseDefaultPermissions");//| 读取失败|使用默认权限
        }


        /// <summary>
        /// Builds multi-line text: Summy if set, the custom-permission flag, the task limit, and
        /// each restriction of the current authority that is not null. List values are joined with
        /// commas.
        /// </summary>
        public static string GetAuthorityInfoTips()
        {
            StringBuilder sb = new StringBuilder();
            if (Summy != null)
            {
                sb.AppendLine(Summy);
            }
            sb.AppendLine(FormatHelper.GetFormatString("UseCustomPermissionsFormat", IsDogInsert));//使用自定义权限：{0}

            // Reads the property once into a local, so every line describes the same object.
            Authority authority = Authority;
            if (authority == null)
            {
                return sb.ToString();
            }

            if (authority.AllowConnectMethods != null)
            {
                string list = string.Join(",", authority.AllowConnectMethods);
                sb.AppendLine(FormatHelper.GetFormatString("ConnectionMethodRestrictionsFormat", list));//连接方式限制：{0}
            }

            sb.AppendLine(FormatHelper.GetFormatString("MaximumNumberOfRunningTasksFormat", authority.MaxTaskCount));//最大运行任务数：{0}

            if (authority.AllowInstrumentIDs != null)
            {
                IEnumerable<string> ids = authority.AllowInstrumentIDs;
                sb.AppendLine(FormatHelper.GetFormatString("AllowToConnectIinstrumentIdsFormat", string.Join(", ", ids)));//允许连接的仪器编号：{0}
            }
            if (authority.AllowTaskTypes!=null)
            {
                sb.AppendLine(FormatHelper.GetFormatString("AllowTaskTypesFormat", string.Join(",", CHNAuthroities(authority.AllowTaskTypes))));//允许使用的任务模式：{0}
            }

            return sb.ToString();
        }

        /// <summary>
        /// Maps task types to localized names for the three monitoring modes only. Other types,
        /// such as Traverse and the types the setter adds, are dropped, so a list holding only
        /// those gives an empty result.
        /// </summary>
        private static List<string> CHNAuthroities(List<TaskType> TaskTypes)
        {
            List<string> aut = new List<string>();
            foreach (var item in TaskTypes)
            {
                switch (item)
                {
                    case TaskType.MultiStFlowMs:
                        aut.Add(FormatHelper.GetWord("MultiStationMonitorFlowTask"));
                        break;
                    case TaskType.MultiStFxdMs:
                        aut.Add(FormatHelper.GetWord("MultiStationMonitorFixTask"));
                        break;
                    case TaskType.SingleStFxdMs:
                        aut.Add(FormatHelper.GetWord("SingleStationMonitorTask"));
                        break;
                    default:
                        break;
                }
            }
            return aut;
        }
    }
}
