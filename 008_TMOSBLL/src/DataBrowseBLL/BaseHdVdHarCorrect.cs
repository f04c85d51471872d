/*
 * Manages per-task correction entries, each pairing a station with an observed point and carrying
 * HdAppend, VDAppend and HarAppend offsets and a starting cycle. The HdVdHarCorrectBLL constructor
 * loads the task's stored entries. It then builds the station list and the station-to-point pairs
 * from cycle and original-data records, fills in names from the PointNameID table, and reads the
 * task's highest cycle. The base class holds the bindable state: choosing SelectedStation refills
 * StudyPoints from StationPoints. Add, Delete and Import change the database through
 * HdVdHarCorrectionBLL and mirror each change in HdVdHarCorrections.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 观测点
    /// </summary>
    public class StPoint
    {
        /// <summary>
        ///  观测点Id
        /// </summary>
        public long PointId { get; set; }
        /// <summary>
        /// 观测点名称
        /// </summary>
        public string POINT_NAME { get; set; }
        /// <summary>
        /// 全站仪站点名
        /// </summary>
        public string StationName { get; set; }
        /// <summary>
        /// 全站仪站点Id
        /// </summary>
        public long StationId { get; set; }

    }

    /// <summary>
    /// Bindable state for the correction screen; HdVdHarCorrectBLL fills the collections and
    /// performs the edits.
    /// </summary>
    public class BaseHdVdHarCorrectBLL : MsgBroadcaster
    {
        /// <summary>
        /// One entry per distinct PointId found in the task's cycle records; POINT_NAME is filled
        /// in afterwards from the PointNameID table.
        /// </summary>
        public ObservableRangeCollection<St> Stations { get; } = new ObservableRangeCollection<St>();
        public ObservableRangeCollection<StPoint> StudyPoints { get; } = new ObservableRangeCollection<StPoint>();

        /// <summary>
        /// Every station-to-point pair of the task, kept unfiltered; StudyPoints is rebuilt from
        /// it, so a pair must be in this list to become selectable.
        /// </summary>
        public ObservableRangeCollection<StPoint> StationPoints { get; } = new ObservableRangeCollection<StPoint>();

        private St selectedStation;
        public St SelectedStation
        {
            get { return selectedStation; }
            set
            {
                selectedStation = value;
                risPropertyChanged("SelectedStation");
                // A null selection leaves StudyPoints as it was; otherwise the list is replaced by
                // the pairs whose StationId equals the station's PointId, sorted by name, e.g.
                // choosing station 5 keeps only pairs with StationId 5.
                if (value != null)
                {
                    StudyPoints.Clear();
                    StudyPoints.AddRange(StationPoints.Where(s => s.StationId == value.PointId).OrderBy(s => s.POINT_NAME));
                }
            }
        }

        private StPoint selectStudyPoint;
        public StPoint SelectStudyPoint
        {
            get { return selectStudyPoint; }
            set { selectStudyPoint = value; risPropertyChanged("SelectStudyPoint"); }
        }

        /// <summary>
        /// These three offsets are copied into each entry created by Add; Import takes its offsets
        /// from the file instead.
        /// </summary>
        public double HdAppend { get; set; }

        public double VDAppend { get; set; }

        public double HarAppend { get; set; }

        /// <summary>
        /// Add and Delete cast items to HdVdHarCorrection, so every entry placed here needs to be
        /// of that type.
        /// </summary>
        public ObservableRangeCollection<BaseHdVdHarCorrection> HdVdHarCorrections { get; } = new ObservableRangeCollection<BaseHdVdHarCorrection>();

        public BaseHdVdHarCorrection SelectedHdVdHarCorrection { get; set; }
    }

    public class HdVdHarCorrectBLL : BaseHdVdHarCorrectBLL
    {
        public readonly TMOSProject TMOSProject;
        public readonly TMOSTask Task;
        /// <summary>
        /// Persists correction entries in the project database; its messages go to this object's
        /// broadcaster.
        /// </summary>
        private readonly HdVdHarCorrectionBLL HdVdHarCorrectionBLL;
        /// <summary>
        /// 从周期开始修正
        /// </summary>
        public int StartUseFromCyc { get; set; } = 1;
        /// <summary>
        /// 最大周期
        /// </summary>
        public int MaxCyc { get; set; } = 0;

        /// <summary>
        /// 观测点
        /// </summary>
        private List<PointNameID> PointNameIds { get; } = new List<PointNameID>();

        /// <summary>
        /// The steps run in order so that Stations and StationPoints exist before names are filled
        /// in from the PointNameID list.
        /// </summary>
        public HdVdHarCorrectBLL(TMOSProject TMOSProject, TMOSTask task)
        {
            this.TMOSProject = TMOSProject;
            this.Task = task;
            HdVdHarCorrectionBLL = new HdVdHarCorrectionBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };

            //给了修正值的点
            long taskId = Task.ID;
            // If the query fails, the list simply starts empty.
            if (HdVdHarCorrectionBLL.List(s => s.TaskId == taskId, out List<HdVdHarCorrection> hdVdHarCorrections))
            {
                HdVdHarCorrections.AddRange(hdVdHarCorrections);
            }
            var cycInfoBLL = new CycInfoBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // The distinct PointIds in the task's cycle records are taken as the station ids.
            cycInfoBLL.SelectDistinct(t => t.PointId, s => s.TaskId == taskId, out List<long> PointIds);
            var originDataBLL = new OriginalDataBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            foreach (var st in PointIds)
            {
                Stations.Add(new St() { PointId = st });
                // For each station, the distinct point ids recorded against it in the original
                // data become its selectable points.
                originDataBLL.SelectDistinct(t => t.PointId, s => s.TaskId == taskId && s.StationId == st, out List<long> points);
                foreach (var p in points)
                {
                    StationPoints.Add(new StPoint() { StationId = st, PointId = p });
                }
            }

            var pmDbmanager = new TMOSDbManager<PointNameID>(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            pmDbmanager.ListAll(out List<PointNameID> pointMembers);
            PointNameIds.AddRange(pointMembers);

            foreach (var st in Stations)
            {
                var point = pointMembers.Find(s => s.ID == st.PointId);
                if (point != null)
                {
                    st.POINT_NAME = point.POINT_NAME;
                }
            }
            foreach (var st in StationPoints)
            {
                var point = pointMembers.Find(s => s.ID == st.PointId);
                if (point != null)
                {
                    st.POINT_NAME = point.POINT_NAME;
                }
                // Stations are named from the same PointNameID table, so the station id is looked
                // up there too.
                point = pointMembers.Find(s => s.ID == st.StationId);
                if (point != null)
                {
                    st.StationName = point.POINT_NAME;
                }
            }

            var bll = new CycInfoBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // MaxCyc stays 0 when the maximum query fails.
            if (bll.Max(t => t.CYC, t => t.TaskId == taskId, out int maxcyc))
            {
                MaxCyc = maxcyc;

            }
        }


        /// <summary>
        /// 添加一项
        /// </summary>
        public void Add()
        {
            if (SelectedStation == null)
            {
                return;
            }
            if (SelectStudyPoint == null)
            {
                return;
            }
            // A station cannot be corrected against itself.
            if (SelectedStation.PointId == SelectStudyPoint.PointId)
            {
                return;
            }
            // At most one entry per station and point id pair; a second Add for the same pair is
            // ignored even if its offsets differ.
            if (HdVdHarCorrections.FirstOrDefault(s => ((HdVdHarCorrection)s).StationId == SelectedStation.PointId && ((HdVdHarCorrection)s).PointId == SelectStudyPoint.PointId) != null)
            {
                return;
            }
            HdVdHarCorrection corr = new HdVdHarCorrection()
            {
                StationId = SelectedStation.PointId,
                StationName = SelectedStation.POINT_NAME,
                PointId = SelectStudyPoint.PointId,
                POINT_NAME = SelectStudyPoint.POINT_NAME,
                TaskId = Task.ID,
                HarAppend = HarAppend,
                VDAppend = VDAppend,
                HdAppend = HdAppend,
                FromCyc = StartUseFromCyc
            };
            // The entry joins the list only after the database insert reports success, keeping the
            // list in step with stored rows.
            if (HdVdHarCorrectionBLL.Add(corr))
            {
                HdVdHarCorrections.Add(corr);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            if (SelectedHdVdHarCorrection == null)
            {
                return;
            }
            HdVdHarCorrectionBLL.Delete((HdVdHarCorrection)SelectedHdVdHarCorrection);
            HdVdHarCorrections.Remove(SelectedHdVdHarCorrection);
        }

        /// <summary>
        /// 导入
        /// </summary>
        public void Import(string fileName)
        {
            // RemoveEmptyEntries drops blank lines, including the empty piece between CR and LF.
            var lines = System.IO.File.ReadAllText(fileName).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                // Columns are station name, an ignored column, point name, HdAppend, VDAppend,
                // HarAppend and an optional start cycle; e.g. "S1,x,P7,0.001,-0.002,0.5,3" gives
                // station S1, point P7, offsets 0.001, -0.002 and 0.5, and FromCyc 3. Lines with
                // fewer than six fields are skipped.
                var dats = line.Split(new char[] { ',' });
                if (dats.Length < 6)
                {
                    continue;
                }
                // The invariant culture makes a dot the decimal separator whatever the machine
                // settings; one unparsable offset skips the whole line.
                if (!double.TryParse(dats[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double hd)
                    || !double.TryParse(dats[4], NumberStyles.Float, CultureInfo.InvariantCulture, out double vd)
                    || !double.TryParse(dats[5], NumberStyles.Float, CultureInfo.InvariantCulture, out double har))
                {
                    continue;
                }
                HdVdHarCorrection newone = new HdVdHarCorrection()
                {
                    StationName = dats[0],
                    POINT_NAME = dats[2],
                    HdAppend = hd,
                    VDAppend = vd,
                    HarAppend = har,
                    TaskId = Task.ID,
                };

                // A missing or non-integer seventh column leaves FromCyc at the entry's default;
                // StartUseFromCyc is not applied here.
                if (dats.Length > 6 && int.TryParse(dats[6], out int cyc))
                {
                    newone.FromCyc = cyc;
                }

                // Each name resolves to the first PointNameID with exactly that name; a line whose
                // station or point name is unknown is skipped.
                var point = PointNameIds.FirstOrDefault(t => t.POINT_NAME == newone.POINT_NAME);
                var station = PointNameIds.FirstOrDefault(t => t.POINT_NAME == newone.StationName);
                if (point == null || station == null)
                {
                    continue;
                }
                newone.PointId = point.ID;
                newone.StationId = station.ID;
                // Duplicates are detected by station and point names, not ids, against stored
                // entries and lines already imported from this file.
                if (HdVdHarCorrections.FirstOrDefault(t => t.StationName == newone.StationName && t.POINT_NAME == newone.POINT_NAME) != null) { continue; }

                if (HdVdHarCorrectionBLL.Add(newone))
                {
                    HdVdHarCorrections.Add(newone);
                }
            }
        }
    }
}
