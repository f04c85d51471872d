/*
 * Holds the connection settings that IDBAccount exposes, with defaults for server, port and
 * credentials. DBDirectory is computed from DBType through DBSetting on every read.
 */
namespace FreeSqlEx
{
    public class DBAccount : AlveTix.IDBAccount
    {
        public string Server { get; set; } = "localhost";
        public int Port { get; set; } = 3306;
        public string UserID { get; set; } = "root";
        public string PassWord { get; set; } = "root";
        public int DBType { get; set; }

        public string ODBCVersion { get; set; }
        public string DBDirectory
        {
            get
            {
                return AlveTix.DBSetting.GetDBDirectory(DBType);
            }
        }

        public bool IsUseSSL { get; set; }

        public bool IsUseCertificate { get; set; }
        public string CAFile { get; set; }
    }
}
