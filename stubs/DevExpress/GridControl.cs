// Stand-in for DevExpress.XtraGrid.GridControl (the grid vendor's library is not served): a
// control holding one Windows Forms DataGridView that its GridView works through.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private BaseView mainView;

        internal DataGridView Grid { get; } = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            AutoGenerateColumns = true
        };

        public GridControl()
        {
            Controls.Add(Grid);
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null && value.GridControl != this)
                    value.GridControl = this;
            }
        }

        public object DataSource
        {
            get { return Grid.DataSource; }
            set
            {
                // A grid not yet on a form has no binding context and would make no columns.
                if (Grid.BindingContext == null)
                    Grid.BindingContext = new BindingContext();
                Grid.DataSource = value;
                (mainView as GridView)?.SyncColumns();
            }
        }

        /// <summary>Reads the bound source again.</summary>
        public void RefreshDataSource()
        {
            var source = Grid.DataSource;
            if (source is BindingSource bs)
                bs.ResetBindings(false);
            else if (source != null && BindingContext != null && Grid.BindingContext[source] is CurrencyManager cm)
                cm.Refresh();
            (mainView as GridView)?.SyncColumns();
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
