/*
 * Abstract base for an extra length constraint between two adjustment points. It is stored by
 * point ids, while the point objects themselves are excluded from the table. Subclasses decide
 * which concrete constraint GetConstrain builds. A bound UI is told about a change of constraint
 * type only through NoticUi.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TMOS_DAL.MODEL
{
    public abstract class BaseAppendConstrain : BaseLenghtConstrain, IDentity, INotifyPropertyChanged
    {
        public AppendConstrainType AppendConstrainType { get; set; } = AppendConstrainType.DistanceRestrict;
        public abstract LenghtConstrain GetConstrain();
        [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public long P1Id { get; set; }

        public long P2Id { get; set; }

        /// <summary>
        /// Reads Point1 directly, so it throws while Point1 is unset; only P1Id comes from storage,
        /// and callers must assign the point object before reading the name.
        /// </summary>
        public override string P1Name => Point1.POINT_NAME;

        /// <summary>
        /// Same precondition as P1Name, applied to Point2.
        /// </summary>
        public override string P2Name => Point2.POINT_NAME;

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]

        public IAdjIniPoint Point1 { get; set; }
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]

        public IAdjIniPoint Point2 { get; set; }

        [Description("从什么周期开始使用")]
        public int FromCyc { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;//notice ui
        /// <summary>
        /// Setting AppendConstrainType does not notify anyone by itself, so call this after
        /// changing it for the UI to refresh.
        /// </summary>
        public void NoticUi()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AppendConstrainType)));
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Point1 and Point2 objects with the original.
        /// </summary>
        public virtual BaseAppendConstrain Clone()
        {
            return (BaseAppendConstrain)this.MemberwiseClone();
        }
    }
}
