/*
 * Models a layout grid as a tree of nodes. Each node holds child grids or a plug-in name, plus a
 * map of partner names. Every property change raises PropertyChanged and also calls an optional
 * UpdateHandler. RootGrid spreads that handler through the whole tree, and it finds nodes or
 * renames partners by recursive depth-first walks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace AlveTix.OtherModel
{
    [Description("网格，只能由行或列构成，不能同时有行和列")]
    public class GridNode : IGridNode, INotifyPropertyChanged
    {
        [Description("唯一标识")]
        public string Guid { get; set; }

        /// <summary>
        /// Called after every change, even when PropertyChanged has no subscribers.
        /// </summary>
        public Action<GridNode> UpdateHandler { get; set; }
        protected void risPropertyChanged([CallerMemberName]string Prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
            UpdateHandler?.Invoke(this);
        }

        public GridNode()
        {
            // Each new instance gets a fresh identifier.
            Guid = System.Guid.NewGuid().ToString();
        }

        [Description("子网格")]
        public List<GridNode> GridNodes { get; set; } = new List<GridNode>();

        /// <summary>
        /// -1 marks a node that has not been placed in a row yet. The column index uses the same
        /// rule.
        /// </summary>
        private int rowIndex = -1;

        [Description("位于父容器的第几行")]
        public int RowIndex
        {
            get { return rowIndex; }
            set
            {
                if (value != rowIndex)
                {
                    rowIndex = value;
                    risPropertyChanged();
                }
            }
        }

        private int columnIndex = -1;

        [Description("位于父容器的第几列")]
        public int ColumnIndex
        {
            get { return columnIndex; }
            set
            {
                if (value != columnIndex)
                {
                    columnIndex = value;
                    risPropertyChanged();
                }
            }
        }

        private double lenghtScale = 1;
        [Description("行或列宽占的比例")]
        public double LenghtScale
        {
            get { return lenghtScale; }
            set
            {
                if (value != lenghtScale)
                {
                    lenghtScale = value;
                    risPropertyChanged();
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 合作者，key为伙伴插件名称，value为伙伴显示名称
        /// </summary>
        public Dictionary<string, string> Partners { get; set; } = new Dictionary<string, string>(3);

        private string plugIn;

        [Description("如果加入了插件，就去除其他子网络")]
        public string PlugIn
        { get { return plugIn; } set { if (value != plugIn) { if (!string.IsNullOrEmpty(value)) GridNodes.Clear(); else Partners.Clear(); plugIn = value; risPropertyChanged(); } } }

        string designName;
        public string DesignName
        { get { return designName; } set { if (value != designName) { designName = value; risPropertyChanged(); } } }


        /// <summary>
        /// Searches depth-first and removes the first child that Equals the argument. GridNode does
        /// not override Equals, so the comparison is by reference unless a subclass changes it.
        /// Each level visited raises a GridNodes notification, even when nothing was removed there.
        /// </summary>
        public void Remove(IGridNode gridNode)
        {
            for (int i = 0; i < GridNodes.Count; i++)
            {
                GridNode sub = GridNodes[i];

                if (sub.Equals(gridNode))
                {
                    GridNodes.Remove(sub);
                    break;
                }
                else
                    sub.Remove(gridNode);
            }
            risPropertyChanged("GridNodes");
        }

        public void SetPartner(string plugInName, string partnerDesignName)
        {
            if (!Partners.ContainsKey(plugInName))
                Partners.Add(plugInName, partnerDesignName);
            else//如果存在旧值就覆盖
                Partners[plugInName] = partnerDesignName;
        }

        public string GetPartner(string plugInName)
        {
            // Reading an unknown plug-in name adds an empty entry, so this getter changes Partners
            // without raising any notification.
            if (!Partners.ContainsKey(plugInName))
                Partners.Add(plugInName, string.Empty);
            return Partners[plugInName];
        }

        public bool IsHaveContent()
        {
            return GridNodes.Count > 0 || !string.IsNullOrEmpty(PlugIn);
        }

        public void AddChildNode(GridNode childNode)
        {
            // The new child does not receive the parent's UpdateHandler. RootGrid.SetUpdateHandler
            // must run again to include it.
            this.GridNodes.Add(childNode);
            this.risPropertyChanged("GridNodes");
        }
    }

    /// <summary>
    /// 根网格
    /// </summary>
    public class RootGrid : GridNode
    {

        [Description("类型标识")]
        public string TypeSign { get; set; } = null;

        /// <summary>
        /// NaN means no minimum height has been set.
        /// </summary>
        private double minHeight = double.NaN;

        public RootGrid() : base()
        {
        }


        public double MinHeight
        {
            get
            {
                return minHeight;
            }

            set
            {
                // NaN is never equal to itself, so setting NaN again still raises a notification.
                if (value != MinHeight)
                {
                    minHeight = value;
                    this.risPropertyChanged();
                }
            }
        }

        public void SetUpdateHandler(Action<GridNode> updateHandler)
        {
            SetUpdateHandler(this, updateHandler);
        }
        /// <summary>
        /// Gives the same handler to this node and to every node below it.
        /// </summary>
        private void SetUpdateHandler(GridNode gridNode, Action<GridNode> updateHandler)
        {
            gridNode.UpdateHandler = updateHandler;

            foreach (var item in gridNode.GridNodes)
            {
                SetUpdateHandler(item, updateHandler);

            }
        }

        public void UpdatePartnerName(string oldName, string newName)
        {
            updatePartnerName(this, oldName, newName);
        }
        /// <summary>
        /// Rewrites, in every node of the tree, each partner value equal to oldName. The keys are
        /// left unchanged.
        /// </summary>
        private void updatePartnerName(GridNode gridNode, string oldName, string newName)
        {
            for (int i = 0; i < gridNode.Partners.Count; i++)
            {
                if (gridNode.Partners[gridNode.Partners.ElementAt(i).Key] == oldName)
                {
                    gridNode.Partners[gridNode.Partners.ElementAt(i).Key] = newName;
                }
            }
            foreach (var item in gridNode.GridNodes)
            {
                updatePartnerName(item, oldName, newName);
            }
        }

        public GridNode GetGridNode(string designName)
        {
            return getGridNode(this, designName);

        }

        /// <summary>
        /// Checks the parent before its children and returns the first match in depth-first order,
        /// or null when no node matches. A null name matches a node whose DesignName is null.
        /// </summary>
        private GridNode getGridNode(GridNode parent, string designName)
        {
            if (parent.DesignName == designName)
                return parent;
            else
            {
                foreach (var item in parent.GridNodes)
                {
                    var backData = getGridNode(item, designName);
                    if (backData != null)
                        return backData;
                }
                return null;
            }
        }



    }

}
