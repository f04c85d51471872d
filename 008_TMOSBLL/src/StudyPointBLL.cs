/*
 * Manager for StudyPoint rows. It blanks eleven null text fields on successful List calls and
 * overrides Add so that a new point is not stored under a POINT_NAME already present.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class StudyPointBLL : TMOSDbManager<StudyPoint>
    {
        public StudyPointBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public StudyPointBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<StudyPoint> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? String.Empty;
                item.orglHar = item.orglHar ?? String.Empty;
                item.orglVar = item.orglVar ?? String.Empty;  
                item.StationName = item.StationName ?? String.Empty;
                item.ResectionRecordId = item.ResectionRecordId ?? String.Empty;
                item.BACKSIGNT_NAME = item.BACKSIGNT_NAME ?? String.Empty;
                item.BACKSIGNT_ANGLE = item.BACKSIGNT_ANGLE ?? String.Empty;
                item.Instrument_Name = item.Instrument_Name ?? String.Empty;
                item.REMARK = item.REMARK ?? String.Empty;
                item.ReflectorName = item.ReflectorName ?? String.Empty;
                item.Mileage = item.Mileage ?? String.Empty;
            }
        }
        /// <summary>
        /// Only a successful query gets the null-to-empty pass.
        /// </summary>
        public override bool List(System.Linq.Expressions.Expression<Func<StudyPoint, bool>> wherelumbda, out List<StudyPoint> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends '#' to POINT_NAME until no stored row has that name, then inserts. For example,
        /// if P1 and P1# both exist, the point is stored as P1##. The caller's model is renamed in
        /// place, and the loop also stops when Exists itself reports failure. Any exception is kept
        /// in LastException and the method returns false.
        /// </summary>
        public override bool Add(StudyPoint model)
        {
            try
            {
                while (base.Exists(p => p.POINT_NAME==model.POINT_NAME, out bool result)&&result)
                {
                    model.POINT_NAME = model.POINT_NAME + "#";
                }
                return base.Add(model);
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }
    }
}
