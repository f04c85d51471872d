// FreeSql stand-in (see IFreeSql.cs): the IFreeSql instance, its connections and transactions, and the events.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using FreeSql.Aop;

namespace FreeSql.Internal
{
    internal sealed class Orm : IFreeSql
    {
        internal readonly Dialect Dialect;
        internal readonly AopProvider AopEvents;
        private readonly ConcurrentDictionary<Type, TableInfo> tables = new ConcurrentDictionary<Type, TableInfo>();
        /// <summary>The transaction Transaction(Action) opened on each thread.</summary>
        private readonly ThreadLocal<DbTransaction> transaction = new ThreadLocal<DbTransaction>();

        public Orm(Dialect dialect)
        {
            Dialect = dialect;
            AopEvents = new AopProvider(this);
            Ado = new AdoProvider(this);
            CodeFirst = new CodeFirstProvider(this);
            DbFirst = new DbFirstProvider(this);
        }

        public AdoProvider Ado { get; }
        public IAop Aop => AopEvents;
        public CodeFirstProvider CodeFirst { get; }
        public DbFirstProvider DbFirst { get; }

        internal TableInfo Table(Type type) => tables.GetOrAdd(type, t => TableInfo.Read(t, AopEvents));

        public SelectBuilder<T1> Select<T1>() where T1 : class => new SelectBuilder<T1>(this);
        public InsertBuilder<T1> Insert<T1>(T1 source) where T1 : class => new InsertBuilder<T1>(this, new[] { source });
        public InsertBuilder<T1> Insert<T1>(List<T1> source) where T1 : class => new InsertBuilder<T1>(this, source);
        public InsertBuilder<T1> Insert<T1>(IEnumerable<T1> source) where T1 : class => new InsertBuilder<T1>(this, source);
        public UpdateBuilder<T1> Update<T1>() where T1 : class => new UpdateBuilder<T1>(this);
        public DeleteBuilder<T1> Delete<T1>() where T1 : class => new DeleteBuilder<T1>(this);

        public void Transaction(Action handler)
        {
            if (transaction.Value != null)
            {
                handler();
                return;
            }
            using (var conn = Dialect.OpenConnection())
            using (var tran = conn.BeginTransaction())
            {
                transaction.Value = tran;
                try
                {
                    handler();
                    tran.Commit();
                }
                catch
                {
                    try { tran.Rollback(); } catch { }
                    throw;
                }
                finally
                {
                    transaction.Value = null;
                }
            }
        }

        /// <summary>
        /// Runs work on a command holding sql and the values @p0, @p1… On the thread's transaction when there is one,
        /// else on a connection opened for it.
        /// </summary>
        internal T Run<T>(string sql, IList<object> values, Func<DbCommand, T> work)
        {
            var tran = transaction.Value;
            var conn = tran != null ? tran.Connection : Dialect.OpenConnection();
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.Transaction = tran;
                    cmd.CommandText = sql;
                    if (values != null)
                    {
                        for (int i = 0; i < values.Count; i++)
                        {
                            var p = cmd.CreateParameter();
                            p.ParameterName = "@p" + i;
                            p.Value = values[i] ?? DBNull.Value;
                            cmd.Parameters.Add(p);
                        }
                    }
                    AopEvents.OnCommandBefore(cmd);
                    return work(cmd);
                }
            }
            finally
            {
                if (tran == null) conn.Dispose();
            }
        }

        internal bool InTransaction => transaction.Value != null;

        internal int NonQuery(string sql, IList<object> values = null) => Run(sql, values, cmd => cmd.ExecuteNonQuery());

        internal List<object[]> Rows(string sql, IList<object> values = null)
        {
            return Run(sql, values, cmd =>
            {
                var rows = new List<object[]>();
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
                return rows;
            });
        }

        internal DataTable ReadTable(string sql, IList<object> values = null)
        {
            return Run(sql, values, cmd =>
            {
                using (var reader = cmd.ExecuteReader())
                {
                    var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    var dt = new DataTable();
                    for (int i = 0; i < names.Count; i++)
                    {
                        // a column takes the type its values share (SQLite types per value, not per column)
                        var types = rows.Select(r => r[i]).Where(v => v != null && !(v is DBNull)).Select(v => v.GetType()).Distinct().ToList();
                        var name = names[i];
                        for (int k = 1; dt.Columns.Contains(name); k++) name = names[i] + k;
                        dt.Columns.Add(name, types.Count == 1 ? types[0] : typeof(object));
                    }
                    foreach (var row in rows) dt.Rows.Add(row);
                    return dt;
                }
            });
        }

        public void Dispose()
        {
            Dialect.ClearPool();
        }
    }

    internal sealed class AopProvider : IAop
    {
        private readonly IFreeSql orm;

        public AopProvider(IFreeSql orm)
        {
            this.orm = orm;
        }

        public event EventHandler<CurdAfterEventArgs> CurdAfter;
        public event EventHandler<SyncStructureBeforeEventArgs> SyncStructureBefore;
        public event EventHandler<SyncStructureAfterEventArgs> SyncStructureAfter;
        public event EventHandler<ConfigEntityEventArgs> ConfigEntity;
        public event EventHandler<ConfigEntityPropertyEventArgs> ConfigEntityProperty;
        public event EventHandler<CommandBeforeEventArgs> CommandBefore;

        public void OnCurdAfter(Type entityType, string sql) => CurdAfter?.Invoke(orm, new CurdAfterEventArgs { EntityType = entityType, Sql = sql });
        public void OnSyncStructureBefore(Type[] types) => SyncStructureBefore?.Invoke(orm, new SyncStructureBeforeEventArgs { EntityTypes = types });
        public void OnSyncStructureAfter(Type[] types, string sql) => SyncStructureAfter?.Invoke(orm, new SyncStructureAfterEventArgs { EntityTypes = types, Sql = sql });
        public void OnConfigEntity(ConfigEntityEventArgs e) => ConfigEntity?.Invoke(orm, e);
        public void OnConfigEntityProperty(ConfigEntityPropertyEventArgs e) => ConfigEntityProperty?.Invoke(orm, e);
        public void OnCommandBefore(DbCommand cmd) => CommandBefore?.Invoke(orm, new CommandBeforeEventArgs { Command = cmd });
    }
}

