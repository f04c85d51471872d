using FreeSql;
using QuariLor;
using AlveTix;

namespace FreeSqlEx
{
    /// <summary>
    /// Type codes: 0 is MySQL, 2 is SQLite and 3 is DaMeng; any other value gives null, and callers
    /// must check for it.
    /// </summary>
    public static class SqlHelperFactory
    {
        public static ISqlHelper GetSqlHelper(IDBAccount dBAccount)
        {
            ISqlHelper helper ;
            switch (dBAccount.DBType)
            {
                case 0:
                    helper= new MySqlHelper(dBAccount);
                    break;
                case 3:
                    helper = new DaMengSqlHelper(dBAccount);
                    break;
                case 2:
                    helper = new SqliteHelper(dBAccount);
                    break;
                default:
                    return null;
            }

            return helper;
        }
        /// <summary>
        /// Builds a helper without an account for calls that only need the static cache, such as
        /// TryRelease.
        /// </summary>
        public static ISqlHelper GetSqlHelper(int dbType)
        {
            ISqlHelper helper;
            switch (dbType)
            {
                case 0:
                    helper = new MySqlHelper();
                    break;
                case 3:
                    helper = new DaMengSqlHelper();
                    break;
                case 2:
                    helper = new SqliteHelper();
                    break;
                default:
                    return null;
            }

            return helper;
        }
    }
}
