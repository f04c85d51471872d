// FreeSql stand-in (see IFreeSql.cs): the events the tree subscribes to.
using System;
using System.Data.Common;
using System.Reflection;
using FreeSql.Aop;
using FreeSql.DataAnnotations;

namespace FreeSql
{
    public interface IAop
    {
        /// <summary>After each Select/Insert/Update/Delete statement, with its SQL.</summary>
        event EventHandler<CurdAfterEventArgs> CurdAfter;
        /// <summary>Before CodeFirst.SyncStructure looks at the tables.</summary>
        event EventHandler<SyncStructureBeforeEventArgs> SyncStructureBefore;
        /// <summary>After CodeFirst.SyncStructure, with the DDL it ran (empty when nothing was missing).</summary>
        event EventHandler<SyncStructureAfterEventArgs> SyncStructureAfter;
        /// <summary>When a class's mapping is first read.</summary>
        event EventHandler<ConfigEntityEventArgs> ConfigEntity;
        /// <summary>When a property's mapping is first read; ModifyResult.MapType changes the stored type.</summary>
        event EventHandler<ConfigEntityPropertyEventArgs> ConfigEntityProperty;
        /// <summary>Before every command runs; the handler may rewrite Command.CommandText.</summary>
        event EventHandler<CommandBeforeEventArgs> CommandBefore;
    }
}

namespace FreeSql.Aop
{
    public class CurdAfterEventArgs : EventArgs
    {
        public Type EntityType { get; internal set; }
        public string Sql { get; internal set; }
    }

    public class SyncStructureBeforeEventArgs : EventArgs
    {
        public Type[] EntityTypes { get; internal set; }
    }

    public class SyncStructureAfterEventArgs : EventArgs
    {
        public Type[] EntityTypes { get; internal set; }
        public string Sql { get; internal set; }
    }

    public class ConfigEntityEventArgs : EventArgs
    {
        public Type EntityType { get; internal set; }
    }

    public class ConfigEntityPropertyEventArgs : EventArgs
    {
        public Type EntityType { get; internal set; }
        public PropertyInfo Property { get; internal set; }
        public ColumnAttribute ModifyResult { get; internal set; }
    }

    public class CommandBeforeEventArgs : EventArgs
    {
        public DbCommand Command { get; internal set; }
    }
}
