/*
 * Manager for Section rows that adds two reads. List blanks null name fields after a successful
 * query. ListSectionsFillPointIds loads one task's sections, then fills each section's PointIds
 * from the point-section table with one query per section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class SectionBLL : TMOSDbManager<Section>
    {
        public SectionBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public SectionBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<Section> list)
        {
            foreach (var item in list)
            {
                item.NAME = item.NAME ?? String.Empty;
                item.beginName = item.beginName ?? String.Empty;
                item.EndName = item.EndName ?? String.Empty;
                item.EDirPointName = item.EDirPointName ?? String.Empty;
            }
        }
        public override bool List(System.Linq.Expressions.Expression<Func<Section, bool>> wherelumbda, out List<Section> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calls base.List rather than the override, so the name fields here may still be null. If
        /// the section query fails or throws, the out list is a new empty list and the result is
        /// false.
        /// </summary>
        public bool ListSectionsFillPointIds(long taskId, out List<Section> sections)
        {
            try
            {
                if (!base.List((t) => t.TaskId == taskId, out sections))
                {
                    sections = new List<Section>();
                    return false;
                }
            }
            catch (Exception ex)
            {
                sections = new List<Section>();
                this.LastException = ex;
                return false;
            }
            // Each lookup matches on TaskId and on a SectionName equal to the section's NAME. The
            // first failed lookup copies its LastException and returns false, and sections handled
            // before it keep the ids already added.
            PointSectionBLL pointSectionBLL = new PointSectionBLL(this.Db);
            foreach (var section in sections)
            {
                if (!pointSectionBLL.Select<long>(s => s.PointId, t => t.TaskId == taskId && t.SectionName == section.NAME, out var pointIds))
                {
                    this.LastException = pointSectionBLL.LastException;
                    return false;
                }
                section.PointIds.AddRange(pointIds);
            }
            return true;
            
        }
    }

}
