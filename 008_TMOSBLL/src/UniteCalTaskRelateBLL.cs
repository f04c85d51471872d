/*
 * Wraps TMOSDbManager for UniteCalTaskRelate rows. The filtered List query is overridden so that
 * every successful result is run through SetPropertiesNotNull before it is handed back.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class UniteCalTaskRelateBLL : TMOSDbManager<UniteCalTaskRelate>
    {
		public UniteCalTaskRelateBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public UniteCalTaskRelateBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<UniteCalTaskRelate> list)
        {
            foreach (var uniteCalTaskRelate in list)
            {
                
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<UniteCalTaskRelate, bool>> wherelumbda, out List<UniteCalTaskRelate> list)
        {
            // On a failed base query, false is returned right away and list is left as the base
            // query produced it.
            var ret = base.List(wherelumbda, out list);
            if (ret)
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
            {
                return false;
            }
        }

        
        
    }
}
