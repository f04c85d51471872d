/*
 * Represents a named group of points with a fit type, kept in the table shown. It notifies
 * listeners when FitType or the unmapped selection flag change. It can report a length through
 * VectorTool and the centroid of its members. Both calculations read the StudyPoint attached to
 * each member, so members need their points loaded first.
 */
using System;
using System.Linq;
using QuariLor;
using AlveTix;
using TsControlor;
using FreeSql.DataAnnotations;
using TMOS_DAL.MODEL;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_threedpointgroup")]
    public class ThreeDPointGroup : IDentity, INotifyPropertyChanged
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        private FitType fitType = FitType.None;
        /// <summary>
        /// Raises PropertyChanged only when the new value differs from the current one.
        /// </summary>
        public FitType FitType
        {
            get
            {
                return fitType;
            }
            set
            {
                if (!Equals(fitType, value))
                {
                    fitType = value;
                    risPropertyChanged(nameof(FitType));
                }

            }
        }





        public string Name { get; set; }

        /// <summary>
        /// Get-only and created once per instance, so callers add and remove members rather than
        /// replacing the collection.
        /// </summary>
        public ObservableRangeCollection<ThreeDPointGroupMember> PointMembers { get; } =
                   new ObservableRangeCollection<ThreeDPointGroupMember>();
 
        public event PropertyChangedEventHandler PropertyChanged;
        void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

     
        private bool isChoosed = false;
    
        /// <summary>
        /// 是否勾选此
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get
            {
                return isChoosed;
            }
            // Unlike FitType, this raises PropertyChanged on every assignment, even when the value
            // is unchanged.
            set
            {
                isChoosed = value;
                risPropertyChanged(nameof(IsChoosed));
            }
        }

        /// <summary>
        /// Returns VectorTool.GetMaxDistance computed over the current members.
        /// </summary>
        public double GetLenght()
        {
            return VectorTool.GetMaxDistance(PointMembers);
        }


        /// <summary>
        /// 获取质心坐标
        /// </summary>
        /// <returns></returns>
        public Coordinate GetCenter()
        {
            Coordinate coordinate = new Coordinate();
            // With zero or one member, returns a freshly constructed Coordinate without averaging.
            if (PointMembers.Count <= 1)
            {
                return coordinate;
            }
            // Each axis is the plain average over all members. For example, N values of 10 and 20
            // give 15. A member whose StudyPoint is null throws here.
            coordinate.N = PointMembers.Select(s => s.StudyPoint.N).Average();
            coordinate.E = PointMembers.Select(s => s.StudyPoint.E).Average();
            coordinate.Z = PointMembers.Select(s => s.StudyPoint.Z).Average();
            return coordinate;
        }

     

    }
}
