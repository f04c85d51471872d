namespace FreeSqlEx
{
    /// <summary>
    /// Database kinds by the DBType code of the account (DBSetting.DBTYPE_MYSQL, DBTYPE_SQLITE, DBTYPE_DAMENG).
    /// </summary>
    public enum DataBaseType
    {
        Mysql = 0,
        Sqlite = 2,
        DM = 3,
    }
}
