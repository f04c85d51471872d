/*
 * Holds the editable SMS settings for a bindable screen. Each setting is a property that calls
 * risPropertyChanged only when its value actually changes. The constructor fills the choice lists
 * and then loads the stored SMSModuleParam, whose setter copies every stored field into these
 * properties. Update writes the edited values back into that same loaded object and passes it to
 * SMSModuleParamBLL to be saved. Text builds a separate object from the same values, sends one
 * test message to TextTel through SMSSenderFactory, and broadcasts the sender's result.
 */
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using AlveTix.GalrerenSMS;
using AlveTix.WPFSource;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    public class SMSSettingBLL : MsgBroadcaster,INotifyPropertyChanged
    {
        SMSModuleParamBLL SMSModuleParam_BLL;
        /// <summary>
        /// The choice lists for the serial settings come from static lists on the converter types
        /// and on ComParam, not from this instance.
        /// </summary>
        public List<string> Parities
        {
            get { return BaseStringToParityConverter.Parities; }
        }

        public List<string> StopBitses
        {
            get { return BaseStringToStopBitsConverter.StopBitses; }
        }
        List<string> comSmsTypes=new List<string>();
        public List<string> ComSmsTypes { get => comSmsTypes; set => comSmsTypes = value; }
        string selectComSmsType;
        public string SelectComSmsType
        {
            get => selectComSmsType; set
            {
                if (selectComSmsType != value)
                {
                    selectComSmsType = value;
                    risPropertyChanged();
                }
            }
        }
        public List<int> BaudRates { get { return ComParam.BaudRates; } }
        public List<int> DataBitses
        {
            get { return ComParam.DataBitses; }
        }

        /// <summary>
        /// This is only a starting value: the constructor's load of the stored parameters replaces
        /// it, and if the stored rate is also 9600, no change is raised.
        /// </summary>
        int baudRate=9600;
        public int BaudRate
        {
            get => baudRate; set
            {
                if (baudRate != value)
                {
                    baudRate = value;
                    risPropertyChanged();
                }
            }
        }

        Parity parity= Parity.None;
        public Parity Parity
        {
            get => parity; set
            {
                if (parity != value)
                {
                    parity = value;
                    risPropertyChanged();
                }
            }
        }
        int dataBits=8;
        public int DataBits
        {
            get => dataBits; set
            {
                if (dataBits != value)
                {
                    dataBits = value;
                    risPropertyChanged();
                }
            }
        }

        StopBits  stopBits=StopBits.One;
        public StopBits StopBits
        {
            get => stopBits; set
            {
                if (stopBits != value)
                {
                    stopBits = value;
                    risPropertyChanged();
                }
            }
        }
        string com;
        public string Com
        {
            get => com; set
            {
                if (com != value)
                {
                    com = value;
                    risPropertyChanged();
                }
            }
        }
        List<string> platforms= new List<string>();
        public List<string> Platforms { get => platforms; set => platforms = value; }
        string platform;
        public string Platform
        {
            get => platform; set
            {
                if (platform != value)
                {
                    platform = value;
                    risPropertyChanged();
                }
            }
        }
        string uid;
        public string Uid
        {
            get => uid; set
            {
                if (uid != value)
                {
                    uid = value;
                    risPropertyChanged();
                }
            }
        }
        string passWord;
        public string PassWord
        {
            get => passWord; set
            {
                if (passWord != value)
                {
                    passWord = value;
                    risPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stays on the API route until the stored parameters are loaded.
        /// </summary>
        SendSMSMethod sendSMSMethod = SendSMSMethod.ByAPI;
        public SendSMSMethod SendSMSMethod
        {
            get => sendSMSMethod;
            set
            {
                if (sendSMSMethod != value)
                {
                    sendSMSMethod = value;
                    risPropertyChanged();
                }
            }
        }
        SMSModuleParam sMSModuleParam;
        /// <summary>
        /// The assigned value must not be null, since each of its fields is read. The object itself
        /// is kept, so Update later writes into and saves this same instance.
        /// </summary>
        public SMSModuleParam SMSModuleParam
        {
            get => sMSModuleParam; set
            {
                sMSModuleParam = value;
                // Copying goes through the public setters, so each field that differs raises its
                // own change notification; assigning the object raises none.
                Com = value.COM;
                BaudRate = value.BaudRate;
                Parity = value.Parity;
                StopBits = value.StopBits;
                DataBits = value.DataBits;
                SelectComSmsType = value.ComSmsHardwareType;
                Platform = value.Platform;
                Uid = value.Uid;
                PassWord = value.PassWord;
                SendSMSMethod = value.SendSMSMethod;
            }
        }
        string textTel;
        public string TextTel
        {
            get => textTel; set
            {
                if (textTel != value)
                {
                    textTel = value;
                    risPropertyChanged();
                }
            }
        }
        List<string> comList;

        public List<string> ComList
        {
            get { return comList; }
            set { comList = value;risPropertyChanged(); }
        }
        /// <summary>
        /// Order matters here: SMSModuleParam is loaded last, so the stored values overwrite the
        /// field defaults only after the lists the screen chooses from already exist.
        /// </summary>
        public SMSSettingBLL()
        {
            ComSmsTypes = ComSmsHardwareTypeAtrribute.ListAllSMSHardWareType();
            Platforms = SMSPlatformInfoAtrtibute.ListAllSMSAPIPlatforms();
            SMSModuleParam_BLL = new SMSModuleParamBLL(AlveTix.DBSetting.GetSetting().OpeningDB);
            // Keeps only the port names from GetComInfos(false), for the Com choice.
            ComList = BaseConnArgsSettingBLL<BaseInstrument>.GetComInfos(false).Select(t => t.Com).ToList();
            SMSModuleParam = SMSModuleParam_BLL.Get();
        }
        /// <summary>
        /// Each edited property is copied into the loaded object before the BLL call, so any
        /// property left out of this list would be saved with its old stored value.
        /// </summary>
        public void Update()
        {
            SMSModuleParam.COM = Com;
            SMSModuleParam.BaudRate = BaudRate;
            SMSModuleParam.Parity = Parity;
            SMSModuleParam.StopBits = StopBits;
            SMSModuleParam.DataBits = DataBits;
            SMSModuleParam.ComSmsHardwareType = SelectComSmsType;
            SMSModuleParam.Platform = Platform;
            SMSModuleParam.Uid = Uid;
            SMSModuleParam.PassWord = PassWord;
            SMSModuleParam.SendSMSMethod = SendSMSMethod;
            SMSModuleParam_BLL.Update(SMSModuleParam);
        }

        /// <summary>
        /// Sends a test message using the current values, which may not be saved yet; the stored
        /// SMSModuleParam is left unchanged, so a test never saves anything.
        /// </summary>
        public void Text()
        {
            // This local name hides the SMSModuleParam property, so every value in the initializer
            // comes from the edit properties and not from the stored object.
            SMSModuleParam SMSModuleParam = new SMSModuleParam
            {
                COM = Com,
                BaudRate = BaudRate,
                Parity = Parity,
                StopBits = StopBits,
                DataBits = DataBits,
                ComSmsHardwareType = SelectComSmsType,
                Platform = Platform,
                Uid = Uid,
                PassWord = PassWord,
                SendSMSMethod = SendSMSMethod
            };
            ISMSSender ISMSSender = new SMSSenderFactory().GetSmsSender(SMSModuleParam);
            // The message body is whatever GetWord returns for this key, and it goes to the number
            // held in TextTel.
            ISMSSender.SendSMS(new SMS {TargetTel=TextTel,Msg=QuariLor.FormatHelper.GetWord("Welcome_to_the_TMOS_Total_Station_Automated_Monitoring_System") });
            // The sender's ExcuteResult is passed to risMsgBroadCast after SendSMS returns, so the
            // outcome reaches listeners through the broadcast; Text itself returns nothing.
            this.risMsgBroadCast(ISMSSender.ExcuteResult);
        }
    }
}
