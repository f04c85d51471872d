/*
 * Maps the account's DBType, or a raw type number, to a new MySQL, DaMeng or SQLite helper. It
 * returns null for any other value, and each caller decides what that means.
 */
using FreeSql;
using QuariLor;
using AlveTix;

namespace FreeSqlEx
{
    public static class SqlHelperFactory
    {
        public static ISqlHelper GetSqlHelper(IDBAccount dBAccount)
        {
            ISqlHelper helper ;
            switch (dBAccount.DBType)
            {
                case (int)DataBaseType.Mysql:
                    // A new helper is created on every call. The MySQL and SQLite helpers keep
                    // their FreeSql instances in static dictionaries, so the cache lives on
                    // between these short-lived objects.
                    helper= new MySqlHelper(dBAccount);
                    break;
                case (int)DataBaseType.DM:
                    helper = new DaMengSqlHelper(dBAccount);
                    break;
                case (int)DataBaseType.Sqlite:
                    helper = new SqliteHelper(dBAccount);
                    break;
                default:
                    return null;
            }

            return helper;
        }
        public static ISqlHelper GetSqlHelper(int dbType)
        {
            ISqlHelper helper;
            switch (dbType)
            {
                case (int)DataBaseType.Mysql:
                    // The parameterless constructors serve calls that have only a type number and
                    // no account, such as FreeSqlHelper.TryRelease.
                    helper = new MySqlHelper();
                    break;
                case (int)DataBaseType.DM:
                    helper = new DaMengSqlHelper();
                    break;
                case (int)DataBaseType.Sqlite:
                    helper = new SqliteHelper();
                    break;
                default:
                    return null;
            }

            return helper;
        }
    }
}
