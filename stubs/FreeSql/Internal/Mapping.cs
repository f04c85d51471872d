// FreeSql stand-in (see IFreeSql.cs): how classes map to tables and values to columns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FreeSql.Aop;
using FreeSql.DataAnnotations;

namespace FreeSql.Internal
{
    internal sealed class ColumnInfo
    {
        public PropertyInfo Property;
        public string Name;
        /// <summary>The type the value is stored as (the property type, or ModifyResult.MapType).</summary>
        public Type MapType;
        public bool IsIdentity;
        public bool IsPrimary;
        public bool IsNullable;
        public string DbType;
    }

    internal sealed class TableInfo
    {
        public Type Type;
        public string Name;
        public List<ColumnInfo> Columns = new List<ColumnInfo>();

        /// <summary>
        /// Only a column flagged IsPrimary counts here, whereas FreeSql also takes a property named
        /// Id as the key by convention when none is flagged.
        /// </summary>
        public ColumnInfo Primary => Columns.FirstOrDefault(c => c.IsPrimary);

        public ColumnInfo Find(string propertyOrColumn)
        {
            return Columns.FirstOrDefault(c => c.Property.Name == propertyOrColumn)
                ?? Columns.FirstOrDefault(c => string.Equals(c.Name, propertyOrColumn, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads a class's mapping: public read/write properties of a storable type, base class first, Column(IsIgnore)
        /// left out; the ConfigEntity/ConfigEntityProperty events may change it.
        /// </summary>
        public static TableInfo Read(Type type, AopProvider aop)
        {
            var table = new TableInfo { Type = type };
            var tableAttr = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
            table.Name = string.IsNullOrEmpty(tableAttr?.Name) ? type.Name : tableAttr.Name;
            aop.OnConfigEntity(new ConfigEntityEventArgs { EntityType = type });

            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            // columns are ordered base class first; a name declared again lower down (new) takes that declaration
            var order = new List<string>();
            var byName = new Dictionary<string, PropertyInfo>();
            foreach (var t in chain)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken))
                {
                    if (!byName.ContainsKey(p.Name)) order.Add(p.Name);
                    byName[p.Name] = p;
                }
            }
            var props = order.Select(n => byName[n]).ToList();

            foreach (var p in props)
            {
                if (!p.CanRead || !p.CanWrite || p.GetSetMethod() == null || p.GetIndexParameters().Length > 0) continue;
                var attr = (ColumnAttribute)p.GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault();
                if (attr != null && attr.IsIgnore) continue;
                var modify = new ColumnAttribute
                {
                    IsIdentity = attr?.IsIdentity ?? false,
                    IsPrimary = attr?.IsPrimary ?? false,
                    DbType = attr?.DbType,
                    IsNullable = attr?.IsNullable ?? false,
                    MapType = attr?.MapType ?? p.PropertyType,
                };
                aop.OnConfigEntityProperty(new ConfigEntityPropertyEventArgs { EntityType = type, Property = p, ModifyResult = modify });
                if (modify.IsIgnore) continue;
                var mapType = modify.MapType ?? p.PropertyType;
                if (!IsStorable(mapType)) continue;
                // The column name here is always the property name, whereas FreeSql lets
                // Column(Name = ...) give the column another name.
                table.Columns.Add(new ColumnInfo
                {
                    Property = p,
                    Name = p.Name,
                    MapType = mapType,
                    IsIdentity = modify.IsIdentity,
                    IsPrimary = modify.IsPrimary,
                    // strings and Nullable<T> may hold NULL; other value types only when the attribute says so
                    IsNullable = !modify.IsPrimary && !modify.IsIdentity && (modify.IsNullable || !mapType.IsValueType || mapType.IsNullableType()),
                    DbType = modify.DbType,
                });
            }
            return table;
        }

        /// <summary>
        /// Properties of types outside this set, such as Guid or TimeSpan, are silently left out as
        /// columns, whereas FreeSql maps them.
        /// </summary>
        private static readonly HashSet<Type> storable = new HashSet<Type>
        {
            typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(string),
            typeof(DateTime), typeof(byte[]),
        };

        public static bool IsStorable(Type type)
        {
            var u = type.NullableTypeOrThis();
            return u.IsEnum || storable.Contains(u);
        }
    }

    internal static class Values
    {
        /// <summary>
        /// A property value as a command parameter: null to DBNull, enums to their stored type.
        /// </summary>
        public static object ToDb(object value, Type mapType)
        {
            if (value == null) return DBNull.Value;
            var target = (mapType ?? value.GetType()).NullableTypeOrThis();
            if (value is Enum)
            {
                if (target == typeof(string)) return value.ToString();
                if (target.IsEnum) target = Enum.GetUnderlyingType(target);
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// A value read from the database as the given .NET type (SQLite hands back long, double and text).
        /// </summary>
        public static object FromDb(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            var u = type.NullableTypeOrThis();
            if (u == typeof(object) || u.IsInstanceOfType(value)) return value;
            if (u.IsEnum)
            {
                if (value is string s) return Enum.Parse(u, s, true);
                return Enum.ToObject(u, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (u == typeof(DateTime) && value is string ds)
            {
                return DateTime.Parse(ds, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
            }
            if (u == typeof(bool) && value is string bs)
            {
                return bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (u == typeof(string))
            {
                if (value is DateTime dt) return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
        }
    }
}
