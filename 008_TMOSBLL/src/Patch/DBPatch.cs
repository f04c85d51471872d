using AlveTix;
using FreeSqlEx;
using System;
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Patch
{
    /// <summary>
    /// 数据库补丁：把已有项目的数据库修复到当前的表结构（MDbStructure.Repair）
    /// </summary>
    public class DBPatch
    {
        public static void Patch()
        {
            var setting = DBSetting.GetSetting();
            // The project list lives in the system database "fmos", as ProjBLL reads it.
            SyncStructureTool.CheckTable<TMOSProject>("fmos", setting);
            var projManager = new TMOSProjectBLL();
            if (!projManager.ListAll(out List<TMOSProject> projs))
            {
                Console.WriteLine(projManager.LastException?.Message);
                return;
            }
            var dbs = FreeSqlHelper.GetExistedDbNames(setting);
            foreach (var pj in projs)
            {
                // A project whose database is gone is left alone; repairing would create it empty.
                if (!dbs.Contains(pj.DBName.ToLower()))
                {
                    continue;
                }
                Console.WriteLine(pj.ProjectName + "(" + pj.DBName + ")");
                if (!MDbStructure.Repair(pj.DBName, setting, null))
                {
                    Console.WriteLine(MDbStructure.LastException?.Message);
                }
            }
        }
    }
}
