/*
 * Persisted description of a temperature and pressure provider tied to an instrument, with
 * free-form UserData kept in a varchar(1000) column.
 */
using FreeSql.DataAnnotations;
using System;
using TsControlor;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_temppressureprovderinfo")]
    public class TempPressureProviderInfo: BaseTempPressureProviderInfo, IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        public String ProviderName { get; set; } = string.Empty;

        /// <summary>
        /// A numeric instrument key that defaults to -1, unlike the string InstrumentId in CycInfo.
        /// </summary>
        public Int64 InstrumentId { get; set; } = -1;

        [Column(DbType = "varchar(1000)")]
        public String UserData { get; set; } = string.Empty;
    }

 

}
