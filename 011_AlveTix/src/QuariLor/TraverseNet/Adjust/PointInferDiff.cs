/*
 * Records how far two traverse inferences of one point disagree, both overall and for each
 * starting station. The outer IsOverFlow is settable and is not derived from InferDiffs here, so
 * the caller keeps them consistent.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 两期导线推算的坐标差值
    /// </summary>
    [Description("两期导线推算的坐标差值")]
    public class PointInferDiff
    {
        public string PointName { get; set; }
        /// <summary>
        /// 平面差值，dNE1或dNE2最小的那个
        /// </summary>
        [Description("平面差值，dNE1或dNE2最小的那个")]
        public double dNE { get; set; }
        public double dZ { get; set; }
        public double dNEAcc { get; set; }
        public double NE1Acc { get; set; }
        public double NE2Acc { get; set; }
		public bool IsOverFlow{ get; set; }
		public string FirstSt { get; set; }
		/// <summary>
		/// Get-only and created empty. Callers add entries to it but cannot replace it, and the
		/// capacity of 10 is not a limit.
		/// </summary>
		public List<InferDiff> InferDiffs { get; } = new List<InferDiff>(10);
		
		public class InferDiff
		{
			public string StartInferSt { get; set; }
			public double dNE { get; set; }
			public double dZ { get; set; }
			public double line1NEAcc { get; set; }
			public double line2NEAcc { get; set; }
			public double dNEAcc { get; set; }
			/// <summary>
			/// Derived on each read. With dNE 3 and dNEAcc 1, 3 &gt; 2.828 gives true; with dNE 2.8
			/// it gives false. A zero dNEAcc flags every positive dNE.
			/// </summary>
			public  bool IsOverFlow { get => dNE > 2.828 * dNEAcc; }
		}
    }
}
