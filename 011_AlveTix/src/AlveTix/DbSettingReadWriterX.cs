/*
 * Declares the database account fields and a settings object built on them. IDBSetting adds the
 * open database name and a SaveSetting call. DBDirectory is get-only, so implementations must work
 * it out themselves.
 */
namespace AlveTix
{
    #region 不同数据库需改动
    public interface IDBAccount
    {
        string Server { get; set; }
        int Port { get; set; }
        string UserID { get; set; }
        string PassWord { get; set; }
        int DBType { get; set; }
        string ODBCVersion { get; set; }
        string DBDirectory { get; }
        bool IsUseSSL { get; set; }
        bool IsUseCertificate { get; set; }
        string CAFile { get; set; }
    }
    public interface IDBSetting : IDBAccount
    {
        string OpeningDB { get; set; }
        void SaveSetting();
    }
    #endregion
}
