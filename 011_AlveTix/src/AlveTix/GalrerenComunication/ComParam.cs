using System.Collections.Generic;

namespace AlveTix.GalrerenComunication
{
    /// <summary>
    /// 本类是一个Com串口参数类的实现类
    /// </summary>
    public class ComParam:IComParam
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 如Com3,可理解为端口名，在port.name显示的
        /// </summary>
        public string COM { get; set; }
        /// <summary>
        /// 波特率
        /// </summary>
        public int BaudRate { get; set; } = 9600;
        /// <summary>
        /// 数据位常数
        /// </summary>
        public int DataBits { get; set; } = 8;
        /// <summary>
        /// 停止位
        /// </summary>
        public StopBits StopBits { get; set; } = StopBits.One;
        /// <summary>
        /// 校验位
        /// </summary>
        public Parity Parity { get; set; } = Parity.None;
        /// <summary>
        /// 波特率列表
        /// </summary>
        public static List<int> BaudRates = new List<int>() {300, 600, 1200, 4800, 9600, 19200, 38400, 115200 };
        /// <summary>
        /// 数据位常数列表
        /// </summary>
        public static List<int> DataBitses  =new List<int>() {8, 6, 7 };
    }
}
