/*
 * Gathers one point's name, id, type, station and remark together with the names of the point
 * groups it belongs to, and shows them under Description captions. Callers fill InTeams through
 * its getter-only list, and Teams renders that list as a single text.
 */
using FreeSql;
using FreeSql.DataAnnotations;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 测点所对应的点组
    /// </summary>
    public class PointTeam 
    {

        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME { get; set; } = string.Empty;

        /// <summary>
        /// 此点所在的点组名
        /// </summary>
        [System.ComponentModel.Description("点组")]
        public List<string> InTeams { get; } = new List<string>();

        /// <summary>
        /// 要素类别
        /// </summary>
        [System.ComponentModel.Description("类型")]
        public string TypeOfPoint { get; set; }

        /// <summary>
        /// 所在点组
        /// </summary>
        [System.ComponentModel.Description("所在点组")]
        public string Teams
        {
            get
            {
                // Duplicates are removed before joining, so InTeams of A, B, A shows as "A;B", and
                // an empty list gives an empty string.
                return string.Join(";", InTeams.Distinct());
            }            
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; } = "";

        /// <summary>
        /// 所在测站
        /// </summary>
        [System.ComponentModel.Description("所在测站")]
        public string StationName { get; set; }

        /// <summary>
        /// 测量点ID
        /// </summary>
        public long PointID { get; set; }
    }
}
