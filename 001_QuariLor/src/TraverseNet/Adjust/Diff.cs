/*
 * Results of comparing coordinates inferred by traverse in two cycles. StationInferDiffs groups
 * PointInferDiff records per station, and each point holds one InferDiff per starting station.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust {
    [Description("两期导线推算的坐标差值")]
    public class PointInferDiff {
        public string PointName { get; set; }
        [Description("平面差值，dNE1或dNE2最小的那个")]
        public double dNE { get; set; }
        public double dZ { get; set; }
        public double dNEAcc { get; set; }
        public double NE1Acc { get; set; }
        public double NE2Acc { get; set; }
        /// <summary>
        /// Set by callers, unlike InferDiff.IsOverFlow, which is derived from its own values.
        /// </summary>
        public bool IsOverFlow { get; set; }
        public string FirstSt { get; set; }
        /// <summary>
        /// Getter-only and never null; the capacity of 10 only presizes the list and is not a
        /// limit.
        /// </summary>
        public List<InferDiff> InferDiffs { get; } = new List<InferDiff>(10);

        public class InferDiff {
            public string StartInferSt { get; set; }
            public double dNE { get; set; }
            public double dZ { get; set; }
            public double line1NEAcc { get; set; }
            public double line2NEAcc { get; set; }
            public double dNEAcc { get; set; }
            /// <summary>
            /// For example, with dNEAcc 2 the limit is 5.656, so a dNE of 6 counts as overflow.
            /// </summary>
            public bool IsOverFlow => dNE > 2.828 * dNEAcc;
        }
    }

    [Description("按每个测站，两期导线推算的坐标差值")]
    public class StationInferDiffs {
        public string StationName { get; set; }
        public int CpCount { get; set; }
        /// <summary>
        /// Getter-only, so callers add to this list instead of replacing it.
        /// </summary>
        public List<PointInferDiff> PointInferDiffs { get; } = new List<PointInferDiff>();
    }
}
