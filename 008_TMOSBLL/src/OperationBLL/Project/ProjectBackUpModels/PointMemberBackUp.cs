/*
 * Holds a point's team link by PointId and TeamId, with Idex and an importance flag, and copies it
 * into a PointMember.
 */
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class PointMemberBackUp
    {
        public string PointName { get; set; } = "";
        /// <summary>
        /// IsIsImportant is the source of PointMember.IsImportant, and Id is copied to ID.
        /// </summary>
        public bool IsIsImportant { get; set; } = false;
        public long TeamId { get; set; } = -1;
        public long PointId { get; set; } = -1;
        public int Idex { get; set; } = -1;

        public PointMember ToPointMember()
        {
            var p = new PointMember()
            {
                PointId = PointId,
                ID = Id,
                IsImportant = IsIsImportant,
                TeamId = TeamId,
                Idex = Idex,
                POINT_NAME = PointName
            };
            return p;
        }

        public long Id { get; set; }
    }
}
