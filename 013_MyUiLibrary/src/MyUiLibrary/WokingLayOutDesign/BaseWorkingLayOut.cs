/*
 * Base for layout controls: a WPF UserControl carrying a design name whose changes raise an
 * internal event with the old and new name, plus a plug-in name and intro image that subclasses
 * set; Dispose drops all subscribers.
 */
using System;
using System.Drawing;
using System.Windows.Controls;

namespace MyUiLibrary.WokingLayOutDesign
{
    /// <summary>
    /// 各种布局的基础工作内容
    /// </summary>
    public class BaseWorkingLayOut : UserControl, IDisposable
    {
        private string designName;
        public virtual string DesignName
        {
            get { return designName; }
            set
            {
                string old = designName;
                // Assigning the same name raises nothing; the first assignment reports null as the
                // old name.
                if (value!= designName)
                {
                    designName = value;
                    OnDesignNameChange?.Invoke(this,old,value);
                }
            }
        }
        /// <summary>
        /// 插件名称，跳转模式用
        /// </summary>
        public string PlugInName { get; protected set; }
        /// <summary>
        /// 节点名称改变时->(节点, 旧节点名称,新节点名)
        /// </summary>
        internal event Action<BaseWorkingLayOut, string, string> OnDesignNameChange;
        /// <summary>
        /// 工作介绍图片
        /// </summary>
        public Bitmap IntroduceImage { get;protected set; }
        /// <summary>
        /// 释放:移除名称改变事件的订阅
        /// </summary>
        public virtual void Dispose()
        {
            // Nulling the event removes every handler at once; later renames still change the name
            // but notify nobody.
            OnDesignNameChange = null;
        }

    }
}
