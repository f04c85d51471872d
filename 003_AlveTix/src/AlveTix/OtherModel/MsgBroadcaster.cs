using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace AlveTix.OtherModel
{
    /// <summary>
    /// 消息广播器   
    /// ，所有和原语相关的类，其静态命令最后都是这样广播的XXX_BroadCast
    /// </summary>
    public abstract class MsgBroadcaster : INotifyPropertyChanged
    {
        /// <summary>
        /// WPF的UI线程委托
        /// </summary>
        /// <param name="action"></param>
        protected void AppDispatcher(Action action)
        {
            // Without a WPF application, for example in tests, the action is silently dropped and
            // never runs. Where WPF is absent altogether (Mono) its assembly does not load either.
            try
            {
                wpfDispatcher(action);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void wpfDispatcher(Action action)
        {
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(action);
        }


        #region 声明

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// RaisePropertyChanged的简写
        /// </summary>
        /// <param name="args"></param>
        protected virtual void risPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
        }
        /// <summary>
        /// RaisePropertyChanged的简写
        /// 属性改变通知
        /// </summary> 
        /// <param name="Prop">属性名</param>
        protected virtual void risPropertyChanged([CallerMemberName]string Prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
        }

        /// <summary>
        /// 模式窗口消息广播事件
        /// </summary>
        public Action<string> MessageBoxBroadCastEvent { get; set; }


        /// <summary>
        /// 消息广播事件，广播消息字符串,sender是消息发送者（有可能是自身）
        /// </summary>
        public event Action<string, object> MsgBroadCastEvent;
        /// <summary>
        /// 从对象中广播消息
        /// </summary>
        /// <param name="msg"></param>
        public void risMsgBroadCast(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
                MsgBroadCastEvent?.Invoke(msg, this);
        }
        /// <summary>
        /// 通用结果广播消息
        /// </summary>
        /// <param name="res"></param>
        protected T risMsgBroadCast<T>(T res) where T : QuariLor.CommonExecuteResult
        {
            risMsgBroadCast(res.ErrorMessage);
            return res;
        }
        /// <summary>
        /// 从对象中广播消息
        /// </summary>
        /// <param name="msg"></param>
        protected void risMsgBroadCast(string msg, object sender)
        {
            // The sender argument is ignored; the broadcast always names this object as its
            // source.
            if (!string.IsNullOrEmpty(msg))
                MsgBroadCastEvent?.Invoke(msg, this);

        }

        /// <summary>
        ///显示进度事件
        /// </summary>
        public event Action<int, int, string> DisProcess;
        /// <summary>
        ///显示指定最大值和当前值的进度
        /// </summary>
        protected void risDisProcess(int max, int value, string msg = "")
        {
            DisProcess?.Invoke(max, value, msg);
        }
        /// <summary>
        /// 显示指定最大值和当前值的进度，不带消息
        /// </summary>
        protected void risDisProcess(int max, int value)
        {
            DisProcess?.Invoke(max, value, string.Empty);
        }
        /// <summary>
        /// 显示指定当前值的进度，最大值为默认或之前设置的最大值
        /// </summary>
        protected void risDisProcess(int value)
        {
            // Uses MaxProgressValue and ProgressMsg, which subclasses must set beforehand; the
            // maximum defaults to 10.
            DisProcess?.Invoke(MaxProgressValue, value, ProgressMsg);
        }
        /// <summary>
        /// 最大值 10
        /// </summary>
        protected int MaxProgressValue { get; set; } = 10;
        /// <summary>
        /// 进度消息提示
        /// </summary>
        protected string ProgressMsg { get; set; } = "";
        #endregion
        #region bussiness

        /// <summary>
        /// 更新属性，如果整理与源数据相同，不进行处理，返回false，否则更新，返回true
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        [Description("当property和value相同时，返回false。否则返回true,并触发PropertyChanged")]
        protected bool Set<T>(ref T property, T value, [CallerMemberName] string propertyName = "")
        {
            // The default comparer handles a null on either side, so setting null over null raises
            // nothing and returns false.
            if (EqualityComparer<T>.Default.Equals(property, value))//比较，值有可能是null
                return false;
            property = value;
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        /// <summary>
        /// Treats a null new value as "no change", so callers can skip applying nulls.
        /// </summary>
        protected static bool IsEqualOrNull<T>(T property, T value)
        {
            if (EqualityComparer<T>.Default.Equals(property, value))//比较
                return true;
            if(value==null)
                return true;
            return false;
        }


        /// <summary>
        /// 此方法用于释放资源时调用，释放该类自身的资源，谨慎覆写
        /// </summary>
        protected virtual void dispose()
        {
            // Dropping the handlers lets subscribers be collected and stops any further callbacks.
            PropertyChanged = null;
            MsgBroadCastEvent = null;
            DisProcess = null;

        }
        /// <summary>
        /// 取消所有的绑定事件
        /// </summary>
        public virtual void ClearEventBinding()
        {
            PropertyChanged = null;
            MsgBroadCastEvent = null;
            DisProcess = null;
        }
        #endregion
    }

    /// <summary>
    /// 极简版的单例模式
    /// </summary>
    /// <typeparam name="T">单例类的类型</typeparam>
    public abstract class Singleton<T> where T : class, new()
    {
        #region 声明

        // ReSharper disable once StaticMemberInGenericType
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        /// <summary>
        /// T must still have a public parameterless constructor because of new(), so other
        /// instances can be created besides Instance.
        /// </summary>
        protected Singleton()
        {
        }

        public static T Instance
        {
            get
            {
                // Lazy's default mode is thread-safe, so T is constructed once even when first
                // accessed from several threads.
                return _instance.Value;
            }
        }
        #endregion
        /// <summary>
        /// 返回单例对象
        /// </summary>
        /// <returns></returns>
        public static T GetInstance()
        {
            return _instance.Value;
        }

    }
}
