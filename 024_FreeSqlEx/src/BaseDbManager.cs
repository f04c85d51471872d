/*
 * Wraps one FreeSql connection for entity type T and offers typed insert, query, aggregate, update
 * and delete calls on that type's table. The constructor fetches the connection for Db and
 * computes the table name once per closed type T. Every query then routes its table through
 * AsTable, which asks the SQL helper chosen for the account to map the default name into the name
 * used for Db. The data-access methods wrap their call in try/catch, store any exception in
 * LastException (which fires OnLastExceptionSet) and return false with a default out value, so
 * callers must check the bool before using the output.
 */
using FreeSql;
using AlveTix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;

namespace FreeSqlEx
{
    /// <summary>
    /// One instance serves one database (Db) and one account. The table name is shared by all
    /// instances with the same T because TableName is static in this generic class.
    /// </summary>
    public class BaseDbManager<T> where T : class, new()
    {
        /// <summary>
        /// 数据库脚本执行中遇到的最后一个错误
        /// </summary>
        private Exception lastException;

        /// <summary>
        /// 数据库脚本执行中遇到的最后一个错误
        /// </summary>
        protected Action<Exception> OnLastExceptionSet { get; set; }

        /// <summary>
        /// 数据库脚本执行中遇到的最后一个错误
        /// </summary>
        public Exception LastException
        {
            get => lastException;
            set
            {
                // Null assignments are ignored, so LastException keeps the most recent real error
                // and cannot be reset to null through the setter. The callback fires only for
                // non-null values.
                if (value != null)
                {
                    lastException = value;
                    if (this.OnLastExceptionSet != null)
                        this.OnLastExceptionSet.Invoke(lastException);
                }
            }
        }
        /// <summary>
        /// 数据库连接
        /// </summary>
        public readonly IFreeSql fsql;

        /// <summary>
        /// Static in a generic class, so each closed type (for example BaseDbManager&lt;Order&gt;)
        /// keeps its own value. The first constructor that gets past the connection step sets it,
        /// and DropObsoleteProperties reads it.
        /// </summary>
        public static string TableName { get; private set; }

        /// <summary>
        /// 数据库名称
        /// </summary>
        public readonly string Db;
        /// <summary>
        /// 当未指定架构时使用的数据库账号密码(该账号应为数据库管理员账号)，目前不支持免密登录，如有需求可自行解决。
        /// </summary>
        protected readonly IDBAccount dBAccount;

        public BaseDbManager(string db, IDBAccount dBAccount)
        {
            this.dBAccount = dBAccount;
            this.Db = db;
            // The connection is fetched before the table name is set. If GetFreeSql throws, the
            // constructor fails and TableName stays unset for a later instance to compute.
            this.fsql = FreeSqlHelper.GetFreeSql(db, dBAccount);
            // Only the first successful constructor for a given T computes the name, and later
            // instances reuse it even when they target another Db. Mapping the name for Db happens
            // later, in AsTable.
            if (string.IsNullOrEmpty(TableName))
            {
                TableName = SyncStructureTool.GetTableName(typeof(T));
            }
        }

        /// <summary>
        /// 依据架构确定进行查询或操作的表名称
        /// </summary>
        /// <param name="type"></param>
        /// <param name="defaultTbName"></param>
        /// <returns></returns>
        protected string AsTable(Type type, string defaultTbName)
        {
            // The result depends on the helper for dBAccount, Db and defaultTbName, and the helper
            // is looked up from the factory on every call. With DaMengSqlHelper, Db "Plant" and
            // default "Order" give "Plant_Order".
            var sqlHelper = SqlHelperFactory.GetSqlHelper(dBAccount);
            return sqlHelper.GetTableName(Db, defaultTbName);
        }

        /// <summary>
        /// Single-argument overload matching the delegate that FreeSql's insert, update and delete
        /// builders take for AsTable. It maps names the same way as the two-argument overload.
        /// </summary>
        public string AsTable(string defaultTbName)
        {
            var sqlHelper = SqlHelperFactory.GetSqlHelper(dBAccount);
            return sqlHelper.GetTableName(Db, defaultTbName);
        }

        #region 增

