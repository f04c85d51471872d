/*
 * Holds a control network point's name, coordinates and role flags, plus an optional change
 * callback.
 */
using QuariLor;
using System;

namespace TraverseMxCadEditor
{
    /// <summary>
    /// 控制网点的基类
    /// </summary>
    public class BaseCsPoint : ICsPoint
    {
        public string POINT_NAME { get; set; }

        public double X { get; set; }
        public double Y { get; set; }

        public bool IsStation
        {
            get;
            set;
        }

        public bool IsControlPoint { get; set; } //导线点
        public bool IsPublicPoint { get; set; }

        public virtual bool IsChoosed { get; set; }
        public Action OnPropertyChanged { get; set; }


        /// <summary>
        /// Property setters never raise the callback, so callers must call this after a change. It
        /// does nothing when no callback is set.
        /// </summary>
        public void OnPropertyChangedEvent()
        {
            if (OnPropertyChanged != null)
            {
                OnPropertyChanged();
            }
        }

    }
}
