using System;
using System.Collections.Generic;
using FreeSql;
using FreeSql.Aop;
using AlveTix;
using QuariLor;
using System.Data.Common;
using System.Threading.Tasks;
using System.Threading;

namespace FreeSqlEx
{
    /// <summary>
    /// Contract for a per-database-engine helper that tests connections, caches FreeSql instances
    /// per database and maintains schemas and indexes.
    /// </summary>
    public interface ISqlHelper
    {
        /// <summary>
        /// sysdb defaults to empty. The callers above always pass the system database.
        /// </summary>
        CommonExecuteResult TestConnection(IDBAccount dBAccount, string sysdb = "");
        IFreeSql GetFreeSql(string DB, IDBAccount dBAccount);
        /// <summary>
        /// The only difference from GetFreeSql shown here is the name, so nothing more about it is
        /// stated.
        /// </summary>
        IFreeSql GetSpecificDbFreeSql(string DB, IDBAccount dBAccount);
        CommonExecuteResult CreateDbWhileDbNoExisted(string DB, IDBAccount dBAccount);
        List<string> GetExistedDbNames(IDBAccount dBAccount);

        /// <summary>
        /// 尝试释放指定数据库fsql实例
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        bool TryRelease(string db);
        /// <summary>
        /// 释放所有数据库实例
        /// </summary>
        void ReleaseAllIFSql();

        /// <summary>
        /// 获取表名称，如果对应数据库有特殊的命名约定则用此函数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        string GetTableName(string db, string tableName);

        /// <summary>
        /// 根据数据库获取适合的 GetCommanBeforeHandler
        /// 打印执行sql等
        /// </summary>
        /// <param name="DB"></param>
        /// <returns></returns>
        Action<CommandBeforeEventArgs> GetCommanBeforeHandler(string DB,string tableName);
        /// <summary>
        /// 移除对应T中的不存在的属性，以及自动删除对应的字段
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fsql"></param>
        void DropObsoleteProperties<T>(IFreeSql fsql, string db, string tableName);

        /// <summary>
        /// 获取表的索引
        /// </summary>
        /// <returns></returns>
        List<DbIndex> ListTableIndexs(IFreeSql fsql, string Db, string TableName);

        /// <summary>
        /// 添加表索引
        /// </summary>
        void FixIndex(IFreeSql fsql, string Db, string TableName, string indexName, List<string> indexProperties, List<DbIndex> indexs);

        /// <summary>
        /// 确保数据库可用
        /// </summary>
        /// <param name="fsql"></param>
        /// <returns></returns>
        Task<CommonExecuteResult> EnsureDbAvailable(IFreeSql fsql, string db, CancellationToken token);
    }
}
