/*
 * Holds the license limits for the software: an edition level, a task cap, an expiry time and four
 * allow-lists. Initial resets it to the no-license state, and SetVersionAuthority sets the edition
 * in a chainable way.
 */
using System;
using System.Collections.Generic;
using AlveTix.GalrerenComunication;
using TMOS_DAL.MODEL;

namespace WupiConmuniation
{
    /// <summary>
    /// 软件版本（授权级别）
    /// </summary>
    public enum Version
    {
        TrialEdition,
        TrialVersion,
        AuthorityEditionTs,
        DradanixNeiBu,
        NewVersion,
    }

    /// <summary>
    /// 允许连接的仪器品牌
    /// </summary>
    public enum AllowInstrumentType
    {
        索佳,
        徕卡,
        COMMON_INSTRUMENT,
        AY_INSTRUMENT,
    }

    /// <summary>
    /// 使用权限：版本、最大运行任务数、截止时间，允许的任务类型、仪器类型、连接方式和仪器编号。
    /// 由加密狗中的用户数据（JSON）读出；空列表表示不限制。
    /// </summary>
    public class Authority
    {
        public Version Version { get; set; } = Version.TrialEdition;

        public int MaxTaskCount { get; set; }

        /// <summary>
        /// Defaults to the moment the object is constructed, the same value Initial resets it to.
        /// </summary>
        public DateTime TimeOutTime { get; set; } = DateTime.Now;

        public List<TaskType> AllowTaskTypes { get; set; } = new List<TaskType>();

        public List<AllowInstrumentType> AllowInstrumentTypes { get; set; } = new List<AllowInstrumentType>();

        public List<ConnectMethod> AllowConnectMethods { get; set; } = new List<ConnectMethod>();

        public List<string> AllowInstrumentIDs { get; set; } = new List<string>();

        /// <summary>
        /// 回到没有任何许可的状态
        /// </summary>
        public void Initial()
        {
            Version = Version.TrialEdition;
            MaxTaskCount = 0;
            TimeOutTime = DateTime.Now;
            // The lists are cleared in place rather than replaced. Any other holder of a reference
            // to these same lists therefore sees them emptied too.
            AllowTaskTypes.Clear();
            AllowInstrumentTypes.Clear();
            AllowConnectMethods.Clear();
            AllowInstrumentIDs.Clear();
        }

        /// <summary>
        /// 设置版本，返回本对象以便连写
        /// </summary>
        public Authority SetVersionAuthority(Version version)
        {
            Version = version;
            // Returning this allows chaining, e.g. new Authority().SetVersionAuthority(version) in
            // one expression.
            return this;
        }
    }
}
