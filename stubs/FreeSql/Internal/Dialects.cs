// FreeSql stand-in (see IFreeSql.cs): what differs between MariaDB/MySQL and SQLite.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using FreeSql.DataAnnotations;
using Microsoft.Data.Sqlite;
using MySqlConnector;

namespace FreeSql.Internal
{
    internal abstract class Dialect
    {
        public abstract DataType DataType { get; }
        public abstract DbConnection OpenConnection();
        public abstract string QuoteName(string name);
        /// <summary>Type of a column in CREATE/ALTER TABLE, without NULL/NOT NULL.</summary>
        protected abstract string StoreType(Type type);
        /// <summary>Full definition of an identity column.</summary>
        protected abstract string IdentityDefinition(ColumnInfo column);
        public abstract string LastIdentitySql { get; }
        public abstract string Concat(IEnumerable<string> parts);
        public abstract string Length(string sql);
        /// <summary>Query giving the column names of a table in the connection's database (first value @p0 is the table).</summary>
        public abstract string ColumnNamesSql(string table, out int nameIndex);
        public abstract string DatabasesSql { get; }
        public virtual void ClearPool() { }

        /// <summary>"db.table" is quoted part by part; a name that already holds quotes is left as it is.</summary>
        public string QuoteTable(string name)
        {
            if (name.IndexOfAny(new[] { '`', '"', '[', ' ' }) >= 0) return name;
            return string.Join(".", name.Split('.').Select(QuoteName));
        }

        public string ColumnDefinition(ColumnInfo c)
        {
            if (c.IsIdentity) return IdentityDefinition(c);
            var type = string.IsNullOrEmpty(c.DbType) ? StoreType(c.MapType) : c.DbType;
            if (c.IsNullable) return QuoteName(c.Name) + " " + type + " NULL";
            // value columns get a default so that adding one to a table with rows works on both databases
            var u = c.MapType.NullableTypeOrThis();
            string def = null;
            if (u == typeof(DateTime)) def = "'1970-01-01 00:00:00'";
            else if (u == typeof(string)) def = type.IndexOf("text", StringComparison.OrdinalIgnoreCase) >= 0 ? null : "''";
            else if (u != typeof(byte[])) def = "0";
            return QuoteName(c.Name) + " " + type + " NOT NULL" + (def == null ? "" : " DEFAULT " + def);
        }

        public virtual string CreateTableSql(TableInfo t)
        {
            var lines = t.Columns.Select(c => "  " + ColumnDefinition(c)).ToList();
            var keys = t.Columns.Where(c => c.IsPrimary && !(c.IsIdentity && IdentityIsKey)).Select(c => QuoteName(c.Name)).ToList();
            if (keys.Count > 0) lines.Add("  PRIMARY KEY (" + string.Join(", ", keys) + ")");
            return "CREATE TABLE IF NOT EXISTS " + QuoteName(t.Name) + " (\r\n" + string.Join(",\r\n", lines) + "\r\n)" + CreateTableTail + ";";
        }

        protected virtual bool IdentityIsKey => false;
        protected virtual string CreateTableTail => "";

        public string AddColumnSql(TableInfo t, ColumnInfo c)
        {
            return "ALTER TABLE " + QuoteName(t.Name) + " ADD COLUMN " + ColumnDefinition(c) + ";";
        }
    }

    internal sealed class MySqlDialect : Dialect
    {
        private readonly string connectionString;

