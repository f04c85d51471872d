// Stand-in for Kitware ActiViz (Kitware.VTK, not served): the base object with the interactor events. A renderer
// stand-in: objects keep the values set on them; nothing is drawn.
using System;

namespace Kitware.VTK
{
    public class vtkObjectEventArgs : EventArgs
    {
        public vtkObjectEventArgs(vtkObject caller, uint eventId)
        {
            Caller = caller;
            EventId = eventId;
        }

        public vtkObject Caller { get; }
        public uint EventId { get; }
    }

    public class vtkObject : IDisposable
    {
        public delegate void vtkObjectEventHandler(vtkObject sender, vtkObjectEventArgs e);

        public event vtkObjectEventHandler LeftButtonPressEvt;
        public event vtkObjectEventHandler LeftButtonReleaseEvt;
        public event vtkObjectEventHandler RightButtonPressEvt;
        public event vtkObjectEventHandler MouseMoveEvt;
        public event vtkObjectEventHandler MouseWheelForwardEvt;
        public event vtkObjectEventHandler MouseWheelBackwardEvt;

        public bool IsDisposed { get; private set; }

        internal void Raise(string name)
        {
            vtkObjectEventHandler handler;
            switch (name)
            {
                case nameof(LeftButtonPressEvt): handler = LeftButtonPressEvt; break;
                case nameof(LeftButtonReleaseEvt): handler = LeftButtonReleaseEvt; break;
                case nameof(RightButtonPressEvt): handler = RightButtonPressEvt; break;
                case nameof(MouseMoveEvt): handler = MouseMoveEvt; break;
                case nameof(MouseWheelForwardEvt): handler = MouseWheelForwardEvt; break;
                case nameof(MouseWheelBackwardEvt): handler = MouseWheelBackwardEvt; break;
                default: handler = null; break;
            }
            // Raise always passes event id 0, whereas ActiViz events carry the id of the VTK event
            // that fired.
            handler?.Invoke(this, new vtkObjectEventArgs(this, 0));
        }

        public void RemoveAllHandlersForAllEvents()
        {
            LeftButtonPressEvt = null;
            LeftButtonReleaseEvt = null;
            RightButtonPressEvt = null;
            MouseMoveEvt = null;
            MouseWheelForwardEvt = null;
            MouseWheelBackwardEvt = null;
        }

        public void RemoveAllObservers()
        {
            RemoveAllHandlersForAllEvents();
        }

        /// <summary>
        /// Dispose here only sets IsDisposed; the ActiViz object's Dispose releases the native VTK
        /// object it wraps.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
