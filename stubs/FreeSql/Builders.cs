// FreeSql stand-in (see IFreeSql.cs): the Select/Insert/Update/Delete chains the tree calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using FreeSql.Internal;

namespace FreeSql
{
    public class SelectBuilder<T1> where T1 : class
    {
        private readonly Orm orm;
        private readonly TableInfo table;
        private Func<Type, string, string> tableRule;
        private readonly List<Expression> wheres = new List<Expression>();
        private readonly List<KeyValuePair<Expression, bool>> orders = new List<KeyValuePair<Expression, bool>>();
        private int limit = -1;
        private bool distinct;

        internal SelectBuilder(Orm orm)
        {
            this.orm = orm;
            table = orm.Table(typeof(T1));
        }

        /// <summary>The table to read, from the class and its mapped name; null or empty keeps the mapped name.</summary>
        public SelectBuilder<T1> AsTable(Func<Type, string, string> tableRule)
        {
            this.tableRule = tableRule;
            return this;
        }

        /// <summary>Conditions are joined with AND; a null expression adds none.</summary>
        public SelectBuilder<T1> Where(Expression<Func<T1, bool>> exp)
        {
            if (exp != null) wheres.Add(exp);
            return this;
        }

        public SelectBuilder<T1> OrderBy<TMember>(Expression<Func<T1, TMember>> column)
        {
            orders.Add(new KeyValuePair<Expression, bool>(column, false));
            return this;
        }

        public SelectBuilder<T1> OrderByDescending<TMember>(Expression<Func<T1, TMember>> column)
        {
            orders.Add(new KeyValuePair<Expression, bool>(column, true));
            return this;
        }

        public SelectBuilder<T1> Limit(int count)
        {
            limit = count;
            return this;
        }

        public SelectBuilder<T1> Distinct()
        {
            distinct = true;
            return this;
        }

        private string TableName()
        {
            var name = tableRule?.Invoke(typeof(T1), table.Name);
            return orm.Dialect.QuoteTable(string.IsNullOrEmpty(name) ? table.Name : name);
        }

        private string Sql(SqlContext ctx, string selectList, bool withOrder = true, int rowLimit = -1)
        {
            var sql = "SELECT " + (distinct ? "DISTINCT " : "") + selectList + " FROM " + TableName();
            if (wheres.Count > 0) sql += " WHERE " + string.Join(" AND ", wheres.Select(w => "(" + ctx.Condition(w) + ")"));
            if (withOrder && orders.Count > 0) sql += " ORDER BY " + string.Join(", ", orders.Select(o => ctx.Value(o.Key) + (o.Value ? " DESC" : "")));
            if (rowLimit < 0) rowLimit = limit;
            if (rowLimit >= 0) sql += " LIMIT " + rowLimit;
            return sql;
        }

        private string AllColumns => string.Join(", ", table.Columns.Select(c => orm.Dialect.QuoteName(c.Name)));

        private List<T1> Rows(int rowLimit)
        {
            var ctx = new SqlContext(orm.Dialect, table);
            var sql = Sql(ctx, AllColumns, true, rowLimit);
            var list = orm.Run(sql, ctx.Values, cmd => Materializer.ReadAll(cmd, table, r => (T1)r));
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return list;
        }

        public List<T1> ToList() => Rows(-1);

        /// <summary>
        /// One value per row. A column or an expression over columns is read by SQL; any other selector runs on the
        /// rows read.
        /// </summary>
        public List<TReturn> ToList<TReturn>(Expression<Func<T1, TReturn>> select)
        {
            var ctx = new SqlContext(orm.Dialect, table);
            string sql;
            try
            {
                sql = Sql(ctx, ctx.Value(select));
            }
            catch (NotSupportedException)
            {
                var rows = Rows(-1).Select(select.Compile());
                return (distinct ? rows.Distinct() : rows).ToList();
            }
            var list = orm.Rows(sql, ctx.Values).Select(r => (TReturn)Values.FromDb(r[0], typeof(TReturn))).ToList();
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return list;
        }

        /// <summary>The first row, or null.</summary>
        public T1 First() => Rows(1).FirstOrDefault();

        public TReturn First<TReturn>(Expression<Func<T1, TReturn>> select)
        {
            var keep = limit;
            limit = 1;
            try
            {
                return ToList(select).FirstOrDefault();
            }
            finally
            {
                limit = keep;
            }
        }

        public long Count()
        {
            var ctx = new SqlContext(orm.Dialect, table);
            var keepDistinct = distinct;
            distinct = false;
            var sql = Sql(ctx, "COUNT(1)", false);
            distinct = keepDistinct;
            var value = orm.Run(sql, ctx.Values, cmd => cmd.ExecuteScalar());
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return Convert.ToInt64(value);
        }

