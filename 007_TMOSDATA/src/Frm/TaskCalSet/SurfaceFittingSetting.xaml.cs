/*
 * Edits the extra arguments for SurfaceFittingAdjustor and exchanges them through
 * ISetTaskExtraArgs as a Base64 string. Initial replaces BLL with the arguments decoded by
 * SurfaceFittingArgs.GetArgs and raises PropertyChanged so bindings pick up the new object.
 * GetBase64Str turns BLL into JSON, then UTF-8 bytes, then Base64.
 */
using QuariLor;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Web.Script.Serialization;
using TMOS_BLL.Model.MathMethod.Adjust;

namespace TMOS_DATA.Frm.TaskCalSet
{
    /// <summary>
    /// SurfaceFittingSetting.xaml 的交互逻辑
    /// </summary>
    public partial class SurfaceFittingSetting : UserControl,ISetTaskExtraArgs, INotifyPropertyChanged
    {
        /// <summary>
        /// 参数
        /// </summary>
        public TMOS_BLL.Model.MathMethod.Adjust.SurfaceFittingArgs BLL { get; set; } = new TMOS_BLL.Model.MathMethod.Adjust.SurfaceFittingArgs();

        /// <summary>
        /// 独有属性
        /// </summary>
        public string AjustorClassName { get; } = typeof(TMOS_BLL.Model.MathMethod.Adjust.SurfaceFittingAdjustor).Name;


        public SurfaceFittingSetting()
        {
            InitializeComponent();
        }

        #region 实现接口

        /// <summary>
        /// 改变属性
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="base64Str"></param>
        public void Initial(string base64Str)
        {
            CommonExecuteResult<TMOS_BLL.Model.MathMethod.Adjust.SurfaceFittingArgs> resu = TMOS_BLL.Model.MathMethod.Adjust.SurfaceFittingArgs.GetArgs(base64Str);
            // On a failed decode BLL keeps its previous value, which is the default-constructed
            // args if Initial is the first call, and no change is raised.
            if (resu.IsSuccess)
            {
                this.BLL = resu.Content;
                // BLL has a plain auto setter, so this event is the only signal that the whole
                // object was replaced.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BLL)));
            }
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <returns></returns>
        public string GetBase64Str()
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            // The bytes are UTF-8, so a reader must decode the Base64 and then the UTF-8 before
            // parsing the JSON.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(js.Serialize(this.BLL)));
        }

        #endregion

    }
}
