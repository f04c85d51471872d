/*
 * A plain data holder for a named point: X and Y coordinates, station, control and public flags, a
 * chosen flag and an Action slot, implementing ICsPoint and IXY with no logic of its own.
 */
using QuariLor;
using System;
using TraverseMxCadEditor;

namespace TMOS_DATA.Frm.SetSection
{
    public class Cspoint : ICsPoint, IXY
    {
        public Cspoint()
        {

        }

        public string POINT_NAME {get;set;}

        public double X {get;set;}

        public double Y { get;set; }

        public  bool IsStation {get;set;}

        public bool IsControlPoint {get;set;}

        public bool IsPublicPoint { get;set;}

        public Action OnPropertyChanged {get;set;}
        public bool IsChoosed { get; set; }
    }
}
