/*
 * Finds original observations in one cycle that should be replaced, and stores replacement records
 * that apply from a chosen start cycle. OrgldId maps rows of fmos_orgldata, and its name fields
 * are filled only in memory. SetOrglDReplacementBLL loads every point once in its constructor.
 * Refresh reads the task's highest cycle and its existing replacements. Search fills OrgldIds from
 * SearchCyc and marks suspect rows. Add turns the marked rows into replacement records, and Delete
 * removes them. Add's duplicate and conflict checks read OriglDataReplaces, so Refresh should run
 * before Add.
 */
using QuariLor;
using FreeSql.DataAnnotations;
using FreeSqlEx;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{

    /// <summary>
    /// Row of original observation data; IsChoose, POINT_NAME and StationName are ignored by the
    /// mapping and are set by Search.
    /// </summary>
    [SimplifiedTable]
    [Table(Name ="fmos_orgldata")]
    public class OrgldId : IDentity, IOrgldId
    {
        /// <summary>
        /// Set to true by Search for flagged rows; Add only uses rows where this is true.
        /// </summary>
        [ColumnAttribute(IsIgnore =true)]
        public bool IsChoose
        {
            get
            {
                return isChoose;
            }

            set
            {
                isChoose = value;
            }
        }

        #region 实现接口

        [ColumnAttribute(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public int CYC
        {
            get;
            set;
        }
        public long TaskId
        {
            get;
            set;
        }

        [ColumnAttribute(IsIgnore = true)]
        public string POINT_NAME { get; set; }
        /// <summary>
        /// Search only reads rows whose value is still -1.
        /// </summary>
        public long SuppleFromId
        {
            get; set;
        } = -1;

        [ColumnAttribute(IsIgnore = true)]
        public string StationName { get; set; }
        #endregion

        /// <summary>
        /// Add copies this into the replacement's Time.
        /// </summary>
        [ColumnAttribute(DbType = "datetime")]
        public DateTime SEARCH_TIME { get; set; } = DateTime.Now;
        private bool isChoose = false;
        public long PointId { get; set; }
        public long StationId { get; set; }
    }
    /// <summary>
    /// 设置原始数据替换的算法
    /// </summary>
    public class SetOrglDReplacementBLL : MsgBroadcaster
    {
        public readonly long TaskId;
        public readonly string Db;
        private int maxCyc;

        /// <summary>
        /// 可以使用的起始周期
        /// </summary>
        public int StartUseFromCyc { get; set; } = 1;
        /// <summary>
        /// 查找的起始周期，只可以选择
        /// </summary>
        public int SearchCyc { get; set; } = 1;
        /// <summary>
        /// 所以有的点
        /// </summary>
        public List<PointRote> AllPoints { get; set; } = new List<PointRote>();
        /// <summary>
        /// Refresh fills this sorted by StartUseFromCyc, and Add appends to the end, so new entries
        /// are not re-sorted.
        /// </summary>
        public ObservableRangeCollection<OriglDataReplace> OriglDataReplaces { get; } = new ObservableRangeCollection<OriglDataReplace>();
        /// <summary>
        /// Rows found by Search, with the flagged rows placed at the top.
        /// </summary>
        public ObservableRangeCollection<OrgldId> OrgldIds { get; } = new ObservableRangeCollection<OrgldId>();

        public int MaxCyc
        {
            get
            {
                return maxCyc;
            }
            set
            {
                maxCyc = value;
                // Raises a change notification so that bound views see the value Refresh sets.
                risPropertyChanged("MaxCyc");
            }
        }
        public int SelectSourcCyc { get; set; } = 1;
        public TMOSDbManager<OrgldId> orldbll;
        private readonly OriglDataReplaceBLL OriglDataReplaceBLL;

        /// <summary>
        /// Sets up the data managers for the given database and loads all points; Search resolves
        /// point and station names against this list.
        /// </summary>
        public SetOrglDReplacementBLL(long taskId, string db)
        {
            TaskId = taskId;
            Db = db;

            var bll = new TMOSDbManager<PointRote>(db)
            {
                MsgBroadCast = risMsgBroadCast
            };
            bll.ListAll(out var points);
            AllPoints.AddRange(points);

            orldbll = new TMOSDbManager<OrgldId>(db)
            {
                MsgBroadCast = risMsgBroadCast
            };

            OriglDataReplaceBLL = new OriglDataReplaceBLL(db)
            {
                MsgBroadCast = risMsgBroadCast
            };
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void Refresh()
        {
            // Reads the largest CYC in the cycle info for this task into max.
            new CycInfoBLL(Db).Max(t => t.CYC, t => t.TaskId == TaskId, out int max);
            MaxCyc = max;

            OriglDataReplaceBLL.List(t => t.TaskId == TaskId, out var replacements);
            // Refresh clears the list first, so calling it twice shows each replacement once.
            OriglDataReplaces.Clear();
            OriglDataReplaces.AddRange(replacements.OrderBy(t => t.StartUseFromCyc));
        }

        /// <summary>
        /// 开始搜寻
        /// </summary>
        public void Search()
        {
            // If the listing fails, the method returns before clearing, so the previous results
            // stay shown.
            if (!orldbll.List(t => t.TaskId == TaskId && t.CYC == SearchCyc && t.SuppleFromId == -1, out List<OrgldId> orldIds))
            {
                return;
            }
            OrgldIds.Clear();
            var replacements = new List<OrgldId>(orldIds.Count / 2);
            foreach (var item in orldIds)
            {
                // Skips a point–station pair that is already kept in either list, so each pair
                // appears once and the first row wins.
                if (OrgldIds.FirstOrDefault(t => t.PointId == item.PointId && t.StationId == item.StationId) != null)
                {
                    continue;
                }
                if (replacements.FirstOrDefault(t => t.PointId == item.PointId && t.StationId == item.StationId) != null)
                {
                    continue;
                }
                //查找点名和测站名
                var sp = AllPoints.FirstOrDefault(t => t.ID == item.PointId);
                var st = AllPoints.FirstOrDefault(t => t.ID == item.StationId);
                if (sp != null)
                {
                    item.POINT_NAME = sp.POINT_NAME;
                }

                if (st != null)
                {
                    item.StationName = st.POINT_NAME;
                }

                // Compares against all rows of the cycle. For example, if point 7 was measured
                // from stations 1 and 2, both of its rows are flagged.
                if (orldIds.FirstOrDefault(t => t.PointId == item.PointId && t.StationId != item.StationId) != null)
                {//说明是在不同测站测得的点
                    replacements.Add(item);
                    continue;
                }
                // Stations and control points that are also set up as stations in this cycle are
                // also flagged.
                if (sp != null && sp.IsStation && orldIds.FirstOrDefault(t => t.StationId == sp.ID) != null)
                {//该点是测站且作为输镜点加入了测站作为输镜点
                    replacements.Add(item);
                    continue;
                }
                if (sp != null && sp.IsControlPoint && orldIds.FirstOrDefault(t => t.StationId == sp.ID) != null)
                {//该点是已知点且作为输镜点加入了测站作为输镜点
                    replacements.Add(item);
                    continue;
                }
                OrgldIds.Add(item);
            }
            // Each row is inserted at index 0 in turn, so flagged rows found as A then B end up
            // shown as B, A at the top.
            foreach (var repl in replacements)
            {
                repl.IsChoose = true;
                OrgldIds.Insert(0, repl);
            }
        }
        /// <summary>
        /// 增加替换
        /// </summary>
        public void Add()
        {
            List<string> msgs = new List<string>(4);
            List<string> errorStationName = new List<string>(4);
            // Chosen rows are grouped by station so that a conflicting station is reported once.
            var rps = OrgldIds.Where(t => t.IsChoose).GroupBy(t => t.StationId);
            foreach (var oneStSelection in rps)
            {
                foreach (var item in oneStSelection)
                {
                    // Checks for a replacement for this station from the same start cycle but a
                    // different source cycle. If there is one, the row is skipped and the station
                    // name is collected once for the message.
                    var repl = OriglDataReplaces.FirstOrDefault(t => t.StartUseFromCyc == StartUseFromCyc &&
                    t.SourceCyc != SearchCyc && t.StationId == oneStSelection.Key);
                    if (repl != null)
                    {//已存在不同点之间的替换
                        if (!errorStationName.Contains(item.StationName))
                        {
                            msgs.Add(FormatHelper.GetFormatString("TheStationDataHaveSetSincePeriodFormat", item.StationName, StartUseFromCyc));
                            errorStationName.Add(item.StationName);
                        }
                        continue;
                    }
                    // An identical point, station and start cycle is skipped silently, so
                    // repeating Add creates no duplicates.
                    if (OriglDataReplaces.FirstOrDefault(t => t.StartUseFromCyc == StartUseFromCyc &&
                t.PointId == item.PointId && t.StationId == item.StationId) != null)
                    {
                        continue;
                    }

                    var replace = new OriglDataReplace()
                    {
                        SourceCyc = item.CYC,
                        StartUseFromCyc = StartUseFromCyc,
                        POINT_NAME = item.POINT_NAME,
                        PointId = item.PointId,
                        StationId = item.StationId,
                        StationName = item.StationName,
                        TaskId = item.TaskId,
                        Time = item.SEARCH_TIME
                    };
                    // The entry is added to the list only when the database insert succeeds.
                    if (OriglDataReplaceBLL.Add(replace))
                    {
                        OriglDataReplaces.Add(replace);
                    }
                }
            }
            // Conflict messages are broadcast as one CRLF-joined text, and only if any station
            // conflicted.
            if (errorStationName.Count > 0)
            {
                risMsgBroadCast(string.Join("\r\n", msgs));
            }
        }


        /// <summary>
        /// 删除选中的替换
        /// </summary>
        /// <param name="origlDataReplaces"></param>
        public void Delete(IEnumerable<OriglDataReplace> origlDataReplaces)
        {
            foreach (var replace in origlDataReplaces)
            {
                // The entry is removed from the list whatever this call returns.
                OriglDataReplaceBLL.Delete(replace);
                OriglDataReplaces.Remove(replace);
            }
        }
    }
}
