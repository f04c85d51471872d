/*
 * Connection settings for an external platform that task data is sent to: address, credentials,
 * task id, URLs and optional send formats. Description is for the UI only; it is not mapped to a
 * column and raises PropertyChanged when set. The other properties are plain auto-properties that
 * notify nothing unless a caller uses RisPropertyChanged.
 */
using QuariLor;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 对接平台
    /// </summary>
    public class BasePlatformInfo : INotifyPropertyChanged
    {
        private string description;

        [Description("任务上传到平台的平台名称")]
        public string PlatformName { get; set; } = string.Empty;
        public string Ip { get; set; } = "127.0.0.1";
        /// <summary>
        /// Defaults to -1, which is not a valid port, until it is configured.
        /// </summary>
        public int Port { get; set; } = -1;
        public string UserName { get; set; } = string.Empty;
        public string PassWord { get; set; } = string.Empty;

        /// <summary>
        /// Stored as varchar(1000), so longer strings do not fit the column.
        /// </summary>
        [FreeSql.DataAnnotations.Column(DbType = "varchar(1000)")]
        public string UserData { get; set; } = string.Empty;
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public string Description
        {
            get => description; set
            {
                description = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises a change notification for any property by name, because the auto-properties do
        /// not notify on their own.
        /// </summary>
        public void RisPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Defaults to -1 until a task is linked.
        /// </summary>
        public long TaskId { get; set; } = -1;

        public string Url { get; set; } = string.Empty;

        public string CycDataUrl { get; set; } = string.Empty;

        [Description("发送格式，有些平台要固定格式，不用")]
        public string OrglDFormat { get; set; } = string.Empty;
        [Description("发送格式，有些平台要固定格式，不用")]
        public string ResultDFormat { get; set; } = string.Empty;

    }
}
