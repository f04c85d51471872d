using AlveTix;
using System.ComponentModel;
using AlveTix.OtherModel;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Loads, resets and saves the user's own layout for the main view.
    /// </summary>
    public interface ILayOutDesigner
    {
        /// <summary>
        /// 设计之前是否保存过，如果保存过则直接修改设置文件
        /// </summary>
        /// <returns></returns>
        bool IsUpdateUnSavedFile();

        /// <summary>
        /// 载入自定义的布局
        /// </summary>
        /// <param name="rootGrid"></param>

        void LoadLayOut(RootGrid rootGrid);


        /// <summary>
        /// 取消自定义布局
        /// </summary>
        /// <returns></returns>
        [Description("清楚设计面版")]
        RootGrid DesignNew();
    }
}