        private object Aggregate(string function, Expression column)
        {
            var ctx = new SqlContext(orm.Dialect, table);
            var sql = Sql(ctx, function + "(" + ctx.Value(column) + ")", false);
            var value = orm.Run(sql, ctx.Values, cmd => cmd.ExecuteScalar());
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return value;
        }

        /// <summary>The largest value; with no matching row the type's default.</summary>
        public TMember Max<TMember>(Expression<Func<T1, TMember>> column) => (TMember)(Values.FromDb(Aggregate("MAX", column), typeof(TMember)) ?? default(TMember));

        public TMember Min<TMember>(Expression<Func<T1, TMember>> column) => (TMember)(Values.FromDb(Aggregate("MIN", column), typeof(TMember)) ?? default(TMember));

        public decimal Sum<TMember>(Expression<Func<T1, TMember>> column) => (decimal)(Values.FromDb(Aggregate("SUM", column), typeof(decimal)) ?? 0m);

        public double Avg<TMember>(Expression<Func<T1, TMember>> column) => (double)(Values.FromDb(Aggregate("AVG", column), typeof(double)) ?? 0d);

        /// <summary>The rows as a table with one column per mapped property, typed as the property.</summary>
        public DataTable ToDataTable(string field = null)
        {
            // The field argument is ignored here and every mapped column is always read, unlike
            // FreeSql, where a given field names the columns the query selects.
            var rows = Rows(-1);
            var dt = new DataTable(table.Name);
            foreach (var c in table.Columns)
            {
                var type = c.Property.PropertyType.NullableTypeOrThis();
                dt.Columns.Add(c.Name, type);
            }
            foreach (var row in rows)
            {
                dt.Rows.Add(table.Columns.Select(c => c.Property.GetValue(row) ?? DBNull.Value).ToArray());
            }
            return dt;
        }
    }

    public class InsertBuilder<T1> where T1 : class
    {
        private readonly Orm orm;
        private readonly TableInfo table;
        private readonly List<T1> source;
        private Func<string, string> tableRule;

        internal InsertBuilder(Orm orm, IEnumerable<T1> source)
        {
            this.orm = orm;
            table = orm.Table(typeof(T1));
            this.source = source?.Where(s => s != null).ToList() ?? new List<T1>();
        }

        public InsertBuilder<T1> AsTable(Func<string, string> tableRule)
        {
            this.tableRule = tableRule;
            return this;
        }

        /// <summary>Inserts the rows (identity columns are left to the database); the count inserted.</summary>
        public int ExecuteAffrows() => (int)Execute(false);

        /// <summary>Inserts the rows and returns the identity the database gave the last one.</summary>
        public long ExecuteIdentity() => Execute(true);

        private long Execute(bool identity)
        {
            if (source.Count == 0) return 0;
            var name = tableRule?.Invoke(table.Name);
            var columns = table.Columns.Where(c => !c.IsIdentity).ToList();
            var sql = "INSERT INTO " + orm.Dialect.QuoteTable(string.IsNullOrEmpty(name) ? table.Name : name)
                + " (" + string.Join(", ", columns.Select(c => orm.Dialect.QuoteName(c.Name))) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            long result = 0;
            Action insertAll = () =>
            {
                result = orm.Run(sql, columns.Select(c => (object)null).ToList(), cmd =>
                {
                    long affected = 0, lastId = 0;
                    foreach (var item in source)
                    {
                        for (int i = 0; i < columns.Count; i++)
                        {
                            cmd.Parameters[i].Value = Values.ToDb(columns[i].Property.GetValue(item), columns[i].MapType);
                        }
                        affected += cmd.ExecuteNonQuery();
                        if (identity)
                        {
                            using (var idCmd = cmd.Connection.CreateCommand())
                            {
                                idCmd.Transaction = cmd.Transaction;
                                idCmd.CommandText = orm.Dialect.LastIdentitySql;
                                lastId = Convert.ToInt64(idCmd.ExecuteScalar());
                            }
                        }
                    }
                    return identity ? lastId : affected;
                });
            };
            // several rows go in together or not at all
            if (source.Count > 1 && !orm.InTransaction) orm.Transaction(insertAll);
            else insertAll();
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return result;
        }
    }

    public class UpdateBuilder<T1> where T1 : class
    {
        private readonly Orm orm;
        private readonly TableInfo table;
        private readonly SqlContext ctx;
        private Func<string, string> tableRule;
        private readonly List<string> sets = new List<string>();
        private readonly List<string> wheres = new List<string>();

        internal UpdateBuilder(Orm orm)
        {
            this.orm = orm;
            table = orm.Table(typeof(T1));
            ctx = new SqlContext(orm.Dialect, table);
        }

        public UpdateBuilder<T1> AsTable(Func<string, string> tableRule)
        {
            this.tableRule = tableRule;
            return this;
        }

        public UpdateBuilder<T1> Where(Expression<Func<T1, bool>> exp)
        {
            if (exp != null) wheres.Add(ctx.Condition(exp));
            return this;
        }

