// FreeSql stand-in (see IFreeSql.cs): turns the tree's lambda predicates, selectors and setters into SQL with
// parameters. Covers what the tree writes: comparisons, && || !, arithmetic, null tests, captured variables,
// string Contains/StartsWith/EndsWith/IndexOf/ToLower/ToUpper/Trim, list.Contains (IN), Nullable .Value/.HasValue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace FreeSql.Internal
{
    internal sealed class SqlContext
    {
        private readonly Dialect dialect;
        private readonly TableInfo table;
        public readonly List<object> Values = new List<object>();

        public SqlContext(Dialect dialect, TableInfo table)
        {
            this.dialect = dialect;
            this.table = table;
        }

        public string Param(object value, Type mapType = null)
        {
            Values.Add(FreeSql.Internal.Values.ToDb(value, mapType));
            return "@p" + (Values.Count - 1);
        }

        /// <summary>A predicate as a SQL condition.</summary>
        public string Condition(Expression e)
        {
            e = StripQuote(e);
            if (e is LambdaExpression lambda) return Condition(lambda.Body);
            if (!DependsOnParameter(e))
            {
                return Equals(Evaluate(e), true) ? "1=1" : "1=0";
            }
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                    var and = (BinaryExpression)e;
                    return "(" + Condition(and.Left) + " AND " + Condition(and.Right) + ")";
                case ExpressionType.OrElse:
                    var or = (BinaryExpression)e;
                    return "(" + Condition(or.Left) + " OR " + Condition(or.Right) + ")";
                case ExpressionType.Not:
                    return "NOT (" + Condition(((UnaryExpression)e).Operand) + ")";
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                    return Comparison((BinaryExpression)e);
                case ExpressionType.Call:
                    return Call((MethodCallExpression)e);
                case ExpressionType.MemberAccess:
                    var m = (MemberExpression)e;
                    if (m.Member.Name == "HasValue" && m.Expression != null && m.Expression.Type.IsNullableType())
                    {
                        return Value(m.Expression) + " IS NOT NULL";
                    }
                    break;
            }
            // a bool column or bool-valued expression
            return Value(e) + " = 1";
        }

        /// <summary>A value (column, expression or parameter) as SQL.</summary>
        public string Value(Expression e)
        {
            e = StripQuote(e);
            if (e is LambdaExpression lambda) return Value(lambda.Body);
            if (!DependsOnParameter(e))
            {
                var v = Evaluate(e);
                return v == null ? "NULL" : Param(v);
            }
            switch (e.NodeType)
            {
                case ExpressionType.MemberAccess:
                    return Member((MemberExpression)e);
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                    return Value(((UnaryExpression)e).Operand);
                case ExpressionType.Negate:
                case ExpressionType.NegateChecked:
                    return "(-" + Value(((UnaryExpression)e).Operand) + ")";
                case ExpressionType.Add:
                case ExpressionType.AddChecked:
                    var add = (BinaryExpression)e;
                    if (add.Type == typeof(string)) return dialect.Concat(new[] { Value(add.Left), Value(add.Right) });
                    return Binary(add, "+");
                case ExpressionType.Subtract:
                case ExpressionType.SubtractChecked:
                    return Binary((BinaryExpression)e, "-");
                case ExpressionType.Multiply:
                case ExpressionType.MultiplyChecked:
                    return Binary((BinaryExpression)e, "*");
                case ExpressionType.Divide:
                    return Binary((BinaryExpression)e, "/");
                case ExpressionType.Modulo:
                    return Binary((BinaryExpression)e, "%");
                case ExpressionType.Conditional:
                    var c = (ConditionalExpression)e;
                    return "(CASE WHEN " + Condition(c.Test) + " THEN " + Value(c.IfTrue) + " ELSE " + Value(c.IfFalse) + " END)";
                case ExpressionType.Call:
                    return Call((MethodCallExpression)e);
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                case ExpressionType.Not:
                    return "(CASE WHEN " + Condition(e) + " THEN 1 ELSE 0 END)";
            }
            // Any node outside this switch throws NotSupportedException, including the Math and
            // DateTime members that FreeSql itself translates into SQL functions, so a predicate
            // or selector must stay within the forms handled above.
            throw new NotSupportedException("FreeSql stand-in cannot translate: " + e);
        }

        /// <summary>The column a selector such as t => t.CYC names, or null when it is not a plain column.</summary>
        public ColumnInfo ColumnOf(Expression e)
        {
            e = StripConvert(StripQuote(e));
            if (e is LambdaExpression lambda) return ColumnOf(lambda.Body);
            if (e is MemberExpression m && m.Expression != null && StripConvert(m.Expression) is ParameterExpression)
            {
                return table.Find(m.Member.Name);
            }
            if (e is MemberExpression v && v.Member.Name == "Value" && v.Expression != null && v.Expression.Type.IsNullableType())
            {
                return ColumnOf(v.Expression);
            }
            return null;
        }

        private string Member(MemberExpression m)
        {
            var column = ColumnOf(m);
            if (column != null) return dialect.QuoteName(column.Name);
            if (m.Expression != null && m.Expression.Type == typeof(string) && m.Member.Name == "Length")
            {
                return dialect.Length(Value(m.Expression));
            }
            if (m.Expression != null && StripConvert(m.Expression) is ParameterExpression)
            {
                throw new NotSupportedException("FreeSql stand-in: " + m.Member.Name + " is not a mapped column of " + table.Type.Name);
            }
            throw new NotSupportedException("FreeSql stand-in cannot translate: " + m);
        }

        private string Binary(BinaryExpression b, string op) => "(" + Value(b.Left) + " " + op + " " + Value(b.Right) + ")";

        private string Comparison(BinaryExpression b)
        {
            var left = b.Left;
            var right = b.Right;
            if (b.NodeType == ExpressionType.Equal || b.NodeType == ExpressionType.NotEqual)
            {
                var isNull = b.NodeType == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL";
                if (!DependsOnParameter(right) && Evaluate(right) == null) return Value(left) + isNull;
                if (!DependsOnParameter(left) && Evaluate(left) == null) return Value(right) + isNull;
            }
            string op;
            switch (b.NodeType)
            {
                case ExpressionType.Equal: op = "="; break;
                case ExpressionType.NotEqual: op = "<>"; break;
                case ExpressionType.LessThan: op = "<"; break;
                case ExpressionType.LessThanOrEqual: op = "<="; break;
                case ExpressionType.GreaterThan: op = ">"; break;
                default: op = ">="; break;
            }
            return Value(left) + " " + op + " " + Value(right);
        }

        private string Call(MethodCallExpression call)
        {
            var method = call.Method;
            if (method.DeclaringType == typeof(string))
            {
                switch (method.Name)
                {
                    case "Contains":
                        return Like(call.Object, call.Arguments[0], "%", "%");
                    case "StartsWith":
                        return Like(call.Object, call.Arguments[0], "", "%");
                    case "EndsWith":
                        return Like(call.Object, call.Arguments[0], "%", "");
                    case "ToLower":
                    case "ToLowerInvariant":
                        return "LOWER(" + Value(call.Object) + ")";
                    case "ToUpper":
                    case "ToUpperInvariant":
                        return "UPPER(" + Value(call.Object) + ")";
                    case "Trim":
                        return "TRIM(" + Value(call.Object) + ")";
                    case "IndexOf":
                        if (call.Arguments.Count == 1) return "(INSTR(" + Value(call.Object) + ", " + Value(call.Arguments[0]) + ") - 1)";
                        break;
                    case "Equals":
                        if (call.Object != null && call.Arguments.Count == 1) return Value(call.Object) + " = " + Value(call.Arguments[0]);
                        break;
                    case "IsNullOrEmpty":
                        var s = Value(call.Arguments[0]);
                        return "(" + s + " IS NULL OR " + s + " = '')";
                }
            }
            else if (method.Name == "Contains")
            {
                // list.Contains(t.X) or Enumerable.Contains(list, t.X): an IN list
                Expression source = call.Object, item = null;
                if (call.Object == null && call.Arguments.Count == 2) { source = call.Arguments[0]; item = call.Arguments[1]; }
                else if (call.Arguments.Count == 1) item = call.Arguments[0];
                if (source != null && item != null && !DependsOnParameter(source))
                {
                    var items = ((IEnumerable)Evaluate(source) ?? new object[0]).Cast<object>().ToList();
                    if (items.Count == 0) return "1=0";
                    var column = ColumnOf(item);
                    return Value(item) + " IN (" + string.Join(", ", items.Select(v => v == null ? "NULL" : Param(v, column?.MapType))) + ")";
                }
            }
            else if (method.Name == "Equals" && call.Object != null && call.Arguments.Count == 1)
            {
                return Value(call.Object) + " = " + Value(call.Arguments[0]);
            }
            // Other methods, such as string.Substring or string.Replace, throw here even though
            // FreeSql translates them, and string.IndexOf is handled only in its one-argument
            // form.
            throw new NotSupportedException("FreeSql stand-in cannot translate: " + call);
        }

        private string Like(Expression target, Expression pattern, string before, string after)
        {
            if (!DependsOnParameter(pattern))
            {
                return Value(target) + " LIKE " + Param(before + Evaluate(pattern) + after);
            }
            var parts = new List<string>();
            if (before.Length > 0) parts.Add("'%'");
            parts.Add(Value(pattern));
            if (after.Length > 0) parts.Add("'%'");
            return Value(target) + " LIKE " + dialect.Concat(parts);
        }

        private static Expression StripQuote(Expression e)
        {
            while (e != null && e.NodeType == ExpressionType.Quote) e = ((UnaryExpression)e).Operand;
            return e;
        }

        private static Expression StripConvert(Expression e)
        {
            while (e != null && (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked)) e = ((UnaryExpression)e).Operand;
            return e;
        }

        public static bool DependsOnParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        /// <summary>The value of an expression that uses no lambda parameter (constants, captured variables).</summary>
        public static object Evaluate(Expression e)
        {
            switch (e)
            {
                case ConstantExpression c:
                    return c.Value;
                case MemberExpression m when m.Expression == null || m.Expression is ConstantExpression || m.Expression is MemberExpression:
                    var target = m.Expression == null ? null : Evaluate(m.Expression);
                    if (m.Member is FieldInfo f) return f.GetValue(target);
                    if (m.Member is PropertyInfo p) return p.GetValue(target);
                    break;
            }
            return Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile()();
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            public bool Found;

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }

            protected override Expression VisitLambda<T>(Expression<T> node)
            {
                // parameters of a nested lambda (e.g. list.Any(x => ...)) do not count
                var inner = new ParameterFinder();
                inner.Visit(node.Body);
                if (inner.Found && UsesOuter(node)) Found = true;
                return node;
            }

            private static bool UsesOuter(LambdaExpression node)
            {
                var collector = new ParameterCollector();
                collector.Visit(node.Body);
                return collector.Parameters.Except(node.Parameters).Any();
            }
        }

        private sealed class ParameterCollector : ExpressionVisitor
        {
            public readonly HashSet<ParameterExpression> Parameters = new HashSet<ParameterExpression>();

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Parameters.Add(node);
                return node;
            }
        }
    }

    internal static class Materializer
    {
        /// <summary>Reads every row of the command as an instance of the table's class.</summary>
        public static List<T> ReadAll<T>(DbCommand cmd, TableInfo table, Func<object, T> cast)
        {
            var list = new List<T>();
            using (var reader = cmd.ExecuteReader())
            {
                var columns = new ColumnInfo[reader.FieldCount];
                for (int i = 0; i < columns.Length; i++) columns[i] = table.Find(reader.GetName(i));
                while (reader.Read())
                {
                    var item = Activator.CreateInstance(table.Type);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        var column = columns[i];
                        if (column == null) continue;
                        var type = column.Property.PropertyType;
                        var value = Values.FromDb(reader.GetValue(i), type);
                        if (value == null && type.IsValueType && !type.IsNullableType()) continue;
                        column.Property.SetValue(item, value);
                    }
                    list.Add(cast(item));
                }
            }
            return list;
        }
    }
}
