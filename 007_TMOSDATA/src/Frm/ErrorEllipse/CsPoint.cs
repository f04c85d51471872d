/*
 * Adapts a StudyPoint to the CAD editor's point interfaces. X and Y read and write the base E and
 * N, so X is east and Y is north. The explicit ICsPoint members pass IsPublicPoint and IsChoosed
 * straight through to the base properties, so both views share one state.
 */
using QuariLor;
using System;
using TMOS_DAL.MODEL;
using TraverseMxCadEditor;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    public class CsPoint : StudyPoint, ICsPoint, IXY
    {
        public new double X
        {
            get => base.E;
            set => base.E = value;
        }

        public new double Y
        {
            get => base.N;
            set => base.N = value;
        }

        public Action OnPropertyChanged { get; set; }

        public CsPoint()
        {
        }

        /// <summary>
        /// A drawing copy of a study point: its ID and coordinates; the caller sets the rest.
        /// </summary>
        public CsPoint(StudyPoint studyPoint)
        {
            ID = studyPoint.ID;
            E = studyPoint.E;
            N = studyPoint.N;
            Z = studyPoint.Z;
        }



        #region 接口实现
        bool ICsPoint.IsPublicPoint
        {
            get => base.IsPublicPoint;
            set => base.IsPublicPoint = value;
        }

        bool ICsPoint.IsChoosed
        {
            get => base.IsChoosed;
            set => base.IsChoosed = value;
        }


        #endregion
    }
}
