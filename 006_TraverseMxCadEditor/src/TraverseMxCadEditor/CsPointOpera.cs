/*
 * Defines three kinds of change, the contract for a control point, and a generic operator. The
 * operator builds a point of type T from X and Y and applies ADD, REMOVE or UPDATE to a point or a
 * path.
 */
using QuariLor;
using QuariLor.TraverseNet.AdjustDataSimulator;
using System;

namespace TraverseMxCadEditor
{
    public enum CsPointOpera
    {
        ADD,
        REMOVE,
        UPDATE
    }

    public interface ICsPoint : IXY
    {
        string POINT_NAME { get; set; }
        bool IsStation { get; set; }

        bool IsControlPoint { get; set; } //导线点

        bool IsPublicPoint { get; set; }

        bool IsChoosed { get; set; }

        Action OnPropertyChanged { get; set; }
    }

    public interface ICsPointOperator<T, L> where T : ICsPoint where L : IMeasurePath
    {
        T Initail(double X, double Y);
        /// <summary>
        /// Opera is overloaded on T and L, so the argument's type picks the overload. Each returns
        /// a bool.
        /// </summary>
        bool Opera(T Point, CsPointOpera Opera);
        bool Opera(L Point, CsPointOpera Opera);
    }
}
