/*
 * Adds identity-aware insert and lookup on top of BaseDbManager, using the base's fsql and
 * AsTable. Failures are stored in LastException and reported as false.
 */
using FreeSqlEx;
using AlveTix;
using System;

namespace FreeSqlEx
{
    public class IdentityDbManager<T> : BaseDbManager<T> where T:class, Identity,new()
    {
        public IdentityDbManager(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }
        public bool Add(T model)
        {
            try
            {
                var idBeforeInsert = model.Id;
                // The generated identity is written back into the model. The result is true only
                // if it differs from the Id held before the insert; for example, 0 before and 17
                // after gives true.
                model.Id = fsql.Insert(model).AsTable(AsTable).ExecuteIdentity();
                return idBeforeInsert != model.Id;
            }
            catch (Exception ex)
            {
                LastException = ex;
                return false;
            }
        }
        public bool GetModelDesc<TMember>(System.Linq.Expressions.Expression<Func<T, TMember>> column, System.Linq.Expressions.Expression<Func<T, bool>> where,out T model)
        {
            try
            {
                // Sorts descending on column, filters by where, and keeps the first row, so the
                // model is the matching row with the largest value in that column.
                model = fsql.Select<T>().AsTable(AsTable).OrderByDescending(column).Where(where).Limit(1).First();
                return model != null;
            }
            catch (Exception e)
            {
                model = default;
                LastException = e;
                return false;
            }
        }
    }
}
