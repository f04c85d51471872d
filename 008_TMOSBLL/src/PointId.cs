/*
 * Declares several entity classes that all map to the fmos_studypoint table, each exposing a
 * different subset of its columns, plus thin TMOSDbManager subclasses that bind each entity to a
 * database given by name. PointId carries the ID and name, along with two selection flags for UI
 * binding that are excluded from column mapping. PointRote and its subclasses add station and
 * control-point flags, and PointIdCoord carries N, E and Z coordinates.
 */
using System.ComponentModel;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    [FreeSqlEx.SimplifiedTable]
    [FreeSql.DataAnnotations.Table(Name = "fmos_studypoint")]
    public class PointId : IDentity, INotifyPropertyChanged
    {
        public PointId()
        {

        }

        public PointId(StudyPoint sp)
        {
            POINT_NAME = sp.POINT_NAME;
            ID = sp.ID;

        }
        [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public string POINT_NAME { get; set; } = string.Empty;


        #region 创建脱机文件界面 控件使用


        private bool isChoosable = false;


        private bool isChoose = false;


        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public bool IsChoosable
        {
            get => isChoosable;
            set
            {
                isChoosable = value;
                // Raises PropertyChanged on every assignment, even when the value has not changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChoosable)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One shared args instance, carrying only the property name, serves every IsChoosed
        /// notification, so no new object is allocated per set.
        /// </summary>
        static PropertyChangedEventArgs isChoosedProArgs = new PropertyChangedEventArgs(nameof(IsChoosed));


        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get => isChoose;
            set
            {
                isChoose = value;
                PropertyChanged?.Invoke(this, isChoosedProArgs);
            }
        }

        /// <summary>
        /// Lets subclasses raise PropertyChanged for any property name they pass.
        /// </summary>
        protected void risPropertyChanged(string p)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
        }
        #endregion
    }


    [FreeSqlEx.SimplifiedTable]
    [FreeSql.DataAnnotations.Table(Name = "fmos_studypoint")]
    public class PointIdCoord : IDentity, QuariLor.ICoordinate, QuariLor.INE
    {

        public PointIdCoord()
        {

        }

        /// <summary>
        /// X goes to E and Y to N: an XYZ of X=100, Y=200, Z=5 gives N=200, E=100, Z=5, while ID
        /// and POINT_NAME keep their defaults.
        /// </summary>
        public PointIdCoord(QuariLor.XYZ xyz)
        {
            this.N = xyz.Y;
            this.E = xyz.X;
            this.Z = xyz.Z;
        }

        public PointIdCoord(double x, double y, double z)
        {
            this.N = y;
            this.E = x;
            this.Z = z;
        }

        /// <summary>
        /// Only the plane coordinates are set, so Z stays 0.
        /// </summary>
        public PointIdCoord(QuariLor.IXY xyz)
        {
            this.N = xyz.Y;
            this.E = xyz.X;
        }

        [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public string POINT_NAME { get; set; } = string.Empty;

        [QuariLor.Pro(DisplayName = "N(北)")]
        public double N { get; set; }

        [QuariLor.Pro(DisplayName = "E(东)")]
        public double E { get; set; }

        [QuariLor.Pro(DisplayName = "Z(高)")]
        public double Z { get; set; }
    }

    [FreeSqlEx.SimplifiedTable]
    [FreeSql.DataAnnotations.Table(Name = "fmos_studypoint")]
    public class PointRote : PointId
    {
        public bool IsStation { get; set; } = false;

        public bool IsControlPoint { get; set; } = false;

        public bool IsVerControlPoint { get; set; } = false;
    }

    [FreeSqlEx.SimplifiedTable]
    [FreeSql.DataAnnotations.Table(Name = "fmos_studypoint")]
    public class PointNameID : PointRote
    {
        /// <summary>
        /// Returns just the point name, so any list that displays this object shows the name.
        /// </summary>
        public override string ToString()
        {
            return POINT_NAME;
        }
    }

    /// <summary>
    /// INotifyPropertyChanged is satisfied by the PropertyChanged event inherited from PointId.
    /// </summary>
    [FreeSqlEx.SimplifiedTable]
    [FreeSql.DataAnnotations.Table(Name = "fmos_studypoint")]
    public class SelectablePointNameID : PointRote, INotifyPropertyChanged
    {
    }

    /// <summary>
    /// Each of these BLL classes passes its database name straight to TMOSDbManager and adds
    /// nothing else.
    /// </summary>
    public class PointNameIDBLL : TMOSDbManager<PointNameID>
    {
        public PointNameIDBLL(string db) : base(db)
        {

        }
    }

    public class SelectablePointNameIDBLL : TMOSDbManager<SelectablePointNameID>
    {
        public SelectablePointNameIDBLL(string db) : base(db)
        {

        }
    }

    public class SelectedPointBLL : TMOSDbManager<DataBrowseBLL.SelectedPoint>
    {
        public SelectedPointBLL(string db) : base(db)
        {

        }
    }

    public class PointIdBLL : TMOSDbManager<PointId>
    {
        public PointIdBLL(string db) : base(db)
        {
        }
    }

    public class PointIdCoordBLL : TMOSDbManager<PointIdCoord>
    {
        public PointIdCoordBLL(string db) : base((db))
        {

        }
    }
}
