/*
 * Pairs a point id with its point name.
 */
namespace TMOS_BLL.DataBrowseBLL
{
    public class St
    {
        public long PointId { get; set; }
        public string POINT_NAME { get; set; }
    }
}
