/*
 * Gives each supported total-station model an enum value. An InstrumentTypeDescription attribute
 * attaches a display name, a TsSystemType, a command sender type, a brand, a ShowIndex and, for
 * some models, an IsEnableSetSDMode flag and three Instru numbers. Several names are aliases with
 * no attribute that share a value with a described member. TsSystemType also gives Leica the same
 * value as SokiaNET. Code that switches on, parses or prints these values therefore sees an alias
 * and its original as one.
 */
using TsControlor.Manager;

namespace TsControl.Model
{
    public enum TsSystemType
    {
        /// <summary>
        /// Leica and SokiaNET are both 1, so a Leica value cannot be told apart from SokiaNET and
        /// ToString may print either name. Nothing is 4, and Zhongwei is 5.
        /// </summary>
        SokiaIX = 0, SokiaNET = 1,Leica = 1, South = 2, Allavo = 3,Zhongwei = 5
    }

    /// <summary>
    /// Values are explicit and not contiguous: 15 and 21 to 25 are skipped and Others jumps to 99.
    /// Stored numbers therefore survive reordering, but a new model must take an unused number.
    /// </summary>
    public enum InstrumentType
    {
        #region Sokia的
        /// <summary>
        /// SokiaSET510K
        /// </summary>
        [InstrumentTypeDescription("SokiaNET", TsSystemType = TsSystemType.SokiaNET, CmdSenderType = typeof(SokiaNETCMDSender), Brand = "SOKIA", ShowIndex = 7, InstruHarAcc = 0.5, InstruFixSdError = 1, InstruProSdError = 1)]
        SokiaNET = 0,
        /// <summary>
        /// SokiaDX
        /// </summary>
        [InstrumentTypeDescription("SokiaDX", TsSystemType = TsSystemType.SokiaNET, CmdSenderType = typeof(SokiaNETCMDSender), Brand = "SOKIA", ShowIndex = 8, InstruHarAcc = 1.0, InstruFixSdError = 1.5, InstruProSdError = 2.0)]
        SokiaDX = 1,
        /// <summary>
        /// Sets none of the three Instru values, so it gets whatever the attribute defaults to for
        /// them.
        /// </summary>
        [InstrumentTypeDescription("SokiaSX", TsSystemType = TsSystemType.SokiaIX, CmdSenderType = typeof(SokiaNETCMDSender), Brand = "SOKIA", ShowIndex = 9)]
        SokiaSX = 2,
        #endregion

        #region Leica的

        /// <summary>
        /// The Leica models are tagged TsSystemType.SokiaNET, which has the same value as Leica,
        /// and they set IsEnableSetSDMode.
        /// </summary>
        [InstrumentTypeDescription("LeicaTSTM60", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 10, InstruHarAcc = 1, InstruFixSdError = 1, InstruProSdError = 1)]
        LeicaTSTM60 = 3,
        [InstrumentTypeDescription("LeicaTSTM50", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 11, InstruHarAcc = 1, InstruFixSdError = 1, InstruProSdError = 1)]
        LeicaTSTM50 = 4,
        [InstrumentTypeDescription("LeicaTSTM30", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 12, InstruHarAcc = 1, InstruFixSdError = 1, InstruProSdError = 1)]
        LeicaTSTM30 = 5,
        // names T-MOS.BLL uses for the instruments above (no description of their own)
        TM30 = LeicaTSTM30,
        /// <summary>
        /// An alias shares its target's value, so ToString on that value may return the alias name,
        /// and looking up InstrumentTypeDescription by that name finds none.
        /// </summary>
        TM50 = LeicaTSTM50,
        /// <summary>
        /// Refers forward to Leica1200, declared below. C# allows this because enum members may
        /// reference any member as long as the references are not circular.
        /// </summary>
        LeicaTPS = Leica1200,
        Viva = LeicaTS15,
        /// <summary>
        /// Like LeicaTPS and Viva, it points forward, here to LeicaTCA1201P.
        /// </summary>
        InstrumentTcra1201plus = LeicaTCA1201P,
        NTS3002LN = SouthNTS,
        [InstrumentTypeDescription("LeicaTS15", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 13)]
        LeicaTS15 = 6,
        [InstrumentTypeDescription("LeicaTS16", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 14)]
        LeicaTS16 = 7,
        /// <summary>
        /// Target of the LeicaTPS alias above.
        /// </summary>
        [InstrumentTypeDescription("Leica1200", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 15)]
        Leica1200 = 8,
      
        /// <summary>
        /// （机载版）
        /// </summary>
        [InstrumentTypeDescription("LeicaTCA2003", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTCA2003CMDSender), Brand = "LEICA", ShowIndex = 16)]
        LeicaTCA2003 = 9,


        #endregion

