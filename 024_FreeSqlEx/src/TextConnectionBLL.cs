/*
 * Backs a connection form. It holds server, port, credential, database-type and SSL fields, and
 * raises PropertyChanged for the ones a view must refresh. Setting DBType switches which inputs
 * are needed and, for DM, resets the user and port. IsArgsUseful validates the fields.
 * TextConnectionByViewModel tests them through FreeSqlHelper, saves them to DBSetting and creates
 * SystemDB if it is missing, while TextConnectionBySettingFile runs the same test and creation
 * from the saved setting. Failures are kept in LastException and sent through MsgBroadCastEvent.
 */
using System;
using System.ComponentModel;
using QuariLor;
using AlveTix;

namespace FreeSqlEx
{
    public class TextConnectionBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the database that both test methods pass to TestConnection and create when it is
        /// missing.
        /// </summary>
        public readonly string SystemDB;
        /// <summary>
        /// Raised with the error message when a test or a database creation fails; nothing is sent
        /// on success.
        /// </summary>
        public event Action<string> MsgBroadCastEvent;
        public TextConnectionBLL(string systemDB)
        {
            SystemDB = systemDB;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        //最后一次连接错误
        public Exception LastException { get; set; }
        public string Server { get; set; } = "LOCALHOST";
        public int Port { get; set; } = 3306;
        public string PassWord { get; set; } = "root";
        public string UserID { get; set; } = "root";
        /// <summary>
        /// Backing value for DBType, compared against DataBaseType members cast to int.
        /// </summary>
        private int dbType = 0;
        /// <summary>
        /// These flags raise no change event on their own; the DBType setter raises one for each
        /// after updating them.
        /// </summary>
        public bool NeedInputUserInfo { get; set; } = true;
        public bool IsNeedInputHost { get; set; } = true;
        public bool IsUseCertificate { get; set; } = false;
        public bool IsEnableUseSSL { get; set; } = false;//只有mysql能设置此项

        public int DBType
        {
            get { return dbType; }
            set
            {
                dbType = value;
                // Mysql and Sqlite only toggle the input flags. DM also overwrites UserID and Port
                // with its own values, replacing whatever the user typed, and announces both. Any
                // other value leaves every field as it was.
                switch (value)
                {
                    case (int)DataBaseType.Mysql://mysql
                        NeedInputUserInfo = true;
                        IsNeedInputHost = true;
                        IsEnableUseSSL = true;//只有mysql能设置此项
                        break;
                    case (int)DataBaseType.DM://达梦数据库
                        NeedInputUserInfo = true;
                        IsNeedInputHost = true;
                        IsEnableUseSSL = false;
                        UserID = "SYSDBA";
                        Port = 5236;
                        risPropertyChanged("UserID");
                        risPropertyChanged("Port");
                        break;
                    case (int)DataBaseType.Sqlite:
                        NeedInputUserInfo = false;
                        IsNeedInputHost = false;
                        IsEnableUseSSL = false;
                        break;
                    default:
                        break;

                }
                // Raised after the switch for every value, including unmatched ones, so the view
                // re-reads all three flags.
                risPropertyChanged("NeedInputUserInfo");
                risPropertyChanged("IsNeedInputHost");
                risPropertyChanged("IsEnableUseSSL");
            }
        }
        //CA文件位置
        private string cAFile = null;
        //CA文件位置路径
        public string CAFile
        {
            get { return cAFile; }
            set
            {
                cAFile = value;
                risPropertyChanged("CAFile");
            }
        }
        private bool isUseSSL = false;
        //使用SSL
        public bool IsUseSSL
        {
            get { return isUseSSL; }
            set
            {
                isUseSSL = value;
                risPropertyChanged("IsUseSSL");
            }
        }

        /// <summary>
        /// 根据配置文件中信息测试连接
        /// </summary>
        /// <returns></returns>
        public bool TextConnectionBySettingFile()
        {
            // Reads the stored setting and tests it against SystemDB; only a successful test goes
            // on to database creation.
            DBSetting dBSetting = DBSetting.GetSetting();
            var result = FreeSqlHelper.TestConnection(dBSetting,SystemDB);
            if (result.IsSuccess == false)
            {
                LastException = result.InnerException;
                MsgBroadCastEvent?.Invoke(result.ErrorMessage);
                return false;
            }
            else
            {
                // Creates SystemDB when the server lacks it, using the same setting that just
                // passed the test.
                result = FreeSqlHelper.CreateDbWhileDbNoExisted(SystemDB,dBSetting);
                if (!result.IsSuccess)
                {
                    LastException = result.InnerException;
                    MsgBroadCastEvent?.Invoke(result.ErrorMessage);
                    return false;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// 根据界面中的数据连接
        /// </summary>
        /// <returns></returns>
        public bool TextConnectionByViewModel()
        {
            // Builds a fresh account from the current form values so the test runs before anything
            // is saved.
            DBAccount dBAccount = new DBAccount
            {
                Server = Server,
                Port = Port,
                UserID = UserID,
                PassWord = PassWord,
                DBType = DBType,
                IsUseSSL = IsUseSSL,
                IsUseCertificate = IsUseCertificate,
                CAFile = CAFile,
            };


            var result = FreeSqlHelper.TestConnection(dBAccount,SystemDB);
            if (result.IsSuccess == false)
            {
                LastException = result.InnerException;
                MsgBroadCastEvent?.Invoke(result.ErrorMessage);
                return false;
            }
            else
            {

                //保存配置文件
                var dbSetting = DBSetting.GetSetting();
                // Reached only after a successful test. The form values overwrite the stored
                // setting and are saved before database creation, so they stay saved even if the
                // creation below fails.
                dbSetting.Server = Server;
                dbSetting.Port = Port;
                dbSetting.UserID = UserID;
                dbSetting.PassWord = PassWord;
                dbSetting.DBType = DBType;
                dbSetting.IsUseSSL = IsUseSSL;
                dbSetting.IsUseCertificate = IsUseCertificate;
                // SSL and certificate options are stored here, as used for the test above.
                dbSetting.CAFile = CAFile;
                dbSetting.SaveSetting();

                LastException = result.InnerException;
                //如果没有这个数据库就创建一个
                result = FreeSqlHelper.CreateDbWhileDbNoExisted(SystemDB, dbSetting);

                if (!result.IsSuccess)
                {
                    LastException = result.InnerException;
                    MsgBroadCastEvent?.Invoke(result.ErrorMessage);
                }
                // True only when both the test and the creation succeeded; a creation failure is
                // also broadcast.
                return result.IsSuccess;
            }
        }

        /// <summary>
        /// 这些参数是否在使用
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult IsArgsUseful()
        {
            // Checks the required fields for the current DBType and returns the first missing one
            // as a failed result, carrying the text FormatHelper.GetWord returns for its key.
            switch (DBType)
            {
                case (int)DataBaseType.Mysql://mysql
                case (int)DataBaseType.DM:
                    // MySQL and DM require UserID, PassWord and Server in that order. For example,
                    // with UserID set but PassWord empty, the MustInputPassWord result is returned
                    // and Server is not checked.
                    if (string.IsNullOrEmpty(UserID))
                    {
                        return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustInputUserName")));
                    }
                    else if (string.IsNullOrEmpty(PassWord))
                    {
                        return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustInputPassWord")));
                    }
                    else if (string.IsNullOrEmpty(Server))
                    {
                        return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustInputHost")));
                    }
                    else
                    {
                        if (DBType == (int)DataBaseType.Mysql)
                        {
                            // For MySQL only: when both SSL and certificate are switched on, a CA
                            // file path is required; turning either switch off skips this check.
                            if (IsUseSSL && IsUseCertificate && string.IsNullOrEmpty(CAFile))
                            {
                                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSelectCAFile")));
                            }
                        }

                        return CommonExecuteResult.Success;
                    }
                // Sqlite needs no host or credentials, and any unknown type passes as well.
                case (int)DataBaseType.Sqlite:
                    return CommonExecuteResult.Success;
                default:
                    return CommonExecuteResult.Success;
            }
        }
    }
}