        /// <summary>Sets one column to a value.</summary>
        public UpdateBuilder<T1> Set<TMember>(Expression<Func<T1, TMember>> column, TMember value)
        {
            var c = ctx.ColumnOf(column) ?? throw new NotSupportedException("FreeSql stand-in: Set needs a mapped column, not " + column);
            sets.Add(orm.Dialect.QuoteName(c.Name) + " = " + ctx.Param(value, c.MapType));
            return this;
        }

        /// <summary>
        /// Sets a column from an expression on it: t => t.CYC - 1 (the column is the left-most member),
        /// t => t.X == value, or t => new T { X = ..., Y = ... }.
        /// </summary>
        public UpdateBuilder<T1> Set<TMember>(Expression<Func<T1, TMember>> exp)
        {
            var body = exp.Body;
            while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked) body = ((UnaryExpression)body).Operand;
            if (body is MemberInitExpression init)
            {
                foreach (var binding in init.Bindings.OfType<MemberAssignment>())
                {
                    var c = table.Find(binding.Member.Name) ?? throw new NotSupportedException("FreeSql stand-in: " + binding.Member.Name + " is not a mapped column");
                    sets.Add(orm.Dialect.QuoteName(c.Name) + " = " + ctx.Value(binding.Expression));
                }
                return this;
            }
            if (body is BinaryExpression binary)
            {
                var target = ctx.ColumnOf(binary.Left);
                if (target != null)
                {
                    var value = binary.NodeType == ExpressionType.Equal ? ctx.Value(binary.Right) : ctx.Value(binary);
                    sets.Add(orm.Dialect.QuoteName(target.Name) + " = " + value);
                    return this;
                }
            }
            throw new NotSupportedException("FreeSql stand-in: cannot tell which column " + exp + " sets");
        }

        /// <summary>Sets every column from the entity, for the row with its primary key.</summary>
        public UpdateBuilder<T1> SetSource(T1 source)
        {
            var key = table.Primary ?? throw new InvalidOperationException("FreeSql stand-in: " + typeof(T1).Name + " has no primary key");
            foreach (var c in table.Columns.Where(c => !c.IsPrimary && !c.IsIdentity))
            {
                sets.Add(orm.Dialect.QuoteName(c.Name) + " = " + ctx.Param(c.Property.GetValue(source), c.MapType));
            }
            wheres.Add(orm.Dialect.QuoteName(key.Name) + " = " + ctx.Param(key.Property.GetValue(source), key.MapType));
            return this;
        }

        /// <summary>Runs the update and returns the rows changed; without a Set or a condition nothing is run.</summary>
        public int ExecuteAffrows()
        {
            if (sets.Count == 0 || wheres.Count == 0) return 0;
            var name = tableRule?.Invoke(table.Name);
            var sql = "UPDATE " + orm.Dialect.QuoteTable(string.IsNullOrEmpty(name) ? table.Name : name)
                + " SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", wheres.Select(w => "(" + w + ")"));
            var n = orm.NonQuery(sql, ctx.Values);
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return n;
        }
    }

    public class DeleteBuilder<T1> where T1 : class
    {
        private readonly Orm orm;
        private readonly TableInfo table;
        private readonly SqlContext ctx;
        private Func<string, string> tableRule;
        private readonly List<string> wheres = new List<string>();

        internal DeleteBuilder(Orm orm)
        {
            this.orm = orm;
            table = orm.Table(typeof(T1));
            ctx = new SqlContext(orm.Dialect, table);
        }

        public DeleteBuilder<T1> AsTable(Func<string, string> tableRule)
        {
            this.tableRule = tableRule;
            return this;
        }

        public DeleteBuilder<T1> Where(Expression<Func<T1, bool>> exp)
        {
            if (exp != null) wheres.Add(ctx.Condition(exp));
            return this;
        }

        /// <summary>The row with the entity's primary key.</summary>
        public DeleteBuilder<T1> Where(T1 item)
        {
            var key = table.Primary ?? throw new InvalidOperationException("FreeSql stand-in: " + typeof(T1).Name + " has no primary key");
            wheres.Add(orm.Dialect.QuoteName(key.Name) + " = " + ctx.Param(key.Property.GetValue(item), key.MapType));
            return this;
        }

        /// <summary>Runs the delete and returns the rows removed; without a condition nothing is run.</summary>
        public int ExecuteAffrows()
        {
            if (wheres.Count == 0) return 0;
            var name = tableRule?.Invoke(table.Name);
            var sql = "DELETE FROM " + orm.Dialect.QuoteTable(string.IsNullOrEmpty(name) ? table.Name : name)
                + " WHERE " + string.Join(" AND ", wheres.Select(w => "(" + w + ")"));
            var n = orm.NonQuery(sql, ctx.Values);
            orm.AopEvents.OnCurdAfter(typeof(T1), sql);
            return n;
        }
    }
}
