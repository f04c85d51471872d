/*
 * Lets a user build a nested WPF layout by splitting cells into two rows or two columns, putting
 * plug-in elements in leaf cells, and dragging cell edges to change their star sizes.
 * gridNodePairs pairs every Grid shown with a GridNode, and gridMain with a RootGrid, so the node
 * tree mirrors the visual tree and holds indices, LenghtScale ratios, plug-in and design names.
 * Context-menu items and the "+" button call the split, remove, reset and plug-in methods, which
 * keep both trees and PlugIns in step. LoadLayOutAsync and DesignNew clear everything and rebuild
 * from a RootGrid. Editing hooks are attached only if IsEnableAddContentToGrid is true when a grid
 * is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace MyUiLibrary
{
    using AlveTix.OtherModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using WokingLayOutDesign;
    /// <summary>
    /// GridLayOut.xaml 的交互逻辑
    /// </summary>
    public partial class GridLayOut : UserControl
    {
        private IGridContentSetter contentDesigner;

        /// <summary>
        /// 设置布局及页面插件的内容设计器
        /// </summary>
        public IGridContentSetter ContentDesigner
        {
            get
            {
                return contentDesigner;
            }
            set
            {
                contentDesigner = value;
                // Assigning the same object as ContentFiller compiles because an
                // IGridContentSetter is also an IAddGridContent. Load uses it to recreate saved
                // plug-ins, while SetContentPlugIn uses ContentDesigner to choose new ones.
                ContentFiller = value;
            }
        }

        /// <summary>
        /// Only Load reads this, to turn a saved node into a plug-in element; when it is null,
        /// saved cells load as empty cells with a "+" button.
        /// </summary>
        [Description("能获取指定的插件")]
        public IAddGridContent ContentFiller
        {
            get;
            set;
        }

        /// <summary>
        /// 如果不允许添加内容就相当于不能改变布局了
        /// </summary>
        [Description("是否允许向Grid中添加内容")]
        public bool IsEnableAddContentToGrid { get; set; } = false;

        /// <summary>
        /// Receives the live PlugIns list itself, not a copy, after resets, splits, plug-in
        /// selection and loading.
        /// </summary>
        public event Action<GridLayOut, List<BaseWorkingLayOut>> OnPlugInListChanged;

        /// <summary>
        /// Maps each Grid in the layout to its node, with gridMain mapped to the RootGrid. Every
        /// path that adds or removes a cell must update this map, or later indexer lookups by Grid
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Grid, GridNode> gridNodePairs = new Dictionary<Grid, GridNode>();

        public RootGrid RootGrid
        {
            get
            {
                // Valid only while gridMain is registered; ClearAll empties the map, and
                // LoadLayOutAsync and DesignNew register gridMain again right after it.
                return (gridNodePairs[gridMain] as RootGrid);
            }
        }

        /// <summary>
        /// Plug-in elements currently placed in cells; RemovePlugIn matches entries by DesignName,
        /// so every entry sharing a name leaves together.
        /// </summary>
        public List<BaseWorkingLayOut> PlugIns { get; } = new List<BaseWorkingLayOut>();

        /// <summary>
        /// Pointer position at the last drag step, in positionRefer's coordinates; null means no
        /// edge drag is running, and the resize methods then do nothing.
        /// </summary>
        private Point? mouseLastPosition = null;

        /// <summary>
        /// Grid whose edge is being dragged; while set, hover colours and cursor changes are
        /// suppressed. The resize methods may replace it with an ancestor.
        /// </summary>
        private Grid editingGrid = null;

        /// <summary>
        /// Fixed reference (gridMain) for drag positions, so offsets taken while the pointer
        /// crosses nested cells share one coordinate frame.
        /// </summary>
        private IInputElement positionRefer;
        /// <summary>
        /// IsEnableAddContentToGrid is still false while the constructor runs, so AddContextMenu
        /// and AddNewButton return at once and gridMain starts without a menu or button; DesignNew
        /// or LoadLayOutAsync add them if the flag has been set by then.
        /// </summary>
        public GridLayOut()
        {
            InitializeComponent();
            gridMain.Background = GridUnEditableBackGround;
            // A RootGrid with a fresh Guid is registered at once, so the RootGrid property works
            // before any layout is loaded.
            gridNodePairs.Add(gridMain, new RootGrid()
            {
                Guid = (Guid.NewGuid().ToString())
            });
            AddContextMenu(gridMain);
            AddNewButton(gridMain);
            positionRefer = gridMain;
            MouseDoubleClick += GridLayOut_MouseDoubleClick;
        }

        /// <summary>
        /// A double click ends any edge drag the same way as releasing the left button.
        /// </summary>
        private void GridLayOut_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Grid_MouseLeftButtonUp(sender, e);
        }

        /// <summary>
        /// Light gray marks empty editable cells, and through GridUnActivateBackGround also cells
        /// the pointer has left.
        /// </summary>
        private static Brush GridEditableBackGround = Brushes.LightGray;

        /// <summary>
        /// Light yellow marks cells that act as containers or have had editing handlers removed.
        /// </summary>
        private static Brush GridUnEditableBackGround = Brushes.LightYellow;

        /// <summary>
        /// Light blue highlights the cell under the pointer.
        /// </summary>
        private static Brush GridActivateBackGround = Brushes.LightBlue;

        private static Brush GridUnActivateBackGround = Brushes.LightGray;

        [Description("获取一个Grid上的右击菜单")]
        private void AddContextMenu(Grid contextMenuGrid)
        {
            // The menu is attached only if editing is allowed when the grid is built; turning the
            // flag on later does not add menus to existing grids.
            if (IsEnableAddContentToGrid == false)
            {
                return;
            }
            var contextMenu = new ContextMenu
            {
                StaysOpen = true
            };

            var menuItemAddRow = new MenuItem()
            {
                Header = "增加行",
                Icon =  "  ",
            };
            // Each handler captures this grid, so the menu always acts on the cell it was built
            // for.
            menuItemAddRow.Click += (s, e) =>
            {
                AddRow(contextMenuGrid);
            };

            var menuItemAddColumn = new MenuItem()
            {
                Header = "增加列"
            };
            menuItemAddColumn.Click += (s, e) =>
            {
                AddColumn(contextMenuGrid);
            };
            contextMenu.Items.Add(menuItemAddRow);
            contextMenu.Items.Add(menuItemAddColumn);

            var menuItemRemoveGrid = new MenuItem()
            {
                Header = "删除"
            };
            menuItemRemoveGrid.Click += (s, e) =>
            {
                RemoveGrid(contextMenuGrid);
            };
            contextMenu.Items.Add(menuItemRemoveGrid);

            var menuItemResetContent = new MenuItem
            {
                Header = "重设内容",
            };
            menuItemResetContent.Click += (s, e) =>
            {
                ResetContent(contextMenuGrid);
            };
            contextMenu.Items.Add(menuItemResetContent);

            var menuItemSetTotalHeight = new MenuItem
            {
                Header = "设置整体布局高"
            };
            // Grows gridMain to the height ContentDesigner reports; nothing happens without a
            // designer.
            menuItemSetTotalHeight.Click += (s, e) =>
            {
                if (ContentDesigner != null)
                {
                    SetMainGridHeight(ContentDesigner.GetTotalHeight());
                }
            };
            contextMenu.Items.Add(menuItemSetTotalHeight);
            contextMenuGrid.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Turns a cell, leaf or container, back into an empty editable cell: its plug-in and those
        /// of all nested grids are dropped, its node loses children and names, and the "+" button
        /// returns.
        /// </summary>
        private void ResetContent(Grid contextMenuGrid)
        {
            var gridNode = gridNodePairs[contextMenuGrid];
            // Uses the design name before it is cleared below, so the matching plug-in leaves
            // PlugIns.
            RemovePlugIn(gridNode.DesignName);
            gridNode.PlugIn = string.Empty;
            gridNode.GridNodes.Clear();
            gridNode.DesignName = string.Empty;
            // Must run before Children.Clear, because RemoveNestedGrids finds nested grids by
            // walking the visual children.
            RemoveNestedGrids(contextMenuGrid);
            OnPlugInListChanged?.Invoke(this, PlugIns);
            contextMenuGrid.Children.Clear();
            contextMenuGrid.RowDefinitions.Clear();
            contextMenuGrid.ColumnDefinitions.Clear();
            AddNewButton(contextMenuGrid);
            SetGridEnable(contextMenuGrid);
        }

        /// <summary>
        /// Removes every plug-in with this design name, not only the first, then hands the name to
        /// RootGrid.UpdatePartnerName with an empty replacement, the same call a rename makes in
        /// Element_OnDesignNameChange.
        /// </summary>
        private void RemovePlugIn(string designName)
        {
            PlugIns.RemoveAll(t => t.DesignName == designName);
            RootGrid.UpdatePartnerName(designName, string.Empty);
        }

        /// <summary>
        /// Removes the plug-ins of every grid nested below the given one, and those grids from the lookup.
        /// </summary>
        private void RemoveNestedGrids(Grid grid)
        {
            // Collects descendant grids at any depth, so plug-ins several levels down go too; the
            // grids stay in the visual tree for the caller to clear.
            List<Grid> grids = new List<Grid>();
            GetDeepestGrids(grid, ref grids);
            foreach (var g in grids)
            {
                RemovePlugIn(gridNodePairs[g].DesignName);
                gridNodePairs.Remove(g);
            }
        }

        /// <summary>
        /// Empties a cell's node and nested entries before AddRow or AddColumn splits it. Visual
        /// children are left for SetGridUnable, which must come after this because
        /// RemoveNestedGrids reads them.
        /// </summary>
        private void ClearCellBeforeSplit(Grid grid)
        {
            GridNode gridNode = gridNodePairs[grid];
            RemoveNestedGrids(grid);
            RemovePlugIn(gridNode.DesignName);
            gridNode.GridNodes.Clear();
            gridNode.DesignName = string.Empty;
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            OnPlugInListChanged?.Invoke(this, PlugIns);
        }

        /// <summary>
        /// Splits a cell into two star rows, each holding a new empty child grid; earlier content
        /// or splits in the cell are discarded first.
        /// </summary>
        private void AddRow(Grid contextMenuGrid)
        {
            ClearCellBeforeSplit(contextMenuGrid);
            SetGridUnable(contextMenuGrid);

            GridNode gridNode = gridNodePairs[contextMenuGrid];

            // Two rows of 1* each give halves; e.g. a 400 px cell gets two 200 px rows until a
            // drag changes the stars.
            for (int i = 0; i < 2; i++)
            {
                var rowDefine = new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star),
                };
                contextMenuGrid.RowDefinitions.Add(rowDefine);

                var newGrid = GetGrid();
                var newGridNode = gridNodePairs[newGrid];
                newGridNode.RowIndex = i;       
                // Copies the row's star value into LenghtScale whenever the child resizes, so a
                // dragged ratio is kept in the node and reapplied by Load.
                newGrid.SizeChanged += (g, se) =>
                {
                    newGridNode.LenghtScale = rowDefine.Height.Value;
                };
                newGrid.SetValue(Grid.RowProperty, i);
                contextMenuGrid.Children.Add(newGrid);

                gridNode.AddChildNode(newGridNode);
                gridNode.PlugIn = string.Empty;
            }
        }

        /// <summary>
        /// Same as AddRow but with two 1* columns; children get ColumnIndex and keep the column's
        /// star width in LenghtScale.
        /// </summary>
        private void AddColumn(Grid contextMenuGrid)
        {
            GridNode gridNode = gridNodePairs[contextMenuGrid];

            ClearCellBeforeSplit(contextMenuGrid);
            SetGridUnable(contextMenuGrid);
            for (int i = 0; i < 2; i++)
            {
                var columnDefine = new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star),
                };
                contextMenuGrid.ColumnDefinitions.Add(columnDefine);

                var newGrid = GetGrid();
                var newGridNode = gridNodePairs[newGrid];
                newGridNode.ColumnIndex = i;
                newGrid.SizeChanged += (g, se) =>
                {
                    newGridNode.LenghtScale = columnDefine.Width.Value;
                };
                newGrid.SetValue(Grid.ColumnProperty, i);
                contextMenuGrid.Children.Add(newGrid);
                gridNode.AddChildNode(newGridNode);
                gridNode.PlugIn = string.Empty;
            }
        }

        /// <summary>
        /// Deletes one cell from its parent split, moves later siblings down one index, and when a
        /// single sibling with at most one grid below it is left, collapses the parent back into an
        /// empty editable cell.
        /// </summary>
        private void RemoveGrid(Grid contextMenuGrid)
        {
            GridNode gridNode = gridNodePairs[contextMenuGrid];
            // This holds for gridMain itself, so the root cell is never removed.
            if (contextMenuGrid.Parent == gridMain.Parent)
            {
                MessageBox.Show("已经是最底层，不能再删了");
                return;
            }

            var fatherGrid = contextMenuGrid.Parent as Grid;
            fatherGrid.Children.Remove(contextMenuGrid);

            gridNodePairs.Remove(contextMenuGrid);
            RemoveNestedGrids(contextMenuGrid);

            gridNodePairs[fatherGrid].Remove(gridNode);

            RemovePlugIn(gridNode.DesignName);

            // A parent with more row than column definitions was split into rows, so the row
            // branch runs; no method here gives one grid both kinds.
            var isColumn = fatherGrid.RowDefinitions.Count > fatherGrid.ColumnDefinitions.Count;
            if (isColumn)
            {
                var gridIndex = (int)contextMenuGrid.GetValue(Grid.RowProperty);
                fatherGrid.RowDefinitions.RemoveAt(gridIndex);

                // Later siblings move down one so indices stay contiguous; e.g. removing row 0 of
                // rows 0 and 1 puts the other cell in row 0, in both the attached property and its
                // node.
                foreach (var ele in fatherGrid.Children)
                {
                    if (ele is Grid child)
                    {
                        var childGridIndex = (int)child.GetValue(Grid.RowProperty);
                        if (childGridIndex > gridIndex)
                        {
                            child.SetValue(Grid.RowProperty, childGridIndex - 1);
                            gridNodePairs[child].RowIndex = childGridIndex - 1;
                        }
                    }
                }

            }
            else
            {
                var gridIndex = (int)contextMenuGrid.GetValue(Grid.ColumnProperty);
                fatherGrid.ColumnDefinitions.RemoveAt(gridIndex);
                foreach (var ele in fatherGrid.Children)
                {
                    if (ele is Grid child)
                    {
                        var childGridIndex = (int)child.GetValue(Grid.ColumnProperty);
                        if (childGridIndex > gridIndex)
                        {
                            child.SetValue(Grid.ColumnProperty, childGridIndex - 1);
                            gridNodePairs[child].ColumnIndex = childGridIndex - 1;
                        }
                    }
                }

            }
            // With one cell left the split is undone: that cell and any grid under it leave the
            // node tree and the map, and its plug-in is removed from PlugIns rather than moved
            // into the parent.
            var grids = GetChildGrids(fatherGrid);
            if (grids.Count == 1)
            {
                List<Grid> childGrid = new List<Grid>();
                GetDeepestGrids(grids[0], ref childGrid);
                if (childGrid.Count <= 1)
                {
                    fatherGrid.Children.Clear();
                    fatherGrid.RowDefinitions.Clear();
                    fatherGrid.ColumnDefinitions.Clear();
                    var fatherNode = gridNodePairs[grids[0]];
                    gridNodePairs[fatherGrid].Remove(fatherNode);

                    RemovePlugIn(fatherNode.DesignName);
                    gridNodePairs.Remove(grids[0]);
                    foreach (var childGridChild in childGrid)
                    {
                        var child = gridNodePairs[childGridChild];
                        fatherNode.Remove(child);
                        RemovePlugIn(child.DesignName);
                        gridNodePairs.Remove(childGridChild);
                    }
                    SetGridEnable(fatherGrid);
                    AddNewButton(fatherGrid);
                }               
            }
        }

        /// <summary>
        /// Only grows: a height below gridMain's current ActualHeight is ignored.
        /// </summary>
        [Description("决定是否加入ScrollViewer")]
        private void SetMainGridHeight(double height)
        {
            if (height < gridMain.ActualHeight)
            {
                return;
            }
            // Content is cleared first because gridMain can have only one logical parent; it then
            // goes into a new ScrollViewer with a 21 px right margin.
            if (gridMain.Parent is ScrollViewer == false)
            {
                Content = null;
                ScrollViewer scroller = new ScrollViewer();
                scroller.Content = gridMain;
                gridMain.Margin = new Thickness(0, 0, 21, 0);
                this.Content = scroller;

            }
            else
            {
                gridMain.Margin = new Thickness(0);
            }
            // The height is also kept as the RootGrid's MinHeight, which LoadLayOutAsync reapplies
            // when it exceeds 200.
            gridMain.Height = height;
            (gridNodePairs[gridMain] as RootGrid).MinHeight = height;
        }

        /// <summary>
        /// Makes a cell a container: its children, including a "+" button or plug-in, are cleared,
        /// hover and drag handlers removed, and an open context menu closed.
        /// </summary>
        [Description("设置Grid不能点击增加插件按钮，不能触发鼠标事件")]
        private void SetGridUnable(Grid contextMenuGrid)
        {
            contextMenuGrid.Children.Clear();
            ClearGridEvent(contextMenuGrid);
            if (contextMenuGrid.ContextMenu != null)
            {
                contextMenuGrid.ContextMenu.IsOpen = false;
            }
            contextMenuGrid.Background = GridUnEditableBackGround;
        }

        /// <summary>
        /// Reads ActualHeight, which is 0 until WPF has laid out gridMain.
        /// </summary>
        public double GetMainGridAcutalHeight
        {
            get
            {
                return this.gridMain.ActualHeight;
            }
        }

        /// <summary>
        /// Returns only direct Grid children, skipping buttons and plug-ins.
        /// </summary>
        [Description("获取子一层的grid个数")]
        private List<Grid> GetChildGrids(Grid grid)
        {
            List<Grid> grids = new List<Grid>();
            foreach (var ele in grid.Children)
            {
                if (ele is Grid)
                {
                    grids.Add(ele as Grid);
                }
            }

            return grids;
        }

        /// <summary>
        /// Adds every descendant Grid, not only the deepest ones, depth first with each grid ahead
        /// of its own children.
        /// </summary>
        [Description("获取所有的grid个数")]
        private void GetDeepestGrids(Grid grid, ref List<Grid> grids)
        {
            foreach (var ele in grid.Children)
            {
                if (ele is Grid)
                {
                    grids.Add(ele as Grid);
                    GetDeepestGrids(ele as Grid, ref grids);
                }
            }

        }

        /// <summary>
        /// Puts a "+" button in the middle of an empty cell; clicking it asks ContentDesigner for a
        /// plug-in for that cell's node.
        /// </summary>
        private void AddNewButton(Grid grid)
        {
            if (IsEnableAddContentToGrid == false)
            {
                return;
            }

            // The node must already be in gridNodePairs, which is why GetGrid registers a grid
            // before calling this.
            GridNode gridNode = gridNodePairs[grid];
            Button centerButton = new Button()
            {
                Content = "+",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,

            };
            centerButton.Click += (s, e) =>
            {
                SetContentPlugIn(grid, gridNode, centerButton);
            };

            centerButton.Width = 100;
            centerButton.Height = 25;
            centerButton.BorderBrush = Brushes.White;
            centerButton.Foreground = Brushes.White;
 
            grid.Children.Add(centerButton);
            gridNode.PlugIn = string.Empty;
        }

        /// <summary>
        /// Replaces the "+" button with the plug-in chosen for this node and stores its names in
        /// the node; a null designer or a null choice leaves the cell as it is.
        /// </summary>
        private void SetContentPlugIn(Grid grid, GridNode gridNode, Button centerButton)
        {
            if (ContentDesigner == null)
            {
                return;
            }
            BaseWorkingLayOut element = ContentDesigner.SelectGridPlugIn(gridNode);
            if (element == null)
            {
                return;
            }
            gridNode.PlugIn = element.PlugInName;
            gridNode.DesignName = element.DesignName;
            element.OnDesignNameChange += Element_OnDesignNameChange;
            grid.Children.Remove(centerButton);
            grid.Children.Add(element);
            PlugIns.Add(element);

            OnPlugInListChanged?.Invoke(this, PlugIns);

            // Called after the element is in the grid, since the forwarded handlers read its
            // parent.
            SetPlugInEvent(element, grid);
        }

        /// <summary>
        /// Passes a plug-in rename on to the RootGrid with both the old and the new design name.
        /// </summary>
        private void Element_OnDesignNameChange(BaseWorkingLayOut arg1, string oldName, string newName)
        {
            (gridNodePairs[gridMain] as RootGrid).UpdatePartnerName(oldName, newName);
        }

        /// <summary>
        /// Creates a child cell with a new Guid node; the node is registered before AddContextMenu
        /// and AddNewButton because AddNewButton looks it up.
        /// </summary>
        private Grid GetGrid()
        {
            var newGrid = new Grid();
            var newGridNode = new GridNode()
            {
                Guid = (Guid.NewGuid().ToString())
            };
            gridNodePairs.Add(newGrid, newGridNode);
            AddContextMenu(newGrid);
            AddNewButton(newGrid);

            // A half-pixel margin leaves a thin gap between neighbouring cells.
            newGrid.Margin = new Thickness(0.5);
            // Hover and drag handlers and the gray background are added only when editing is
            // enabled.
            if (IsEnableAddContentToGrid)
            {
                SetGridEnable(newGrid);
            }
            return newGrid;
        }

        [Description("设置Grid可以点击增加插件按钮，可以触发鼠标事件")]
        private void SetGridEnable(Grid grid)
        {
            SetGridMouseEvent(grid);
            grid.Background = GridEditableBackGround;
        }


        /// <summary>
        /// The background is set by the caller; handlers are attached only when editing is allowed.
        /// </summary>
        private void SetGridMouseEvent(Grid grid)
        {
            if (IsEnableAddContentToGrid)
            {
                grid.MouseEnter += Grid_MouseEnter;
                grid.MouseLeave += Grid_MouseLeave;
                grid.MouseLeftButtonDown += Grid_MouseLeftButtonDown;
                grid.MouseLeftButtonUp += Grid_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Removing a handler that was never attached does nothing, so this can run on any grid.
        /// </summary>
        private void ClearGridEvent(Grid grid)
        {
            grid.MouseEnter -= Grid_MouseEnter;
            grid.MouseLeave -= Grid_MouseLeave;
            grid.MouseLeftButtonDown -= Grid_MouseLeftButtonDown;
            grid.MouseLeftButtonUp -= Grid_MouseLeftButtonUp;
            grid.Background = GridUnEditableBackGround;
        }

        /// <summary>
        /// Ends an edge drag: both move handlers leave gridMain, the cursor resets and the drag
        /// state is cleared; Handled stops parent cells from also handling the release.
        /// </summary>
        [Description("结束调整Grid的大小")]
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            gridMain.MouseMove -= Grid_LifeSizeChanged;
            gridMain.MouseMove -= Grid_BottomSizeChanged;
            gridMain.Cursor = Cursors.Arrow;
            mouseLastPosition = null;
            editingGrid = null;
            e.Handled = true;
        }

        /// <summary>
        /// Starts an edge drag when the press is within 10 px of the cell's left edge, checked
        /// first, or its top edge; any other press ends a drag instead. E.g. a press at (4, 3)
        /// counts as the left edge and resizes columns.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsEnableAddContentToGrid == false)
            {
                return;
            }
            var grid = sender as Grid;
            var postion = e.GetPosition(grid);
            if (Math.Abs(postion.X) <= 10)
            {
                // The start point uses positionRefer so later moves over other cells are measured
                // in the same frame.
                mouseLastPosition = e.GetPosition(positionRefer);
                editingGrid = grid;
                // The move handler sits on gridMain, so the drag continues while the pointer
                // crosses into other cells.
                gridMain.MouseMove += Grid_LifeSizeChanged;
                e.Handled = true;
            }
            else if (Math.Abs(postion.Y) <= 10)
            {
                mouseLastPosition = e.GetPosition(positionRefer);
                editingGrid = grid;
                gridMain.MouseMove += Grid_BottomSizeChanged;
                e.Handled = true;
            }
            else
            {
                Grid_MouseLeftButtonUp(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs on every gridMain mouse move during a left-edge drag.
        /// </summary>
        private void Grid_LifeSizeChanged(object sender, MouseEventArgs e)
        {
            if (IsEnableAddContentToGrid == false)
            {
                return;
            }
            gridLeftSizeChanged(editingGrid, e);
            e.Handled = true;
        }

        /// <summary>
        /// Resizes the column left of the dragged edge. A cell in column 0 has no left neighbour,
        /// so the search climbs to the parent, which also becomes editingGrid for later moves,
        /// until a nonzero column index turns up; at gridMain it stops.
        /// </summary>
        [Description("递归找到最左边的grid进行左右拉伸")]
        private void gridLeftSizeChanged(Grid grid, MouseEventArgs e)
        {
            if (mouseLastPosition != null)
            {
                if (grid == gridMain)
                {
                    return;
                }
                var index = (int)grid.GetValue(Grid.ColumnProperty);
                var patnertGrid = grid.Parent as Grid;


                if (index == 0)
                {
                    editingGrid = patnertGrid;
                    gridLeftSizeChanged(editingGrid, e);
                }
                else
                {
                    var newPostion = e.GetPosition(positionRefer);
                    // The offset is scaled by 1.5 and divided by the left column's actual width,
                    // and its star value is multiplied by 1 minus that fraction. E.g. X from 200
                    // to 180 gives 30; with a 300 px column percent is 0.1 and 1* becomes 0.9*.
                    // Moving right gives a negative percent and widens it.
                    var changeValue = mouseLastPosition.Value.X - newPostion.X;

                    changeValue = changeValue * 1.5;
                    var  percent = changeValue / patnertGrid.ColumnDefinitions[index - 1].ActualWidth;
                    // A fraction above 1 would make the star width negative, so that move is
                    // skipped and the start point kept.
                    if (percent > 1)
                    {
                        return;
                    }
                    var proportion = 1 - percent;
                    var  curWidth = patnertGrid.ColumnDefinitions[index - 1].Width.Value * proportion;

                    patnertGrid.ColumnDefinitions[index - 1].Width = new GridLength(curWidth, GridUnitType.Star);
                    // Each step measures from the previous move, not from the press.
                    mouseLastPosition = newPostion;
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of Grid_LifeSizeChanged, for top-edge drags.
        /// </summary>
        private void Grid_BottomSizeChanged(object sender, MouseEventArgs e)
        {
            if (IsEnableAddContentToGrid == false)
            {
                return;
            }        
            gridBottomSizeChanged(editingGrid, e);
            e.Handled = true;
        }

        /// <summary>
        /// Like gridLeftSizeChanged with rows: climbs while the row index is 0, then scales the row
        /// above the edge. E.g. Y from 100 to 90 gives 15; with a 150 px row above, 1* becomes
        /// 0.9*.
        /// </summary>
        [Description("递归找到最左边的grid进行上下拉伸")]
        private void gridBottomSizeChanged(Grid grid, MouseEventArgs e)
        {
            if (mouseLastPosition != null)
            {
                if (grid == gridMain)
                {
                    return;
                }
                var index = (int)grid.GetValue(Grid.RowProperty);
                var patnertGrid = grid.Parent as Grid;


                if (index == 0)
                {
                    editingGrid = patnertGrid;
                    gridBottomSizeChanged(editingGrid, e);
                }
                else
                {
                    var newPostion = e.GetPosition(positionRefer);
                    var changeValue = mouseLastPosition.Value.Y - newPostion.Y;
                    changeValue = changeValue * 1.5;

                    var percent = changeValue / patnertGrid.RowDefinitions[index - 1].ActualHeight;

                    if (percent > 1)
                    {
                        return;
                    }
                    var proportion = 1 - percent;

                    var curHeight = patnertGrid.RowDefinitions[index - 1].Height.Value * proportion;
                    patnertGrid.RowDefinitions[index - 1].Height = new GridLength(curHeight, GridUnitType.Star);

                    mouseLastPosition = newPostion;
                }
            }
        }

        /// <summary>
        /// During a drag the cell keeps its colour; otherwise it returns to light gray.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (editingGrid != null)
            {
                return;
            }
            if (sender == null)
            {
                return;
            }
            (sender as Grid).Background = GridUnActivateBackGround;
            e.Handled = true;
        }

        /// <summary>
        /// Highlights the entered cell and updates the cursor, unless a drag is in progress.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (editingGrid != null)
            {
                e.Handled = true;
                return;
            }
            var grid = sender as Grid;
            if (IsEnableAddContentToGrid)
            {
                grid.Background = GridActivateBackGround;
            }
            SetGridCursor(grid, e);
            e.Handled = true;
        }



        /// <summary>
        /// Sets gridMain's cursor from where the pointer entered the cell: within 5 px of the left
        /// edge a horizontal resize cursor, within 5 px of the top a vertical one. It is checked
        /// only on enter, with a narrower band than the 10 px Grid_MouseLeftButtonDown accepts.
        /// </summary>
        private void SetGridCursor(Grid childGrid, MouseEventArgs e)
        {
            if (editingGrid != null)
            {
                return;
            }
            if (childGrid == gridMain)
            {
                return;
            }
            var postion = e.GetPosition(childGrid);
            if (Math.Abs(postion.X) <= 5)
            {
                gridMain.Cursor = Cursors.ScrollWE;
            }
            else if (Math.Abs(postion.Y) <= 5)
            {
                gridMain.Cursor = Cursors.ScrollNS;
            }
            else
            {
                gridMain.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Rebuilds the whole layout from a saved RootGrid on the control's dispatcher; the
        /// returned Task completes once that work has run there.
        /// </summary>
        [Description("加载RootGrid，并设置界面")]
        public Task LoadLayOutAsync(RootGrid rootGrid)
        {
            return Dispatcher.BeginInvoke(new Action(() =>
            {
                ClearAll();
                gridNodePairs.Add(gridMain, rootGrid);

                // An empty root gets its "+" button here, since Load adds buttons only to children
                // and to cells whose plug-in it cannot recreate.
                if (((GridNode)rootGrid).IsHaveContent() == false)
                {
                    AddNewButton(gridMain);
                }
                AddContextMenu(gridMain);
                // A stored MinHeight above 200 is reapplied through SetMainGridHeight; NaN or
                // smaller values leave gridMain at automatic height.
                if (double.IsNaN(rootGrid.MinHeight) == false && rootGrid.MinHeight > 200)
                {
                    SetMainGridHeight(rootGrid.MinHeight);
                }
                else
                {
                    gridMain.Height = Double.NaN;
                    gridMain.Margin = new Thickness(0);
                }
                // Load fills PlugIns first, so the event sees the loaded plug-ins.
                Load(rootGrid, gridMain);
                OnPlugInListChanged?.Invoke(this, PlugIns);
                
            })).Task;
        }

        /// <summary>
        /// Starts a blank layout with a new RootGrid and returns it; unlike LoadLayOutAsync it runs
        /// directly, so the caller must be on the control's dispatcher thread.
        /// </summary>
        public RootGrid DesignNew()
        {
            ClearAll();
            var rootGrid = new RootGrid()
            {
                Guid = (Guid.NewGuid().ToString())
            };
            gridNodePairs.Add(gridMain, rootGrid);
            AddNewButton(gridMain);
            AddContextMenu(gridMain);

            return rootGrid;
        }



        public void Dispose()
        {
            ClearAll();             
        }

        /// <summary>
        /// Detaches and disposes each plug-in, empties gridMain, the map and PlugIns, and unwraps a
        /// ScrollViewer added by SetMainGridHeight. gridMain is left unregistered, so its node must
        /// be added again before RootGrid is read.
        /// </summary>
        private void ClearAll()
        {
            foreach (var element in this.PlugIns)
            {
                if (element.Parent != null && element.Parent is Panel)
                {
                    (element.Parent as Panel).Children.Remove(element);
                }
                element.Dispose();
            }

    

            gridMain.Children.Clear();
            gridMain.ColumnDefinitions.Clear();
            gridMain.RowDefinitions.Clear();
            if (gridMain.ContextMenu != null)
            {
                // Only the items are removed; AddContextMenu assigns a new menu later.
                gridMain.ContextMenu.Items.Clear();
            }
            gridNodePairs.Clear();
            PlugIns.Clear();

            // gridMain leaves the ScrollViewer first, as it can have only one logical parent, then
            // becomes the control's content again at automatic height.
            if (gridMain.Parent is ScrollViewer)
            {
                ((ScrollViewer)gridMain.Parent).Content = null;
                Content = null;
                Content = gridMain;
                gridMain.Height = Double.NaN;
                gridMain.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Builds the visual grid for one node and recurses. A node with a plug-in name gets its
        /// element from ContentFiller, or an empty cell with a "+" button when none comes back; a
        /// node with neither plug-in nor children becomes an empty editable cell; otherwise the
        /// cell is a container with one child grid per node.
        /// </summary>
        [Description("递归创建grid")]
        private  void Load(IGridNode parentNode, Grid parent)
        {
     
            List<GridNode> gridNodes = parentNode.GridNodes; 
            if (string.IsNullOrEmpty(parentNode.PlugIn) == false)
            {
                BaseWorkingLayOut element = (ContentFiller != null ? ContentFiller.GetGridPlugIn(parentNode) : null);
                if (element != null)
                {
                    PlugIns.Add(element);
                    // The element takes the node's saved design name, which RemovePlugIn and
                    // rename handling match on.
                    element.DesignName = parentNode.DesignName;
                    element.OnDesignNameChange += Element_OnDesignNameChange;
                    parent.Children.Add(element);
                    SetPlugInEvent(element, parent);
                }
                else
                {
                    SetGridEnable(parent);
                    AddNewButton(parent);
                }
            }
            else if (gridNodes.Count == 0)
            {
                SetGridEnable(parent);
            }
            else
            {
                SetGridUnable(parent);
                var columnDefines = gridNodes.Select(t => t.ColumnIndex).Distinct();
                var rowDefines = gridNodes.Select(t => t.RowIndex).Distinct();

                // Side-by-side children have distinct column indices; e.g. nodes at columns 0 and
                // 1, both in row 0, give 2 > 1 and column definitions. Ties, such as a single
                // child, choose rows.
                var isColunms = columnDefines.Count() > rowDefines.Count();

                // Definitions are appended in list order while each child is placed by its stored
                // index, so sizes line up only when GridNodes is ordered by index.
                foreach (var node in gridNodes)
                {
                    Grid newGrid = new Grid();
                    gridNodePairs.Add(newGrid, node);


                    AddContextMenu(newGrid);
                    if (node.IsHaveContent() == false)
                    {
                        AddNewButton(newGrid);
                    }

                    newGrid.Margin = new Thickness(0.5);
                    parent.Children.Add(newGrid);


                    if (isColunms)
                    {
                        var columnDefine = new ColumnDefinition()
                        {
                            Width = new GridLength(node.LenghtScale, GridUnitType.Star),
                        };
                        parent.ColumnDefinitions.Add(columnDefine);
                        newGrid.SetValue(Grid.ColumnProperty, node.ColumnIndex);
                        // Keeps LenghtScale in step with later drags, as AddColumn does.
                        newGrid.SizeChanged += (s, e) =>
                        {
                            node.LenghtScale = columnDefine.Width.Value;
                        };
                    }
                    else
                    {
                        var rowDefine = new RowDefinition()
                        {
                            Height = new GridLength(node.LenghtScale, GridUnitType.Star),
                        };
                        parent.RowDefinitions.Add(rowDefine);
                        newGrid.SetValue(Grid.RowProperty, node.RowIndex);
                        newGrid.SizeChanged += (s, e) =>
                        {
                            node.LenghtScale = rowDefine.Height.Value;
                        };
                    }
                    Load(node, newGrid);
                }
            }
        }

        /// <summary>
        /// A plug-in covers its cell, so its mouse events go to the cell handlers with the cell as
        /// sender, keeping edge checks in the cell's coordinates; it also shares the cell's context
        /// menu. Must run after the element is added, as the handlers read ele.Parent.
        /// </summary>
        [Description("需要添加到父控件之后再调用")]
        private void SetPlugInEvent(FrameworkElement ele, Grid parent)
        {
            if (IsEnableAddContentToGrid == false)
            {
                return;
            }
            ele.MouseLeftButtonUp += (s, e) =>
            {
                Grid_MouseLeftButtonUp(ele.Parent, e);
            };

            ele.MouseEnter += (s, e) =>
            {
                Grid_MouseEnter(ele.Parent, e);
            };

            ele.MouseLeftButtonDown += (s, e) =>
            {
                Grid_MouseLeftButtonDown(ele.Parent, e);
            };

            ele.MouseLeave += (s, e) =>
            {
                Grid_MouseLeave(ele.Parent, e);
            };

            ele.ContextMenu = parent.ContextMenu;
        }
    }

}
