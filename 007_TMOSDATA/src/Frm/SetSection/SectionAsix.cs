/*
 * Pairs a Section with a numeric MxID and a list of block IDs, which starts empty.
 */
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SetSection
{
    public class SectionAsix
    {
        public Section Section { get; set; }

        public long MxID { get; set; }

        public List<long> BlockIDs
        {
            get { return blockIDs; }
            set { blockIDs = value; }
        }
        private List<long> blockIDs = new List<long>();
    }
}