        public MySqlDialect(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public override DataType DataType => DataType.MySql;

        public override DbConnection OpenConnection()
        {
            var conn = new MySqlConnection(connectionString);
            try
            {
                conn.Open();
            }
            catch
            {
                conn.Dispose();
                throw;
            }
            return conn;
        }

        public override void ClearPool()
        {
            using (var conn = new MySqlConnection(connectionString))
            {
                MySqlConnection.ClearPool(conn);
            }
        }

        public override string QuoteName(string name) => "`" + name.Replace("`", "``") + "`";

        protected override string StoreType(Type type)
        {
            var u = type.NullableTypeOrThis();
            if (u.IsEnum) u = Enum.GetUnderlyingType(u);
            if (u == typeof(bool)) return "tinyint(1)";
            if (u == typeof(sbyte)) return "tinyint";
            if (u == typeof(byte)) return "tinyint unsigned";
            if (u == typeof(short)) return "smallint";
            if (u == typeof(ushort)) return "smallint unsigned";
            if (u == typeof(int)) return "int";
            if (u == typeof(uint)) return "int unsigned";
            if (u == typeof(long)) return "bigint";
            if (u == typeof(ulong)) return "bigint unsigned";
            if (u == typeof(float)) return "float";
            if (u == typeof(double)) return "double";
            if (u == typeof(decimal)) return "decimal(10,2)";
            if (u == typeof(DateTime)) return "datetime(3)";
            if (u == typeof(byte[])) return "blob";
            return "varchar(255)";
        }

        protected override string IdentityDefinition(ColumnInfo c)
        {
            return QuoteName(c.Name) + " " + (string.IsNullOrEmpty(c.DbType) ? StoreType(c.MapType) : c.DbType) + " NOT NULL AUTO_INCREMENT";
        }

        protected override string CreateTableTail => " ENGINE=InnoDB";

        public override string LastIdentitySql => "SELECT LAST_INSERT_ID()";

        public override string Concat(IEnumerable<string> parts) => "CONCAT(" + string.Join(", ", parts) + ")";

        public override string Length(string sql) => "CHAR_LENGTH(" + sql + ")";

        public override string ColumnNamesSql(string table, out int nameIndex)
        {
            nameIndex = 0;
            return "SELECT column_name FROM information_schema.columns WHERE table_schema = DATABASE() AND table_name = @p0";
        }

        public override string DatabasesSql => "SELECT schema_name FROM information_schema.schemata";
    }

    internal sealed class SqliteDialect : Dialect
    {
        private readonly string connectionString;
        private readonly List<string> attachs = new List<string>();

        static SqliteDialect()
        {
            // the system's libsqlite3 (SQLitePCLRaw.bundle_sqlite3), which Mono finds on x86 and Arm alike
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>
        /// Reads the keys Microsoft.Data.Sqlite does not know: Attachs (database files attached to every connection
        /// under their file name) and Max Pool Size; connections are opened per statement without a pool.
        /// </summary>
        public SqliteDialect(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var builder = new SqliteConnectionStringBuilder();
            foreach (string key in given.Keys)
            {
                var value = Convert.ToString(given[key]);
                switch (key.Replace(" ", "").ToLowerInvariant())
                {
                    case "attachs":
                        attachs.AddRange(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()));
                        break;
                    // Max Pool Size, Min Pool Size and Pooling are dropped, and pooling is then
                    // forced off, unlike FreeSql, which sizes its own connection pool from these
                    // keys; here every statement opens a new connection.
                    case "maxpoolsize":
                    case "minpoolsize":
                    case "pooling":
                        break;
                    default:
                        builder[key] = value;
                        break;
                }
            }
            builder.Pooling = false;
            this.connectionString = builder.ConnectionString;
        }

        public override DataType DataType => DataType.Sqlite;

        public override DbConnection OpenConnection()
        {
            var conn = new SqliteConnection(connectionString);
            try
            {
                conn.Open();
                foreach (var file in attachs)
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "ATTACH DATABASE @file AS " + QuoteName(Path.GetFileNameWithoutExtension(file));
                        cmd.Parameters.AddWithValue("@file", file);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                conn.Dispose();
                throw;
            }
            return conn;
        }

        public override string QuoteName(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        protected override string StoreType(Type type)
        {
            var u = type.NullableTypeOrThis();
            if (u.IsEnum) u = Enum.GetUnderlyingType(u);
            if (u == typeof(bool)) return "BOOLEAN";
            if (u == typeof(float) || u == typeof(double)) return "REAL";
            if (u == typeof(decimal)) return "DECIMAL(10,2)";
            if (u == typeof(DateTime)) return "DATETIME";
            if (u == typeof(byte[])) return "BLOB";
            if (u == typeof(string)) return "NVARCHAR(255)";
            return "INTEGER";
        }

        protected override string IdentityDefinition(ColumnInfo c) => QuoteName(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";

        protected override bool IdentityIsKey => true;

        public override string LastIdentitySql => "SELECT last_insert_rowid()";

        public override string Concat(IEnumerable<string> parts) => "(" + string.Join(" || ", parts) + ")";

        public override string Length(string sql) => "LENGTH(" + sql + ")";

        public override string ColumnNamesSql(string table, out int nameIndex)
        {
            nameIndex = 1;
            return "PRAGMA table_info(" + QuoteName(table) + ")";
        }

        public override string DatabasesSql => "PRAGMA database_list";
    }
}
