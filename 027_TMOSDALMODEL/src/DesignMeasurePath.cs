/*
 * Stores a design measuring segment as two point ids plus two design point ids in
 * fmos_designmeasurepath. Point1 and Point2 are not mapped and must be filled from SpId1 and SpId2
 * after loading; all four ids start at -1.
 */
using FreeSql.DataAnnotations;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 设计测段
    /// </summary>
    [Table(Name = "fmos_designmeasurepath")]
    public class DesignMeasurePath : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
     
        public long SpId1 { get; set; } = -1;
        [Column(IsIgnore = true)]
        public ICoordinate  Point1 { get; set; }

        public long SpId2 { get; set; } = -1;
        [Column(IsIgnore = true)]
        public ICoordinate Point2 { get; set; }


        public long DesignSpId1 { get; set; } = -1;


        public long DesignSpId2 { get; set; } = -1;


        public DesignMeasurePath()
        {

        }
    }
}
