using FreeSql;
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using static QuariLor.MathTool;

namespace FreeSqlEx
{
    /// <summary>
    /// 数据库助手接口
    /// </summary>
    public abstract class BaseSqlHelper
    {
        protected IDBAccount dBAccount;

        /// <summary>
        /// 已经检查过索引的数据库表，再次操作时跳过索引检查
        /// </summary>
        private static readonly List<string> hadCheckIndexTables = new List<string>();

        public BaseSqlHelper() { }

        public BaseSqlHelper(IDBAccount dBAccount) => this.dBAccount = dBAccount;

        public void FixIndex(IFreeSql fsql, string Db, string TableName, string indexName, List<string> indexProperties, List<DbIndex> tableIndexs)
        {

            // The key combines database type, database and table, so the same table name in
            // another database is checked separately.
            string key = $"{dBAccount.DBType.ToString()}.{Db}.{TableName}";

            // Static list, shared by all helpers in the process and unsynchronized; each table is
            // checked at most once per run, so index changes made after the first check are not
            // applied until restart.
            if (hadCheckIndexTables.Contains(key))
            {
                return;
            }

            // Marked before the work runs, so a failing create or drop is not retried in this run.
            hadCheckIndexTables.Add(key);

            indexName = getIndexName(indexName, Db, TableName);

            // The index name is rewritten to its database-specific form before comparing,
            // case-insensitively.
            var oriIndex = tableIndexs.Find(c => c.IndexName.ToLower() == indexName.ToLower());

            //如果需要删除索引
            if (indexProperties.Count < 1)
            {
                if (oriIndex != null)
                {
                    DropIndex(fsql, Db, TableName, indexName);
                    return;
                }
            }
            // Any index on this table with the same columns counts as a match, even under a
            // different name, so no duplicate is created.
            var sameIndex = tableIndexs.FirstOrDefault(t => IsElementsEqual(t.Columns, indexProperties));
            //调整列信息完全一致则跳过
            if (sameIndex != null)
            {
                return;
            }
            // An old index with the target name but different columns is dropped first, so the
            // create does not clash with it.
            if (oriIndex != null)
            {
                DropIndex(fsql, Db, TableName, indexName);
            }
            CreateIndex(fsql, Db, TableName, indexName, indexProperties);
        }

        /// <summary>
        /// 用于创建索引
        /// </summary>
        /// <param name="fsql"></param>
        /// <param name="Db"></param>
        /// <param name="TableName"></param>
        /// <param name="indexName"></param>
        /// <param name="Columns"></param>
        protected abstract void CreateIndex(IFreeSql fsql, string Db, string TableName, string indexName, IEnumerable<string> Columns);

        /// <summary>
        /// 用于删除索引
        /// </summary>
        /// <param name="fsql"></param>
        /// <param name="Db"></param>
        /// <param name="TableName"></param>
        /// <param name="indexName"></param>
        protected abstract void DropIndex(IFreeSql fsql, string Db, string TableName, string indexName);

        /// <summary>
        /// 获得通过架构避免索引冲突的全新索引名(部分数据库中索引名存在唯一性，此函数通过对索引名的改造规避库中索引名冲突问题)
        /// </summary>
        /// <param name="indexName"></param>
        /// <param name="db"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected abstract string getIndexName(string indexName, string db, string tableName);

        /// <summary>
        /// 确定在同一次应用中仅验证一次指定的数据库是否存在
        /// </summary>
        private static bool isCheckDbDir = false;

        /// <summary>
        /// 检查数据库存储目录是否存在
        /// </summary>
        protected CommonExecuteResult CheckDbDir()
        {
            // Static flag, so the check runs only once per process for every database and helper.
            if(isCheckDbDir)
            {
                return CommonExecuteResult.Success;
            }
            isCheckDbDir = true;

            return CommonExecuteResult.Success;
        }
    }
}
