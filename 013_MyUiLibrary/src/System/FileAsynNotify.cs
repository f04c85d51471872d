/*
 * Progress notifier for file work that formats Message from the total size, the completed amount
 * and the average per-second speed.
 */
using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// 文件操作使用异步消息.
    /// </summary>
    public class FileAsynNotify : DefaultAsynNotify
    {
        public FileAsynNotify()
        {
            
        }

        public override double Total
        {
            get { return _Total; }
            protected set
            {
                this._Total = value;
                // The total text is cached once here, truncated to a whole number.
                _TotalDesc = ((long)value).ToString();
                OnPropertyChanged("Total");
            }
        }

        /// <summary>
        /// 消息返回格式.
        /// </summary>
        public string MessageFormat = "总大小{0}，已完成{1}，平均速度{2}/s";

        string _TotalDesc;
        double _Total;
        /// <summary>
        /// The mes argument is not used; the text comes only from MessageFormat.
        /// </summary>
        protected override void SetMessage(string mes)
        {
            int i = UsedSecond;
            // Formatting a long with F4 adds four zero decimals, e.g. 1234 gives 1234.0000.
            string completed = ((long)Completed).ToString("F4");
            string bs = "0KB";
            // With no elapsed seconds the speed stays 0KB; otherwise it is Completed over seconds,
            // truncated, e.g. 5000 over 2 gives 2500.
            if (i > 0)
            {
                bs = ((long)(Completed / i)).ToString();
            }
            Message = string.Format(MessageFormat, _TotalDesc, completed, bs);
        }
    }
}
