using QuariLor;
using TMOS_TsControl;
using TsControlor.BLL.Membership;
using TsControlor;
using TsControlor.BLL.Menu;
using TMOS_TsControl.Forms;
using TMOS_TsControl.Others;
using TsControlor.BLL.Resection;
using TMOS_TsControl.BLL.Membership;
using TMOS_TsControl.BLL.Search;
using TMOS_TsControl.Forms.Membership;
using TMOS_TsControl.Forms.Search;
using TsControlor.BLL.Survey;
using TsControlor.BLL.ZaoXian;
using TsControlor.HJBase;
using TsControlor.Const;
using TsControlor.BLL;
using TsControlor.BLL.Survey.Setting;
using TsControlor.CMD;
using TsControlor.BLL.Setting;
using TsControlor.Survey.BLL.SetStation;
using TsControlor.Survey.BLL.CheckControl;
using System.Windows;
using TsControlor.ZY;
using TMOS_TsControl.BLL.Resection;
using TsControlor.Const.Query;
using TsControlor.Other;
using TMOS_TsControl.Others.Model;
using TMOS_TsControl.Page.Resection.Measurement;
using TMOS_TsControl.Forms.MemberShip;
using TMOS_TsControl.Forms.Resection;
using TmosSupplement.Others.Model;
using HJ212;
using HRK;
using TsControlor.Other.RHK;
using TsControlor.Manager;
using QuataLor.Async;
using TsControlor.BLL.LandCss;
using TMOS_TsControl.BLL.Others.Web;
using TsControlor.BLL.Others.SpectrialPole;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System.Windows.Media.Animation; 
using TMOS_TsControl.Others.Resources;
using TMOS_TsControl.ZY.Page;
using TmosSupplement.Resources;

namespace TSUI
{
    /// <summary>
    /// 测站点
    /// </summary>
    public class StationImpl : IStation
    {
        public double StationHeight { get; set; }
        public ICoordinate StationCoordinate { get; set; } = new Coordinate();
        public IBackSightPoint BackSightPoint { get; set; }
        /// <summary>
        /// Method codes for SetAzimuthMethod: the resection screen builds its station with
        /// SET_AZIMUTH_RESECTION, and SET_AZIMUTH_SIMPLE is the default for a new instance.
        /// </summary>
        public const int SET_AZIMUTH_SIMPLE = 0;
        public const int SET_AZIMUTH_RESECTION = 1;
        public int SetAzimuthMethod { get; set; } = SET_AZIMUTH_SIMPLE;
        /// <summary>
        /// Set to true by the resection screen together with BackSightPoint, which can still be
        /// null when no imported backsight matches the resection target.
        /// </summary>
        public bool IsUseSpecifiedBackSight { get; set; }
        /// <summary>
        /// Holds the azimuth from the resected station coordinate to the chosen resection target,
        /// as computed by CoordinateExtend.GetAzimuthTo.
        /// </summary>
        public double BacksightAzimuth { get; set; }
    }
}
