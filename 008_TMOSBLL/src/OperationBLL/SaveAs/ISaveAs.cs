using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuariLor;
using System.ComponentModel;
using System.Text;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 输出成果的接口
    /// </summary>

    public interface ISaveAs
    {
        /// <summary>
        /// Short name used to choose the output format.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Full descriptive name of the output format.
        /// </summary>
        string LongName { get; }

        /// <summary>
        /// 当前数据写入文件的进度
        /// </summary>
        Action<int, int,string> ProcessChangeEvent { get; set; }

        /// <summary>
        /// 当前要输出的项目
        /// </summary>
        TMOSProject SelectProject { get; set; }

        /// <summary>
        /// 要输出的项目
        /// </summary>
        TMOSTask SelectTask { get; set; }

        /// <summary>
        /// 要导出的开始测回
        /// </summary>
        int SelectStartCyc { get; set; }

        /// <summary>
        /// 要导出的结束测回
        /// </summary>
        int SelectEndCyc { get; set; }

        /// <summary>
        /// 要输出的文件名,没有后缀名
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// 要输出的文件夹路径
        /// </summary>
        string FileDir { get; set; }

        /// <summary>
        /// 默认该输出成果的文件的格式为.dat
        /// </summary>
        string FileType { get;  }

        /// <summary>
        /// 不输出的点的列表
        /// </summary>
        List<long> NotOutputPoints { get; }

        /// <summary>
        /// 输出点选择的小组
        /// </summary>
        long SelectPointTeam { get; set; }

        /// <summary>
        /// 是否启用选择点
        /// </summary>
        bool EnableSelectNotOuputPoints { get;  }

        /// <summary>
        /// 返回实际输出的文件
        /// </summary>
        [Description("返回实际输出的文件")]
        Task<CommonExecuteResult<List<string>>> OutPut();


        #region 用户数据

        /// <summary>
        /// 是否需要用户自定义数据
        /// </summary>
        bool NeedUserData { get; }

        /// <summary>
        /// 用户自定义字符串的提示
        /// </summary>
        string UserDataTips { get;}

        /// <summary>
        /// 字符串
        /// </summary>
        [Description("用户数据")]
        string UserData { get; set; }
        #endregion

        /// <summary>
        /// 是否启用修改编码
        /// </summary>
        bool EnableSelectEncoding { get; }

        /// <summary>
        /// 保存时使用的编码，默认为utf-8，用户可以选择
        /// </summary>
        Encoding EnCoding { get; set; }
    }
}
