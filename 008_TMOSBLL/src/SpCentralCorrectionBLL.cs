/*
 * Wraps TMOSDbManager for SpCentralCorrection rows and changes only the filtered List query. After
 * a successful base query, every returned row with a null POINT_NAME gets an empty string instead,
 * so callers binding the rows never see a null name.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class SpCentralCorrectionBLL : TMOSDbManager<SpCentralCorrection>
    {
		public SpCentralCorrectionBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public SpCentralCorrectionBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<SpCentralCorrection> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var spCentralCorrection in list)
            {
                spCentralCorrection.POINT_NAME = spCentralCorrection.POINT_NAME?? String.Empty;
                
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<SpCentralCorrection, bool>> wherelumbda, out List<SpCentralCorrection> list)
        {
            // SetPropertiesNotNull runs only when the base query succeeds. On failure, false is
            // passed straight through and list is left as the base query set it.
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
