/*
 * Persistent record that FreeSql maps to the fmos_apismspowerctrlparmeter table. It holds the
 * power-on and power-off command strings for an instrument, together with the SMS platform
 * account, parameters and phone number used to send them. Every string defaults to empty rather
 * than null.
 */
using AlveTix.GalrerenSMS;
using TsControlor.CMD;

namespace TMOS_DAL.MODEL
{
    [FreeSql.DataAnnotations.Table(Name = "fmos_apismspowerctrlparmeter")]
    public  class ApiSmsPowerCtrlParmeter :  ISmsPowerCtrlParmeter, IPowerOnOffCmd, IAPISMSParam, IDentity
    {
        [FreeSql.DataAnnotations.Column(IsIdentity = true,IsPrimary =true)]
        public long ID { get; set; }

        public string InstrumentName { get; set; } = "";

        public string CMD_PowerOn { get; set; } = "";

        public string CMD_PowerOff { get; set; } = "";

        public string Uid { get; set; } = "";

        public string PassWord { get; set; } = "";

        public string Parmeters { get; set; } = "";

        public string Tel { get; set; } = "";

        public string SmsPlatformName { get; set; } = "";
    }
}
