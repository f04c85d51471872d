/*
 * Power on/off command parameters extended with a telephone number.
 */
using TsControlor.CMD;

namespace TMOS_DAL.MODEL
{
    public interface ISmsPowerCtrlParmeter : IPowerOnOffCmd
    {
        /// <summary>
        /// tel
        /// </summary>
        string Tel { get; set; }
    }
}
