/*
 * Connection-settings model for the shared database settings: the base is built with "fmos", the
 * same name DBPatch uses for the system database, and LoadConfig copies each stored setting into
 * it.
 */
using FreeSqlEx;
using TMOS_BLL;

namespace TMOS_BLL
{
    public class SelectDBBLL : TextConnectionBLL
    {
        public SelectDBBLL():base("fmos")
        {
          
        }

        public void LoadConfig()
        {
            var setting=AlveTix.DBSetting.GetSetting();
            this.Server = setting.Server;
            this.Port = setting.Port;
            this.DBType = setting.DBType;
            this.PassWord = setting.PassWord;
            this.UserID = setting.UserID;
            this.IsUseSSL = setting.IsUseSSL;
            this.IsUseCertificate = setting.IsUseCertificate;
            this.CAFile = setting.CAFile;

            // A change notification is raised for each copied property so bound fields show the
            // loaded values.
            risPropertyChanged(nameof(this.Server));
            risPropertyChanged(nameof(this.Port));
            risPropertyChanged(nameof(this.DBType));
            risPropertyChanged(nameof(this.PassWord));
            risPropertyChanged(nameof(this.UserID));
            risPropertyChanged(nameof(this.IsUseSSL));
            risPropertyChanged(nameof(this.IsUseCertificate));
            risPropertyChanged(nameof(this.CAFile));
        }
    }
}
