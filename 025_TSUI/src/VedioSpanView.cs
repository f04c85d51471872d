namespace TSUI
{
    using System.Windows;
    using System.Windows.Controls;
    using TsControlor.Manager;

    /// <summary>
    /// 视频调焦控件: the Span pad that turns the instrument, with the crosshair Mask over the
    /// owner window.
    /// </summary>
    public class VedioSpanView : UserControl
    {
        private readonly Window owner;

        private Mask mask;

        public Span Span { get; } = new Span();

        public VedioSpanView(Window owner)
        {
            this.owner = owner;
            this.Content = Span;
        }

        /// <summary>
        /// 当前仪器，交给Span的SpnBLL
        /// </summary>
        public TSComunicationManager Ts
        {
            get => Span.SpnBLL.CSS;
            set => Span.SpnBLL.CSS = value;
        }

        /// <summary>
        /// 每次打开页面时：刷新仪器状态并显示十字丝
        /// </summary>
        public void Initial()
        {
            Span.SpnBLL.Refresh();
            if (mask == null || !mask.IsLoaded)
            {
                mask = new Mask() { Owner = owner };
            }
            mask.Show();
        }
    }
}
