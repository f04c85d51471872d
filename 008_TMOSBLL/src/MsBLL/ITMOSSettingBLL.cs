/*
 * Looks up a TMOSSetting by name, returning success as a bool and the setting through an out
 * parameter.
 */
using QuariLor;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface ITMOSSettingBLL
    {
        bool GetModel(string Name, out TMOSSetting setting);
    }
}