namespace FreeSql
{
    using FreeSql.Internal;

    /// <summary>Plain SQL on the instance's database.</summary>
    public class AdoProvider
    {
        private readonly Orm orm;

        internal AdoProvider(Orm orm)
        {
            this.orm = orm;
        }

        public DataType DataType => orm.Dialect.DataType;

        public int ExecuteNonQuery(string sql) => orm.NonQuery(sql);

        public DataTable ExecuteDataTable(string sql) => orm.ReadTable(sql);

        /// <summary>sql with the values of @p0, @p1… in parms (an object[]).</summary>
        public DataTable ExecuteDataTable(string sql, object parms) => orm.ReadTable(sql, parms as object[]);

        /// <summary>The first column of each row as T, or for a mapped class each row as a T.</summary>
        public List<T> Query<T>(string sql)
        {
            if (typeof(T).IsClass && typeof(T) != typeof(string) && typeof(T) != typeof(byte[]))
            {
                var table = orm.Table(typeof(T));
                return orm.Run(sql, null, cmd => Materializer.ReadAll(cmd, table, r => (T)r));
            }
            return orm.Rows(sql).Select(r => (T)Values.FromDb(r[0], typeof(T))).ToList();
        }
    }

    /// <summary>Makes tables match the classes.</summary>
    public class CodeFirstProvider
    {
        private readonly Orm orm;

        internal CodeFirstProvider(Orm orm)
        {
            this.orm = orm;
        }

        /// <summary>
        /// Creates the class's table when it is missing, else adds the columns it lacks; other differences are left.
        /// </summary>
        public void SyncStructure(params Type[] entityTypes)
        {
            orm.AopEvents.OnSyncStructureBefore(entityTypes);
            var done = new List<string>();
            foreach (var type in entityTypes)
            {
                var table = orm.Table(type);
                var sql = orm.Dialect.ColumnNamesSql(table.Name, out int nameIndex);
                var existing = orm.Rows(sql, new object[] { table.Name }).Select(r => Convert.ToString(r[nameIndex])).ToList();
                if (existing.Count == 0)
                {
                    var create = orm.Dialect.CreateTableSql(table);
                    orm.NonQuery(create);
                    done.Add(create);
                    continue;
                }
                // Only missing tables and missing columns are added, and existing columns are
                // never altered or dropped. FreeSql, by contrast, also changes an existing column
                // whose type or nullability differs from the class.
                foreach (var column in table.Columns)
                {
                    if (existing.Any(n => string.Equals(n, column.Name, StringComparison.OrdinalIgnoreCase))) continue;
                    var add = orm.Dialect.AddColumnSql(table, column);
                    orm.NonQuery(add);
                    done.Add(add);
                }
            }
            orm.AopEvents.OnSyncStructureAfter(entityTypes, string.Join("\r\n", done));
        }

        public void SyncStructure<TEntity>() => SyncStructure(typeof(TEntity));
    }

    /// <summary>Reads what the server holds.</summary>
    public class DbFirstProvider
    {
        private readonly Orm orm;

        internal DbFirstProvider(Orm orm)
        {
            this.orm = orm;
        }

        public List<string> GetDatabases()
        {
            int index = orm.Dialect.DataType == DataType.Sqlite ? 1 : 0;
            return orm.Rows(orm.Dialect.DatabasesSql).Select(r => Convert.ToString(r[index])).ToList();
        }
    }
}
