/*
 * Adds an in-memory list of default settings on top of the database-backed settings manager.
 * Lookups by name and name checks look in DefaultSettings first and fall back to the database.
 * ListAll appends the defaults after the stored rows, and Update treats a default as already
 * saved. The filtered List leaves defaults out and replaces null names with empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using AlveTix;
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL
{
    public class TMOSSettingBLL : TMOS_DAL.TMOSDbManager<TMOSSetting>
    {
        /// <summary>
        /// Static, so shared by every instance; nothing in this class writes its entries to the
        /// database.
        /// </summary>
        public static List<TMOSSetting> DefaultSettings = new List<TMOSSetting>();


        ///<summary>
        /// 查找所有数据
        ///</summary>
        ///<param name="List">返回数据列表</param>
        ///<returns>是否成功</returns>
        public override bool ListAll(out List<TMOSSetting> List)
        {
            if (base.ListAll(out List))
            {
                // Defaults come after the database rows, so a default with the same name as a
                // stored row appears twice.
                List.AddRange(DefaultSettings);
                return true;
            }
            else return false;
        }


        /// <summary>
        /// 查询某个实例
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        public bool GetModel(string Name, out TMOSSetting st)
        {
            st = null;
            // A default with the given name wins over a stored row of the same name.
            foreach (var tmosSetting in DefaultSettings)
            {
                if (tmosSetting.Name == Name)
                {
                    st = tmosSetting;
                    return true;
                }
            }

            return GetModel(s => s.Name == Name, out st);
        }


        ///<summary>
        /// 更新数据
        ///</summary>
        ///<param name="Model">更新Model</param>
        public override bool Update(TMOSSetting model)
        {
            // Only an object equal to a default entry under the list's equality skips the write
            // and reports success.
            if (DefaultSettings.Contains(model))
            {
                return true;
            }

            return base.Update(model);
        }


        /// <summary>
        /// 查询某个名字是否存在
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="isExist"></param>
        /// <returns></returns>
        public bool Exist(string Name, out bool isExist)
        {
            try
            {
                if (DefaultSettings.Exists(p => p.Name == Name))
                {
                    isExist = true;
                    return true;
                }

                return Exists(p => p.Name == Name, out isExist);
            }
            catch (Exception e)
            {
                // Errors are kept in LastException and reported as false rather than thrown.
                LastException = e;
                isExist = false;
                return false;
            }
        }


        public TMOSSettingBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TMOSSettingBLL(string db) : base(db)
        {
        }


        void SetPropertiesNotNull(List<TMOSSetting> list)
        {
            foreach (TMOSSetting t in list)
            {
                t.Name = t.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Unlike ListAll, the filtered list holds only database rows, with null names set to
        /// empty.
        /// </summary>
        public override bool List(Expression<Func<TMOSSetting, bool>> wherelumbda, out List<TMOSSetting> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }

            return false;
        }
    }
}
