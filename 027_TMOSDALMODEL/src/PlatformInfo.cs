/*
 * Holds a task's upload settings: whether original and result data are uploaded, both on by
 * default, and whether uploading follows a team. The ID is an identity key. TeamName,
 * PlatFormDisplayName and TaskPlatFormInfo are not mapped. TaskPlatFormInfo shows the inherited
 * PlatformName, or a placeholder when that is empty.
 */
using System;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using System.Security.Cryptography;
using QuariLor;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 上传结果表
    /// </summary>
    [Description("任务数据上传到平台的信息")]
    [Table(Name = "fmos_platformInfo")]
    public class PlatformInfo : BasePlatformInfo, IDentity, IUpLoadPlatformSetting, IPlatformSetting
    {


        public bool IsUpLoadOriginalData { get; set; } = true;



        public bool IsUpLoadResltData { get; set; } = true;

        /// <summary>
        /// When true, uploading is tied to the team given by TeamId, which defaults to -1.
        /// </summary>
        public bool IsUpLoadAccordingToTeam { get; set; } = false;

        public Int64 TeamId { get; set; } = -1;

        public PlatformInfo() { }


        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        /// <summary>
        /// Not mapped, so it stays null after a load unless code fills it.
        /// </summary>
        [Column(IsIgnore = true)]
        public string TeamName { get; set; }

        /// <summary>
        /// A computed, read-only display value that IsIgnore keeps out of the table.
        /// </summary>
        [Column(IsIgnore = true)]
        public string TaskPlatFormInfo
        {
            get
            {
                // Both null and "" give the placeholder text "未设置", so an empty name is never
                // returned.
                if (string.IsNullOrEmpty(PlatformName))
                {
                    return "未设置";
                }
                return PlatformName;
            }
        }

        [Column(IsIgnore = true)]
        public String PlatFormDisplayName { get; set; }
    }
}
