using QuariLor;
using QuariLor.TraverseNet;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using VELVIVIK.Page;
using TmosSupplement.Others.Model;
using QuataLor.Async;
using TMOS_TsControl.BLL;
using TMOS_TsControl.BLL.Memberships;
using TMOS_TsControl.BLL.Others.Model;
using TMOS_TsControl.BLL.LandCss;
using TMOS_TsControl.BLL.Resection;
using TMOS_TsControl.Forms;
using TMOS_TsControl.Forms.Page.Resection;
using TMOS_TsControl.Forms.Resection;
using TMOS_TsControl.Others;
using MyUiLibrary;
using TsControlor.CMD;
using TsControlor.Const.Query;
using TsControlor.HJBase;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.BLL;
using TsControlor.BLL.Resection;
using System.Windows.Controls;
using Microsoft.Win32;
using TMOS_TsControl.Others.Resources;
using TMOS_TsControl.BLL.Setting;
using TMOS_TsControl.BLL.QueryBLL;
using TsControlor;
using TmosSupplement.Resources;

namespace TSUI
{
    /// <summary>
    /// 反射镜转换器
    /// </summary>
    public class ReflectorToIconCoverter : BaseReflectorToIconCoverter, IValueConverter
    {
    }
}
