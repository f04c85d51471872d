using System.Windows;

namespace VELVIVIK.Page.Map
{
    /// <summary>
    /// 地图命令：ScreenMap.ExecuteCmd cancels the running command, then calls Do of the new one
    /// and hands it the mouse input.
    /// </summary>
    public interface ICommand
    {
        void Do();
        void Cancel();
        void UnDo();
        void OnMouseClick(Point mousePosition);
        void OnMouseUp(Point mousePosition);
        void OnMouseMove(Point mousePosition);
        void OnMouseWheel(Point mousePosition, double delta);
        void OnMouseLeave();
    }

    /// <summary>
    /// 点符号形状
    /// </summary>
    public enum ShapeType
    {
        Circle,
        Triangle,
        Rectangle,
        Cell,
        Cross,
        Stand,
    }

    /// <summary>
    /// 地图光标
    /// </summary>
    public static class ScreenMapCursors
    {
        /// <summary>
        /// 拾取位置
        /// </summary>
        public static System.Windows.Input.Cursor GetPosCursor => System.Windows.Input.Cursors.Cross;
    }

    /// <summary>
    /// 地图插件按钮：a glyph of an icon font (FontFamily, resolved against BaseUri) that runs
    /// Click.
    /// </summary>
    public class PlugIn
    {
        public PlugIn(string fontFamily, string glyph, System.Action click, string baseUri = null)
        {
            FontFamily = fontFamily;
            Glyph = glyph;
            Click = click;
            BaseUri = baseUri;
        }

        public string FontFamily { get; }
        public string Glyph { get; }
        public System.Action Click { get; }
        public string BaseUri { get; }
    }
}
