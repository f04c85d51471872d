/*
 * Makes ReflectorDefine storable in fmos_reflector, using the base ID as identity key and leaving
 * the read-only Description and Alias out of the table.
 */
using FreeSql.DataAnnotations;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_reflector")]
    public class TMOSReflectorDefine:ReflectorDefine,IDentity
    {
       

        [Column(IsIdentity = true, IsPrimary = true)]
        public override long ID { get => base.ID; set => base.ID = value; }

        [Column(IsIgnore =true)]
        public override string Description => base.Description;

        [Column(IsIgnore = true)]
        public override string Alias => base.Alias;


        public TMOSReflectorDefine()
        {

        }

        /// <summary>
        /// Copies only NAME, Prism_Constant, RefressType and PrismType; ID and any other members
        /// keep their defaults.
        /// </summary>
        public TMOSReflectorDefine(ReflectorDefine reflector) :base()
        {
            NAME = reflector.NAME;
            Prism_Constant = reflector.Prism_Constant;
            RefressType = reflector.RefressType;
            PrismType = reflector.PrismType;

        }
    }
}
