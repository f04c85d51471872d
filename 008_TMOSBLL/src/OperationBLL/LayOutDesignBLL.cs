/*
 * Manages named screen-layout designs saved as JSON files in a LayOut folder under the current
 * working directory. The static constructor loads every readable design once into a collection
 * shared by all instances. LayOutDesignBLL ties the selected design to an ILayOutDesigner: before
 * it switches or creates a design, it offers to save unsaved changes, then loads the chosen design
 * and takes its station type. RootGridF wraps a RootGrid, marks itself unsaved whenever the grid
 * reports an update, and writes itself back to its file. ChSaveAsBLL registers two report
 * exporters with its base class.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using TMOS_BLL.OperationBLL;

namespace TMOS_BLL.OperationBLL
{
    public class LayOutDesignBLL : AlveTix.OtherModel.MsgBroadcaster
    {
        public LayOutDesignBLL(ILayOutDesigner layOutDesigner)
        {
            LayOutDesigner = layOutDesigner;
        }
        readonly ILayOutDesigner LayOutDesigner;

        const string FileEx = "json";
        public static ObservableCollection<RootGridF> LAYOUTS { get; } = new ObservableCollection<RootGridF>();
        static readonly string LayOutDir;
        /// <summary>
        /// This runs once per process, before first use. Later changes to the folder are not picked
        /// up, except for designs added through NewRootGridF.
        /// </summary>
        static LayOutDesignBLL()
        {
            LayOutDir = Environment.CurrentDirectory + "\\LayOut";
            if (!Directory.Exists(LayOutDir))
            {
                Directory.CreateDirectory(LayOutDir);
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            foreach (var item in Directory.GetFiles(LayOutDir))
            {
                // EndsWith is case-sensitive here, so a file ending in ".JSON" is skipped.
                if (!item.EndsWith("." + FileEx)) continue;
                AlveTix.OtherModel.RootGrid root = null;
                try
                {
                    root = serializer.Deserialize<AlveTix.OtherModel.RootGrid>(File.ReadAllText(item));
                }
                catch
                {
                    // Files that fail to read or parse are skipped silently, so one corrupt file
                    // does not stop the rest from loading.
                    continue;
                }
                if (root == null) continue;
                LAYOUTS.Add(new RootGridF(root) { Name = Path.GetFileNameWithoutExtension(item), FileName = item });
                if (string.IsNullOrEmpty(root.Guid))
                {
                    // The generated Guid is set only in memory. It reaches disk only when that
                    // layout is next saved.
                    root.Guid = Guid.NewGuid().ToString();
                }
            }
        }
        /// <summary>
        /// Every instance exposes the same static LAYOUTS collection, so additions made through one
        /// are seen by all.
        /// </summary>
        public ObservableCollection<RootGridF> RootGridFs => LAYOUTS;

        private int layOutType = 0;
        /// <summary>
        /// 工作界面的类型，分为单站和多站
        /// </summary>
        [System.ComponentModel.Description("工作界面的类型，分为单站和多站")]
        public int LayOutType { get => layOutType; set { layOutType = value; risPropertyChanged(); } }

        private RootGridF selectedRootGridF;
        public RootGridF SelectedRootGridF
        {
            get => selectedRootGridF; set
            {
                // Assigning null clears the selection without prompting or loading anything into
                // the designer.
                if (value != null)
                {
                    // The previous layout is saved only when it has unsaved changes and the
                    // designer's IsUpdateUnSavedFile returns true. Otherwise its changes stay in
                    // memory unsaved.
                    if (selectedRootGridF != null && !selectedRootGridF.IsSaveChanged && LayOutDesigner.IsUpdateUnSavedFile())
                    {
                        selectedRootGridF.SaveLayout();
                    }
                    // A TypeSign that does not parse as an integer leaves LayOutType as it was.
                    if (int.TryParse(value.RootGrid.TypeSign, out int type))
                    {
                        LayOutType = type;
                    }
                    LayOutDesigner.LoadLayOut(value.RootGrid);

                }
                selectedRootGridF = value; risPropertyChanged();
            }
        }
        /// <summary>
        /// 新的方案的名称
        /// </summary>
        public string NewName { get; set; }

        /// <summary>
        /// 建一个新的窗体
        /// </summary>
        public void NewRootGridF()
        {
            // The unsaved-changes check runs before the name is validated, so it happens even when
            // creation is then rejected.
            if (SelectedRootGridF != null && !SelectedRootGridF.IsSaveChanged && LayOutDesigner.IsUpdateUnSavedFile())
            {
                SelectedRootGridF.SaveLayout();
            }
            if (string.IsNullOrEmpty(NewName))
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("MustInputAName"));
                return;
            }
            // Names are compared ignoring letter case, so names that differ only in letter case
            // count as the same here.
            if (RootGridFs.FirstOrDefault(t => string.Equals(t.Name, NewName, StringComparison.OrdinalIgnoreCase)) != null)
            {
                risMsgBroadCast(QuariLor.FormatHelper.GetWord("CannotUseThisName"));
                return;
            }
            var root = LayOutDesigner.DesignNew();
            root.TypeSign = LayOutType.ToString();
            RootGridF r = new RootGridF(root) { FileName = LayOutDir + "\\" + NewName + "." + FileEx, Name = NewName };
            // The design is listed and selected only after it is written to disk. Selecting it
            // through the property loads it into the designer.
            if (r.SaveLayout())
            {
                RootGridFs.Add(r);
                SelectedRootGridF = r;
            }
        }
        public bool SaveSelectedLayout()
        {
            if (SelectedRootGridF == null)
                return false;
            return SelectedRootGridF.SaveLayout();
        }

    }
    public class RootGridF
    {
        public readonly AlveTix.OtherModel.RootGrid RootGrid;
        public string Name
        {
            get;
            set;
        }
        public string FileName
        {
            get;
            set;
        }
        private static JavaScriptSerializer js = new JavaScriptSerializer();
        public Action<RootGridF> RootGridUpdateHandler
        {
            get; set;
        }
        public RootGridF(AlveTix.OtherModel.RootGrid rootGrid)
        {
            RootGrid = rootGrid;
            // The handler is hooked in the constructor, so any node update after wrapping clears
            // IsSaveChanged and notifies RootGridUpdateHandler.
            rootGrid.SetUpdateHandler(OnGridNodeUpdate);
        }
        /// <summary>
        /// true means the in-memory grid matches the file. It starts true because wrapped grids
        /// come fresh from disk or are saved right after creation.
        /// </summary>
        public bool IsSaveChanged { get; set; } = true;
        private void OnGridNodeUpdate(AlveTix.OtherModel.GridNode rootGrid)
        {
            IsSaveChanged=false;
            RootGridUpdateHandler?.Invoke(this);
        }

        public string Introduce
        {
            get
            {
                // Only a TypeSign of exactly "1" gives the multi-station label. Any other value,
                // null included, counts as single-station.
                string viewKind = RootGrid.TypeSign == "1" ? QuariLor.FormatHelper.GetWord("MultStView") : QuariLor.FormatHelper.GetWord("SingleStationView");
                return Name + "(" + viewKind + ")";
            }
        }
        /// <summary>
        /// 保存布局
        /// </summary>
        public bool SaveLayout()
        {

            var n = RootGrid;
            // The update handler is detached while the grid is serialized, and it is reattached
            // only after the write succeeds.
            n.SetUpdateHandler(null);
            try
            {
                var layoutJson = js.Serialize(n);
                File.WriteAllText(FileName, layoutJson);
            }
            catch (Exception)
            {
                return false;
            }
            this.IsSaveChanged = true;
            n.SetUpdateHandler(OnGridNodeUpdate);
            // Listeners are notified on a successful save so they can react to the cleared unsaved
            // flag.
            RootGridUpdateHandler?.Invoke(this);
            return true;
        }
    }


    public class ChSaveAsBLL: BaseSaveAsBLL
    {
        public ChSaveAsBLL(IStudyPointProvider spProvider) : base(spProvider)
        {
            // The exporters are offered in the order they are added here.
            AllSaveAs.Add(new TMOS_BLL.ExcelReport.SaveAsChReport());
            AllSaveAs.Add(new TMOS_BLL.ExcelReport.ChExcel());


        }

    }
}
