// FreeSql stand-in: FreeSql itself is not served here. This project is a small working ORM layer written for this
// tree, with only the members its code calls. It runs real, parameterised SQL against MariaDB/MySQL (MySqlConnector)
// and SQLite (Microsoft.Data.Sqlite over the system's libsqlite3); DaMeng has no driver here and fails when built.
using System;
using System.Collections.Generic;
using FreeSql;

/// <summary>
/// One database connection setting with its CRUD builders, raw SQL access, structure sync and events.
/// </summary>
public interface IFreeSql : IDisposable
{
    SelectBuilder<T1> Select<T1>() where T1 : class;
    InsertBuilder<T1> Insert<T1>(T1 source) where T1 : class;
    InsertBuilder<T1> Insert<T1>(List<T1> source) where T1 : class;
    InsertBuilder<T1> Insert<T1>(IEnumerable<T1> source) where T1 : class;
    UpdateBuilder<T1> Update<T1>() where T1 : class;
    DeleteBuilder<T1> Delete<T1>() where T1 : class;

    /// <summary>
    /// Runs handler in one transaction for every statement this instance runs on the calling thread; an exception
    /// rolls it back and is thrown on, otherwise it is committed.
    /// </summary>
    void Transaction(Action handler);

    AdoProvider Ado { get; }
    IAop Aop { get; }
    CodeFirstProvider CodeFirst { get; }
    DbFirstProvider DbFirst { get; }
}
