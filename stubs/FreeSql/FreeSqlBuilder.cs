// FreeSql stand-in (see IFreeSql.cs): the builder and the database kinds the tree names.
using System;
using FreeSql.Internal;

namespace FreeSql
{
    public enum DataType
    {
        MySql,
        Sqlite,
        Dameng
    }

    public class FreeSqlBuilder
    {
        private DataType dataType;
        private string connectionString;

        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            this.dataType = dataType;
            this.connectionString = connectionString;
            return this;
        }

        /// <summary>
        /// The tree always passes false: tables are made only through CodeFirst.SyncStructure, and this stand-in
        /// never syncs on its own.
        /// </summary>
        public FreeSqlBuilder UseAutoSyncStructure(bool value)
        {
            return this;
        }

        public IFreeSql Build()
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("FreeSqlBuilder: no connection string given (UseConnectionString).");
            }
            switch (dataType)
            {
                case DataType.MySql:
                    return new Orm(new MySqlDialect(connectionString));
                case DataType.Sqlite:
                    return new Orm(new SqliteDialect(connectionString));
                default:
                    throw new NotSupportedException("DataType." + dataType + ": no ADO.NET driver for this database is available here; use MySql or Sqlite.");
            }
        }
    }

    public static class FreeSqlGlobalExtensions
    {
        /// <summary>
        /// True for Nullable&lt;T&gt; types.
        /// </summary>
        public static bool IsNullableType(this Type type)
        {
            return type != null && Nullable.GetUnderlyingType(type) != null;
        }

        /// <summary>
        /// The underlying type of a Nullable&lt;T&gt;, otherwise the type itself.
        /// </summary>
        public static Type NullableTypeOrThis(this Type type)
        {
            return type == null ? null : (Nullable.GetUnderlyingType(type) ?? type);
        }
    }
}