        #region Topcon的
        /// <summary>
        ///Topcon棱镜模式
        /// </summary>
        [InstrumentTypeDescription("TopconMS", TsSystemType = TsSystemType.SokiaNET, CmdSenderType = typeof(SokiaNETCMDSender), Brand = "TOPCON", ShowIndex = 17)]
        TopconMS = 10,
        /// <summary>
        ///Topcon反射器模式
        /// </summary>
        [InstrumentTypeDescription("TopconDS", TsSystemType = TsSystemType.SokiaNET, CmdSenderType = typeof(SokiaNETCMDSender), Brand = "TOPCON", ShowIndex = 18)]
        TopconDS = 11,
        /// <summary>
        ///Topcon无反射器模式
        /// </summary>
        [InstrumentTypeDescription("TopconPS", TsSystemType = TsSystemType.SokiaNET, CmdSenderType = typeof(SokiaNETCMDSender), Brand = "TOPCON", ShowIndex = 19)]
        TopconPS = 12,
        #endregion

        #region Leica的
        /// <summary>
        /// Shares LeicaTCA2003CMDSender with LeicaTCA2003 and is the target of the
        /// InstrumentTcra1201plus alias.
        /// </summary>
        [InstrumentTypeDescription("LeicaTCA1201P", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTCA2003CMDSender), Brand = "LEICA", ShowIndex = 20)]
        LeicaTCA1201P = 13,
        #endregion

        #region Sokia的
        /// <summary>
        /// SokiaIX520,中文可设
        /// </summary>
        [InstrumentTypeDescription("SokiaIX", TsSystemType = TsSystemType.SokiaIX, CmdSenderType = typeof(SokiaIXCMDSender), Brand = "SOKIA", ShowIndex = 21, InstruHarAcc = 1.0, InstruFixSdError = 1.0, InstruProSdError = 2.0)]
        SokiaIX = 14,
        #endregion
        //Leica的
        [InstrumentTypeDescription("LeicaMS60", TsSystemType = TsSystemType.SokiaNET, IsEnableSetSDMode = true, CmdSenderType = typeof(LeicaTMCMDSender), Brand = "LEICA", ShowIndex = 22, InstruHarAcc = 0.5, InstruFixSdError = 1, InstruProSdError = 1)]
        LeicaMS60 = 16,

        #region 南方的

        /// <summary>
        ///   TS3屏的协议
        /// </summary>

        [InstrumentTypeDescription("SouthNTS", TsSystemType = TsSystemType.South, IsEnableSetSDMode = true, CmdSenderType = typeof(NS10CMDSender), Brand = "SOUTH", ShowIndex = 6, InstruHarAcc = 0.5, InstruFixSdError = 1, InstruProSdError = 1)]
        SouthNTS = 17,
        /// <summary>
        /// The only model using NS10CMDSender_OlD, with ShowIndex 99.
        /// </summary>
        [InstrumentTypeDescription("SouthNTSOLD", TsSystemType = TsSystemType.South, IsEnableSetSDMode = true, CmdSenderType = typeof(NS10CMDSender_OlD), Brand = "SOUTH", ShowIndex = 99)]
        SouthNTSOLD = 18,

        #endregion

        #region 中纬的
        /// <summary>
        /// 中纬超站仪因为不支持变焦，所以不用设变焦模式
        /// </summary>
        [InstrumentTypeDescription("ZhongWeiZoom95",  TsSystemType = TsSystemType.Zhongwei, IsEnableSetSDMode = true, CmdSenderType = typeof(ZhongweiCMDSender), Brand = "ZHONGXING", ShowIndex = 23)]
        ZhongWeiZoom95 = 19,
        /// <summary>
        /// 中纬超站仪因为不支持变焦，所以不用设变焦模式
        /// </summary>
        [InstrumentTypeDescription("ZhongWeiZoom75",TsSystemType = TsSystemType.Zhongwei, IsEnableSetSDMode = true, CmdSenderType = typeof(ZhongweiCMDSender), Brand = "ZHONGXING", ShowIndex = 24)]
        ZhongWeiZoom75 = 20,
        #endregion


        #region 瑞得的
        /// <summary>
        /// Uses NS10CMDSender like SouthNTS but is tagged TsSystemType.Allavo. Its display name
        /// string ends with a space, so an exact comparison must include that space.
        /// </summary>
        [InstrumentTypeDescription("星瑞达TS10 ", TsSystemType = TsSystemType.Allavo, IsEnableSetSDMode = true, CmdSenderType = typeof(NS10CMDSender), Brand = "ZALTADEX", ShowIndex = 0, InstruHarAcc = 0.5, InstruFixSdError = 1, InstruProSdError = 1)]
        TS10 = 26,
        /// <summary>
        /// Sets only a display name, TsSystemType, sender and brand, with no ShowIndex or Instru
        /// values.
        /// </summary>
        [InstrumentTypeDescription("Others",  TsSystemType = TsSystemType.Allavo, CmdSenderType = typeof(NS10CMDSender), Brand = "ZALTADEX")]
        Others = 99,
        /// <summary>
        /// Unknown and NoType both equal Others, so all three are 99 and compare equal.
        /// </summary>
        Unknown = Others,
        NoType = Others
        #endregion
    }
}
