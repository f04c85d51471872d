using QuariLor;
using QuariLor.TraverseNet;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using VELVIVIK.Page;
using QuataLor.Async;
using TMOS_TsControl.BLL;
using TMOS_TsControl.BLL.Resection;
using MyUiLibrary;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.BLL;
using TsControlor.BLL.Resection;
using System.Windows.Controls;
using Microsoft.Win32;
using TsControlor;

namespace TSUI
{
    /// <summary>
    /// 反射镜转换器
    /// </summary>
    public class ReflectorToIconCoverter : BaseReflectorToIconCoverter, IValueConverter
    {
    }
}
