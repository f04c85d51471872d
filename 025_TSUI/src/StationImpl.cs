/*
 * Holds one station setup: coordinate, station height, backsight point and azimuth, and which
 * azimuth-setting method produced it. SetAzimuthMethod defaults to SET_AZIMUTH_SIMPLE.
 * ResectionView sets it to SET_AZIMUTH_RESECTION with a backsight azimuth computed from the
 * resection result.
 */
using QuariLor;
using TMOS_TsControl;
using TsControlor;
using TsControlor.BLL.Resection;
using TsControlor.BLL;
using TsControlor.CMD;
using System.Windows;
using TMOS_TsControl.BLL.Resection;
using TsControlor.Manager;
using QuataLor.Async;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using System.Windows.Media.Animation; 

namespace TSUI
{
    /// <summary>
    /// 测站点
    /// </summary>
    public class StationImpl : IStation
    {
        public double StationHeight { get; set; }
        /// <summary>
        /// The coordinate starts non-null, so readers can use it before any assignment.
        /// </summary>
        public ICoordinate StationCoordinate { get; set; } = new Coordinate();
        public IBackSightPoint BackSightPoint { get; set; }
        public const int SET_AZIMUTH_SIMPLE = 0;
        public const int SET_AZIMUTH_RESECTION = 1;
        public int SetAzimuthMethod { get; set; } = SET_AZIMUTH_SIMPLE;
        public bool IsUseSpecifiedBackSight { get; set; }
        public double BacksightAzimuth { get; set; }
    }
}
