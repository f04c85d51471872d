/*
 * Tree node of a grid layout: its child nodes, plus the PlugIn and DesignName strings.
 */
using System.Collections.Generic;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// 网格节点：子网格或一个插件
    /// </summary>
    public interface IGridNode
    {
        List<GridNode> GridNodes { get; set; }

        string PlugIn { get; set; }

        string DesignName { get; set; }
    }
}
