/*
 * Window that hosts a single DrawCanve, added to its grid at construction.
 */
namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public partial class Frm_OnePicture 
    {
        public DrawCanve DrawCanve { get; } = new DrawCanve();
        public Frm_OnePicture()
        {
            this.InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            grid.Children.Add(this.DrawCanve);
        }
    }
}
