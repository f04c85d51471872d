/*
 * Declares a section line given by start and end coordinates plus values a and b. It also declares
 * a tree node over a selected point whose displayed name is that point's name.
 */
using QuariLor;
using AlveTix.OtherModel;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 用于表达修理的一个切面
    /// </summary>
    public class EPiSectionLine
    {
        public Coordinate Start { get; set; }
        public Coordinate End { get; set; }
        public double a { get; set; }
        public double b { get; set; }
    }

    public class StationTreeNode : TreeNode<SelectedPoint, StationTreeNode>
    {
        public StationTreeNode(SelectedPoint model) : base(model)
        {
        }

        public string NodeName
        {
            get
            {
                return Model.POINT_NAME;
            }
        }
    }
}
