/*
 * Persisted traverse limits for a task, built on BaseTraverseRestrict, with a CH count that
 * defaults to 3.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using TsControlor;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_traversesetting")]
    public class TraverseSetting : BaseTraverseRestrict, IDentity
    {
        /// <summary>
        /// ID starts at -1 even though it is an identity key.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; } = -1;

        public Int64 TaskId { get; set; } = -1;

        public int CHCount { get; set; } = 3;
    }
}
