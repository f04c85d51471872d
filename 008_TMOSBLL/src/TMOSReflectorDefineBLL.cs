/*
 * Puts a fixed set of predefined reflectors in front of the reflector table. The static
 * constructor fills nine static properties and the shared DefaultReflectors list from
 * TsControlor.Model.ReflectorDefine. Each GetModel overload searches that list first and queries
 * the database only when nothing matches. Add and Update report success without writing for a
 * model named like a default, and ListIncludingDefines returns the defaults followed by all stored
 * rows.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControlor;
using TsControlor.Model;
using AlveTix;

namespace TMOS_BLL
{
    /// <summary>
    /// 放置一些默认的棱镜和觇标
    /// </summary>
    public class TMOSReflectorDefineBLL : TMOSDbManager<TMOSReflectorDefine>
    {

        /// <summary>
        /// Runs once before the type is first used, so DefaultReflectors is filled before any
        /// lookup. The add order, which differs from the assignment order, sets the order of
        /// ListIncludingDefines output and decides which entry Find returns when two defaults
        /// match.
        /// </summary>
        static TMOSReflectorDefineBLL()
        {
            
            /* l 棱镜 ：I么，小写的L，对反棱镜而言相当于30mm的3孔棱镜。*/
            L_MINI_PRISM = TsControlor.Model.ReflectorDefine.L_MINI_PRISM.Clone<TMOSReflectorDefine>();
            /* i 棱镜 ：I，相当于25mm的3孔棱镜 */
            LEICA_MINI_PRISM = TsControlor.Model.ReflectorDefine.LEICA_MINI_PRISM.Clone<TMOSReflectorDefine>();
            /* 360mini棱镜 s = m_nCustomConst + 0.2mm */
            LEICA_360_PRISM = TsControlor.Model.ReflectorDefine.LEICA_360_PRISM.Clone<TMOSReflectorDefine>();
            /* 全圆 27.5mini */
            LEICA_MINI_360_PRISM = TsControlor.Model.ReflectorDefine.LEICA_MINI_360_PRISM.Clone<TMOSReflectorDefine>();
            /* 免棱镜 */
            REFLECTOR_LESS = TsControlor.Model.ReflectorDefine.REFLECTOR_LESS.Clone<TMOSReflectorDefine>();
            /* 反射片 ：这个有点特殊,测量时最小气象环境为气压610 mm,温度-35f*/
            LEICA_REFLECTOR_TAPE = TsControlor.Model.ReflectorDefine.LEICA_REFLECTOR_TAPE.Clone<TMOSReflectorDefine>();
            /* 小棱镜 */
            LEICA_CIRCULAR_PRISM = TsControlor.Model.ReflectorDefine.LEICA_CIRCULAR_PRISM.Clone<TMOSReflectorDefine>();
            SOUTH_CIRCULSR_PRISM = TsControlor.Model.ReflectorDefine.SOUTH_CIRCULSR_PRISM.Clone<TMOSReflectorDefine>();
            /* 反射镜 */
            L_MINI_PRISM2 = TsControlor.Model.ReflectorDefine.L_MINI_PRISM2.Clone<TMOSReflectorDefine>();

            DefaultReflectors.Add(L_MINI_PRISM);
            DefaultReflectors.Add(SOUTH_CIRCULSR_PRISM);
            DefaultReflectors.Add(LEICA_MINI_PRISM);
            DefaultReflectors.Add(LEICA_360_PRISM);
            DefaultReflectors.Add(LEICA_MINI_360_PRISM);
            DefaultReflectors.Add(REFLECTOR_LESS);
            DefaultReflectors.Add(LEICA_REFLECTOR_TAPE);
            DefaultReflectors.Add(LEICA_CIRCULAR_PRISM);
            DefaultReflectors.Add(L_MINI_PRISM2);
        }

        /// <summary>
        /// The list holds the objects assigned in the static constructor, so assigning a new value
        /// through one of these setters later does not change DefaultReflectors or any lookup.
        /// </summary>
        public static TMOSReflectorDefine L_MINI_PRISM { get; set; }
        public static TMOSReflectorDefine LEICA_MINI_PRISM { get; set; }
        public static TMOSReflectorDefine LEICA_360_PRISM { get; set; }
        public static TMOSReflectorDefine LEICA_MINI_360_PRISM { get; set; }
        public static TMOSReflectorDefine REFLECTOR_LESS { get; set; }
        public static TMOSReflectorDefine LEICA_REFLECTOR_TAPE { get; set; }
        public static TMOSReflectorDefine LEICA_CIRCULAR_PRISM { get; set; }
        public static TMOSReflectorDefine SOUTH_CIRCULSR_PRISM { get; set; }
        public static TMOSReflectorDefine L_MINI_PRISM2 { get; set; }

        /// <summary>
        /// 放置系统默认的棱镜常数
        /// </summary>
        public static List<TMOSReflectorDefine> DefaultReflectors { get; } = new List<TMOSReflectorDefine>();

        public TMOSReflectorDefineBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TMOSReflectorDefineBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<TMOSReflectorDefine> list)
        {
            foreach (var item in list)
            {
                item.NAME = item.NAME ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns database rows only; unlike ListIncludingDefines, it does not merge in the
        /// defaults.
        /// </summary>
        public override bool List(System.Linq.Expressions.Expression<System.Func<TMOSReflectorDefine, bool>> wherelumbda, out List<TMOSReflectorDefine> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据名字获得数据模型
        /// </summary>
        /// <param name="reflectorName"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetModel(string reflectorName,out TMOSReflectorDefine model)
        {
            // Defaults win over stored rows: if a database row shares a default's name, the
            // default is returned, and Find yields the first match in add order.
            if (DefaultReflectors.Exists(f => f.NAME == reflectorName))
            {
                // Callers get the result of Clone, not the shared list entry.
                model = DefaultReflectors.Find(f => f.NAME == reflectorName).Clone<TMOSReflectorDefine>();
                return true;
            }
            // The base implementation is called directly, so the default check in the expression
            // overload below does not run a second time.
            return base.GetModel(r => r.NAME == reflectorName, out model);
        }
        /// <summary>
        /// 根据索引获得Model
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool GetModel(long Id, out TMOSReflectorDefine model)
        {
            // Same order as the name lookup: a default whose ID equals Id shadows a database row
            // with that ID.
            if (DefaultReflectors.Exists(f => f.ID == Id))
            {
                model = DefaultReflectors.Find(f => f.ID == Id).Clone<TMOSReflectorDefine>();
                return true;
            }
            return base.GetModel(r => r.ID == Id, out model);
        }
        public override bool GetModel(Expression<System.Func<TMOSReflectorDefine, bool>> where, out TMOSReflectorDefine model)
        {
            // The expression is compiled and run in memory against each default, once for Exists
            // and again for Find; an exception thrown by the predicate is not caught here.
            if(DefaultReflectors.Exists(where.Compile().Invoke))
            {
                model = DefaultReflectors.Find(where.Compile().Invoke).Clone<TMOSReflectorDefine>();
                return true;
            }
            return base.GetModel(where,out model);
        }
		/// <summary>
		/// 添加反射器，如果反射器名称重复则不保存
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override bool Add(TMOSReflectorDefine model)
        {
            try
            {
                // A matching name is treated as success without a write. A null model throws
                // inside this lambda while the list holds entries, and the catch turns that into
                // false with LastException set.
                if (DefaultReflectors.Exists(r => r.NAME == model.NAME))
                {
                    //如果包含了默认的反射器名称就不保存;
                    return true;
                }
                return base.Add(model);
            }
            catch (System.Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }
        /// <summary>
        /// 获得当前数据库及默认条件下的全部觇标
        /// </summary>
        /// <param name="lis"></param>
        /// <returns></returns>
        public bool ListIncludingDefines(out List<TMOSReflectorDefine> lis)
        {
            // The defaults go in first, ahead of all stored rows. They are the shared instances
            // themselves, not clones as in GetModel, so changes made to them are seen by every
            // later lookup.
            lis = new List<TMOSReflectorDefine>();
            lis.AddRange(DefaultReflectors);
            // On failure false is returned, but lis still holds the defaults. Stored rows whose
            // names repeat a default are not filtered out.
            if (this.ListAll(out List<TMOSReflectorDefine> li))
            {
                lis.AddRange(li);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public override bool Update(TMOSReflectorDefine model)
        {
            try
            {
                // A model named like a default is reported as updated without touching the
                // database; a null model is caught below and yields false.
                if (DefaultReflectors.Exists(r => r.NAME == model.NAME))
                {
                    //包含了默认的反射器名称;
                    return true;
                }
                return base.Update(model);
            }
            catch (System.Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }

    }
}
