/*
 * Provides a helper that picks the most frequent base cycle from a list of bindings, a per-point
 * record of north, east and height displacements, and seven subclasses of Cyc. The subclasses add
 * no members; each uses FreeSql's Table attribute to store the inherited Cyc shape in its own
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;
using FreeSql.DataAnnotations;

namespace TMOS_BLL
{
    public static class CycBindingBaseKeyEx
    {
        /// <summary>
        /// 返回出现次数最多的基轮次（BaseCyc），列表为空时返回1
        /// </summary>
        /// <param name="cycBindingBaseKeys"></param>
        public static int GetMostLikelyBaseCyc(this List<CycBindingBaseKey> cycBindingBaseKeys)
        {
            // 根据BaseCyc字段进行分组
            int mostLikelyBaseCyc = 1;
            // Starting at int.MinValue lets the first group always win. The strict > keeps the
            // earlier group on ties, and GroupBy keeps first-appearance order. For example,
            // BaseCyc values 3,5,5,3 give a tie at two each, so 3 is returned. An empty list forms
            // no groups and the initial 1 is returned.
            int maxCount = int.MinValue;
            foreach (var group in cycBindingBaseKeys.GroupBy(t => t.BaseCyc))
            {
                int count = group.Count();
                if (count > maxCount)
                {
                    maxCount = count;
                    mostLikelyBaseCyc = group.Key;
                }
            }
            return mostLikelyBaseCyc;
        }
    }

    /// <summary>
    /// 变形累计
    /// </summary>
    public class VerCyc
    {
        /// <summary>
        /// 班次一般为第几次班次
        /// </summary>
        public int CYC { get; set; } = 0;

        /// <summary>
        /// Ac_dN 累计值 北
        /// </summary>
        public double Ac_dN { get; set; } = 0;

        /// <summary>
        /// Ac_dE 累计值 东
        /// </summary>
        public double Ac_dE { get; set; } = 0;

        /// <summary>
        /// Ac_dZ 累计值 高
        /// </summary>
        public double Ac_dZ { get; set; } = 0;

        /// <summary>
        /// These default to zero like the Ac_ values, so an unset component reads as no
        /// displacement.
        /// </summary>
        public double This_dN { get; set; } = 0;

        public double This_dE { get; set; } = 0;

        public double This_dZ { get; set; } = 0;

        /// <summary>
        /// Defaults to empty rather than null, so readers can use the name without a null check.
        /// </summary>
        public string POINT_NAME { get; set; } = string.Empty;

        /// <summary>
        /// 任务Id
        /// </summary>
        public long TaskId { get; set; } = -1;

        /// <summary>
        /// 点Id
        /// </summary>
        public long PointId { get; set; } = -1;

        /// <summary>
        /// 站点
        /// </summary>
        public long StationId { get; set; } = -1;
    }

    /// <summary>
    /// Only the table name differs between Cyc0 and Cyc6, so a record's type decides which table it
    /// is read from or written to.
    /// </summary>
    [TableAttribute(Name = "fmos_cycdirnet")]
    public class Cyc0 : Cyc
    {
        public Cyc0()
        {

        }
    }

    [TableAttribute(Name = "TMOS_cycquasisteady")]
    public class Cyc1 : Cyc
    {
        public Cyc1()
        {

        }
    }

    [TableAttribute(Name = "TMOS_traverseinfer")]
    public class Cyc2 : Cyc
    {
        public Cyc2()
        {

        }
    }

    [TableAttribute(Name = "TMOS_simplequasisteady")]
    public class Cyc3 : Cyc
    {
        public Cyc3()
        {

        }
    }

    [TableAttribute(Name = "TMOS_settlementfitting")]
    public class Cyc4 : Cyc
    {
        public Cyc4()
        {

        }
    }

    [TableAttribute(Name = "TMOS_sigmaquasisteady")]
    public class Cyc5 : Cyc
    {
        public Cyc5()
        {

        }
    }

    /// <summary>
    /// Same pattern as the other subclasses, with its own table name.
    /// </summary>
    [TableAttribute(Name = "TMOS_foundationsection")]
    public class Cyc6 : Cyc
    {
        public Cyc6()
        {

        }
    }
}