        /// <summary>
        /// 添加多个实体类实例
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public virtual bool AddRange(IEnumerable<T> list)
        {
            try
            {
                // Inserts the items into the mapped table. True only means no exception was
                // thrown, because the affected-row count is discarded.
                fsql.Insert(list).AsTable(r => AsTable(r)).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }
        #endregion

        #region 查

        /// <summary>
        /// 查询所有表相关字段
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public virtual bool ListAll(out List<T> list)
        {
            try
            {
                // Loads every row of the mapped table with no filter or limit, so memory grows
                // with table size. On failure, list is an empty list rather than null, so callers
                // can iterate it whatever the bool says.
                list = fsql.Select<T>().AsTable((t, r) => AsTable(t, r)).ToList();
                return true;
            }
            catch (Exception e)
            {
                list = new List<T>();
                LastException = e;
                return false;
            }
        }


        /// <summary>
        /// 对于表中的数据按照where的条件查找满足条件的记录
        /// </summary>
        /// <param name="where"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public virtual bool List(Expression<Func<T, bool>> where, out List<T> list)
        {
            try
            {
                // Any failure while building or running the query, including in the filter
                // expression, returns false with an empty list.
                list = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                   .Where(where)
                   .ToList();

                return true;
            }
            catch (Exception e)
            {
                list = new List<T>();
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 依据条件在数据库表中查询相关数据
        /// </summary>
        /// <param name="where">查询条件</param>
        /// <param name="orderBy">排序条件</param>
        /// <param name="list">查询结果</param>
        public virtual bool List<TMember>(Expression<Func<T, bool>> where, Expression<Func<T, TMember>> orderBy, out List<T> list)
        {
            try
            {
                // Ascending order by the selected member, so orderBy t => t.Time returns the
                // oldest rows first.
                list = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                   .Where(where)
                   .OrderBy(orderBy)
                   .ToList();

                return true;
            }
            catch (Exception e)
            {
                list = new List<T>();
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 依据条件在数据库表中的查询相关数据（按照数据库中数据从上到下筛选出指定的条数）
        /// </summary>
        /// <param name="where">查询条件</param>
        /// <param name="top">查询条数</param>
        /// <param name="list">查询结果</param>
        public virtual bool ListLimit(Expression<Func<T, bool>> where, int top, out List<T> list)
        {
            try
            {
                // With no ORDER BY, the database decides which rows count as the first top rows.
                // top is passed straight to Limit.
                list = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                   .Where(where)
                   .Limit(top)
                   .ToList();

                return true;
            }
            catch (Exception e)
            {
                list = new List<T>();
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 依据条件在数据库表中的查询相关数据（按照根据条件排序后的数据库中数据从上到下筛选出指定的条数）
        /// </summary>
        /// <param name="where">查询条件</param>
        /// <param name="top">查询条数</param>
        /// <param name="list">查询结果</param>
        public virtual bool ListLimitDesc<TMember>(Expression<Func<T, bool>> where, Expression<Func<T, TMember>> orderBy, int top, out List<T> list)
        {
            try
            {
                // Sorts descending before Limit, so top = 3 with orderBy t => t.Time returns the
                // three newest matching rows.
                list = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                   .Where(where)
                   .OrderByDescending(orderBy)
                   .Limit(top)
                   .ToList();

                return true;
            }
            catch (Exception e)
            {
                list = new List<T>();
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 检查表是否已经正常创建
        /// </summary>
        /// <returns></returns>
        public bool CheckTable()
        {
            try
            {
                // The row read is discarded, and only an exception such as a missing table makes
                // this false. An existing but empty table therefore still reports true.
                fsql.Select<T>().AsTable((t, r) => AsTable(t, r)).First();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 获取表中相应实体类的数据
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool GetModel(Expression<Func<T, bool>> exp, out T model)
        {
            try
            {
                // A null filter takes the first row of the whole table instead of filtering.
                if (exp != null)
                {
                    model = fsql.Select<T>().AsTable((t, r) => AsTable(t, r)).Where(exp).First();
                }
                else
                {
                    model = fsql.Select<T>().AsTable((t, r) => AsTable(t, r)).First();
                }
                // True only when a row was found. A query that runs but matches nothing also
                // returns false with model null, but LastException is updated only in the failure
                // case.
                return model != null;
            }
            catch (Exception e)
            {
                model = null;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 获取排序后的第一条数据
        /// 特别注意，分片所使用的排序实体类型类型需与实体类类型保持一致，否则无法正常运行。
        /// </summary>
        /// <typeparam name="TMember"></typeparam>
        /// <param name="orderBy"></param>
        /// <param name="where"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetFristAsc<TMember>(Expression<Func<T, TMember>> orderBy, Expression<Func<T, bool>> where, out T model)
        {
            try
            {
                // Limit(1) plus First yields the matching row with the lowest orderBy value.
                model = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                    .Where(where)
                   .OrderBy(orderBy)
                    .Limit(1)
                   .First();
                return model != null;
            }
            catch (Exception e)
            {
                model = null;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 获取排序后的第一条数据
        /// 特别注意，分片所使用的排序实体类型类型需与实体类类型保持一致，否则无法正常运行。
        /// </summary>
        /// <typeparam name="TMember"></typeparam>
        /// <param name="orderBy"></param>
        /// <param name="where"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetFristDesc<TMember>(Expression<Func<T, TMember>> orderBy, Expression<Func<T, bool>> where, out T model)
        {
            try
            {
                // Same as GetFristAsc but descending, so it yields the matching row with the
                // highest orderBy value.
                model = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                     .Where(where)
                    .OrderByDescending(orderBy)
                     .Limit(1)
                    .First();
                return model != null;
            }
            catch (Exception e)
            {
                model = null;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 取得某些条件下数据的最大值
        /// </summary>
        /// <param name="column"></param>
        /// <param name="where"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Max<TMember>(Expression<Func<T, TMember>> column, Expression<Func<T, bool>> where, out TMember value)
        {
            try
            {
                // The aggregate runs in SQL over the rows matching where. On failure, value is
                // default(TMember), for example 0 for int, which only the bool tells apart from a
                // real zero.
                value = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                    .Where(where)
                    .Max(column);
                return true;
            }
            catch (Exception e)
            {
                value = default;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 取得表中数据的最大值
        /// </summary>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Max<TMember>(Expression<Func<T, TMember>> column, out TMember value)
        {
            try
            {
                // Same aggregate, taken over the whole mapped table.
                value = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                    .Max(column);
                return true;
            }
            catch (Exception e)
            {
                value = default;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 统计某个条件下数据的个数
        /// </summary>
        /// <param name="where"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool Count(Expression<Func<T, bool>> where, out long count)
        {
            try
            {
                // COUNT over the matching rows. count is 0 on failure, the same value an empty
                // match gives.
                count = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                        .Where(where)
                    .Count();
                return true;
            }
            catch (Exception e)
            {
                count = 0;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 取得某些条件下数据的最小值
        /// </summary>
        /// <typeparam name="TMember"></typeparam>
        /// <param name="column"></param>
        /// <param name="where"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Min<TMember>(Expression<Func<T, TMember>> column, Expression<Func<T, bool>> where, out TMember value)
        {
            try
            {
                value = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                    .Where(where)
                    .Min(column);
                return true;
            }
            catch (Exception e)
            {
                value = default;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 取得某些列中可以聚合的数据的平均值
        /// </summary>
        /// <param name="column"></param>
        /// <param name="where"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Avg(Expression<Func<T, double>> column, Expression<Func<T, bool>> where, out double value)
        {
            try
            {
                // Averages the double-valued column expression over the matching rows. value is 0
                // on failure.
                value = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                    .Where(where)
                    .Avg(column);
                return true;
            }
            catch (Exception e)
            {
                value = 0;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 依据条件查询数据表中每个列的去重结果，依据参数传参情况返回每一列的去重数据
        /// </summary>
        /// <param name="column">查询的列</param>
        /// <param name="where"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool SelectDistinct<TMember>(Expression<Func<T, TMember>> column, Expression<Func<T, bool>> where, out List<TMember> list)
        {
            try
            {
                // Distinct applies to the projected column, so column t => t.City over rows Paris,
                // Paris, Rome yields [Paris, Rome].
                list = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                .Where(where).Distinct().ToList(column);
                return true;
            }
            catch (Exception e)
            {
                list = new List<TMember>();
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 仅在数据库中查询第一条数据
        /// </summary>
        /// <typeparam name="TMember"></typeparam>
        /// <param name="column"></param>
        /// <param name="where"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetFrist<TMember>(Expression<Func<T, TMember>> column, Expression<Func<T, bool>> where, out TMember model)
        {
            try
            {
                // The bool reports whether a row was found, also for a value-type TMember.
                var found = fsql.Select<T>().AsTable((t, r) => AsTable(t, r))
                    .Where(where).Limit(1).ToList(column);
                // When found is empty, model becomes default(TMember), for example 0 for an int
                // column or null for a string.
                model = found.FirstOrDefault();
                return found.Count > 0;
            }
            catch (Exception e)
            {
                model = default;
                LastException = e;
                return false;
            }
        }

        #endregion

        #region 改
        /// <summary>
        /// 更新某些条件下数据,内部依据TKey主键来更新实例对应的数据
        /// </summary>
        /// <param name="column"></param>
        /// <param name="columnOpera"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public virtual bool Update<TMember>(Expression<Func<T, TMember>> column, Expression<Func<T, TMember>> columnOpera, Expression<Func<T, bool>> where)
        {
            try
            {
                // Applies columnOpera to every row matching where. True means the statement ran,
                // even when zero rows matched.
                fsql.Update<T>().AsTable((r) => AsTable(r)).Where(where).Set(columnOpera).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 修改符合条件的数据，内部依据TKey主键来更新实例对应的数据 
        /// </summary>
        /// <typeparam name="TMember"></typeparam>
        /// <param name="column"></param>
        /// <param name="value"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public virtual bool Update<TMember>(Expression<Func<T, TMember>> column, TMember value, Expression<Func<T, bool>> where)
        {
            try
            {
                // Writes the same value into the chosen column of every matching row, so column t
                // => t.State with value 2 sets State to 2 on each match. True does not mean any
                // row changed.
                fsql.Update<T>().AsTable((r) => AsTable(r)).Where(where).Set(column, value).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        #endregion
        #region 删改

        /// <summary>
        /// 更新实体类实例，内部依据TKey主键来更新实例对应的数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool Update(T model)
        {
            try
            {
                // SetSource updates the row whose primary key equals model's key, writing model's
                // column values. True is returned even when no row has that key.
                fsql.Update<T>().AsTable(r => AsTable(r)).SetSource(model).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 执行sql语句指令，后期需慎用
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool ExecuteSql(string sql)
        {
            try
            {
                // The text runs as given on the connection, without the AsTable mapping the other
                // methods apply. The SQL must therefore name tables as they exist in the database.
                fsql.Ado.ExecuteNonQuery(sql);
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }
        /// <summary>
        /// 删除表中某些条件下实体类实例对应的数据
        /// </summary>
        /// <param name="exp"></param>
        /// <returns></returns>
        public virtual bool Delete(Expression<Func<T, bool>> exp)
        {
            try
            {
                // Deletes every matching row. True means the statement ran, so zero deletions also
                // return true, unlike the model overloads.
                fsql.Delete<T>().AsTable(r => AsTable(r)).Where(exp).ExecuteAffrows();
                return true;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 删除表中某个实体类实例对应的数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool Delete(T model)
        {
            try
            {
                // Where(model) matches on the model's primary key. The method returns true only
                // when at least one row was removed, so a missing row gives false without setting
                // LastException.
                return fsql.Delete<T>().AsTable(r => AsTable(r)).Where(model).ExecuteAffrows() > 0;
            }
            catch (Exception e)
            {
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 删除表中某个实体类实例对应的数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual bool Delete(T model, out int deleteCount)
        {
            try
            {
                // deleteCount holds the affected row count, or 0 when the call failed.
                deleteCount = fsql.Delete<T>().AsTable(r => AsTable(r)).Where(model).ExecuteAffrows();
                return deleteCount > 0;
            }
            catch (Exception e)
            {
                deleteCount = 0;
                LastException = e;
                return false;
            }
        }

        /// <summary>
        /// 查询某些条件下是否含有相关数据，如果有则输出true，否则输出false
        /// </summary>
        /// <param name="where"></param>
        /// <param name="isExist"></param>
        /// <returns></returns>
        public bool Exists(Expression<Func<T, bool>> where, out bool isExist)
        {
            try
            {
                // The returned bool only reports whether the query ran. The answer itself is
                // isExist, which is true when the count of matching rows is above zero.
                isExist = fsql.Select<T>().AsTable((t, r) => AsTable(t, r)).Where(where).Count() > 0;
                return true;
            }
            catch (Exception e)
            {
                isExist = false;
                LastException = e;
                return false;
            }
        }

        #endregion

        #region 判断表结构

        /// <summary>
        /// 依据指定的数据库名称判断该数据库结构是否与该管理类文件所指定的结构保持一致
        /// </summary>
        public bool SyncStructure()
        {
            // Hands the comparison, and any structure changes, to SyncStructureTool with this
            // manager's Db and account.
            return SyncStructureTool.SyncStructure<T>(Db, dBAccount);
        }

        /// <summary>
        /// 删除实体类中标记为过时的属性在数据表中对应的字段
        /// </summary>
        private void DropObsoleteProperties()
        {
            var sqlHelper = SqlHelperFactory.GetSqlHelper(dBAccount);
            // Each public property of T marked Obsolete gets one ALTER TABLE ... DROP on the
            // mapped table name. Failures are swallowed, so a column that is already gone does not
            // stop the loop.
            foreach (var property in typeof(T).GetProperties())
            {
                if (!property.IsDefined(typeof(ObsoleteAttribute), false)) continue;
                try
                {
                    fsql.Ado.ExecuteNonQuery($"ALTER TABLE {sqlHelper.GetTableName(Db, TableName)} DROP {property.Name};");
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
