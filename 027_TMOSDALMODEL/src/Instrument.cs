/*
 * Stores one instrument's parameters as a FreeSql entity on fmos_instrumentparam, extending
 * BaseInstrument with sensor switches, power-control settings and a remark. Several inherited
 * members are overridden only to add Column(IsIgnore = true), so those values live in memory and
 * are not mapped to columns. InterfaceInfo turns the current connection method into a one-line
 * text of its port or address. RisPropertyChanged lets a bound view refresh every property at
 * once.
 */
using FreeSql.DataAnnotations;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenComunication.Interface;
using System;
using System.Xml.Serialization;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 全站仪参数类
    /// </summary>
    [Table(Name = "fmos_instrumentparam")]
    public class Instrument : BaseInstrument, IDentity
    {     
        public bool IsUseTempPressureSensor { get; set; } = false;
        public bool IsUseRainFallSensor { get; set; } = false;

        public bool IsUseWindSpeedSensor { get; set; } = false;

        public string Remark { get; set; } = string.Empty;


        /// <summary>
        /// 初始化的时候，自动控制仪器垂直方向
        /// </summary>
        public bool PoonWhileConnect { get; set; } = false;

      


        /// <summary>
        /// Obsolete and ignored by FreeSql, so the heartbeat flag and its content keep only their
        /// in-memory defaults and are never stored.
        /// </summary>
        [Obsolete]
        [Column(IsIgnore = true)]
        public bool SendHeartBreak { get; set; } = true;
        [Obsolete]
        [Column(IsIgnore = true)]
        public string HeartBreakContent { get; set; } = "get ID\r\n";


        /// <summary>
        /// 登录参数，记录操作的模块
        /// </summary>
        public string CmnModuleType { get; set; } = "IControlT";
        /// <summary>
        /// 是否使用发送电源控制指令的接口
        /// </summary>
        public bool IsUseCmnModule { get; set; } = true;

        public int MaxTrySetPoonTime { get; set; } = 10;

        public bool IsConvertToByteSendPowerCmd { get; set; } = false;

        public string PowerControlName { get; set; } = "SouthPowerControl";

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// The override passes straight through to the base and exists to carry the Description
        /// text.
        /// </summary>
        [System.ComponentModel.Description("TCP模式时，自动等待客户端/自动连接服务器")]
        public override bool AutoConnect { get => base.AutoConnect; set => base.AutoConnect = value; }

        /// <summary>
        /// This is read-only and ignored by FreeSql, so the receive timeout always comes from the
        /// base class and not from the database.
        /// </summary>
        [Column(IsIgnore = true)]
        public override int ReceiveTimeOutMs => base.ReceiveTimeOutMs;

        [Column(IsIgnore = true)]
        public override int ReceiveCANId { get => base.ReceiveCANId; set => base.ReceiveCANId = value; }
        [Column(IsIgnore = true)]
        public override int SendCANId { get => base.SendCANId; set => base.SendCANId = value; }
        [Column(IsIgnore = true)]
        public override CANChannel CANChannel { get => base.CANChannel; set => base.CANChannel = value; }
        /// <summary>
        /// Ignored by FreeSql, so a row read from the table leaves the project null until code
        /// assigns it.
        /// </summary>
        [Column(IsIgnore = true)]
        public TMOSProject TMOSProject { get; set; }

        /// <summary>
        /// 让所有属性发生改变
        /// </summary>
        public void RisPropertyChanged()
        {
            // Reflects over Instrument's own public properties, inherited ones included, and
            // passes each name to risPropertyChanged, so a derived type's extra properties are not
            // raised here.
            var properties = typeof(Instrument).GetProperties();
            foreach (var p in properties)
            {
                risPropertyChanged(p.Name);
            }
        }


        public override TMC_INCLINE_PRG SdMode { get => base.SdMode; set => base.SdMode = value; }

        [Column(IsIgnore = true)]
        public ConnectMethod ConnectMethod { get => this.Connect_METHOD; set => Connect_METHOD = value; }
        [Column(IsIgnore = true)]
        public string InterfaceInfo
        {
            get
            {
                // Chooses the text by Connect_METHOD. For example, TcpClient with RemoteIP "host"
                // and RemotePort 4001 gives "host:4001", and any method not listed gives an empty
                // string.
                switch (Connect_METHOD)
                {

                    case  ConnectMethod.COM:
                        return COM;
                    case  ConnectMethod.Bluetooth:
                        return this.BluetoothDeviceName + ":" + this.BluetoothAddress;
                    case  ConnectMethod.TcpClient:
                        return $"{this.RemoteIP}:{this.RemotePort}";
                    case  ConnectMethod.TcpServer:
                        return $"localhost:{this.Localport}";
                    default:
                        return string.Empty;
                }
            }
        }

    }
}
