/*
 * Converters between a selected index and the AlarmLeval or VarModel enum, each closing the
 * generic SelectedIndexToEnumConverter over one type.
 */
using AlveTix.WPFSource;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.Model;


namespace TMOS_DATA.Model
{
    /// <summary>
    /// bll里面在判断这个点是否报警的时候使用到了
    /// </summary>
    public class AlarmLevalToSelectIndexConverter : SelectedIndexToEnumConverter<TMOS_DAL.MODEL.AlarmLeval>, System.Windows.Data.IValueConverter { }
    public class VarModeToSelectedIndexConverter : SelectedIndexToEnumConverter<VarModel> { }
}
