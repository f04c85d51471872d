/*
 * Settings view for the Privonia platform that keeps the PrivoniaShuikuDaba it was built for and
 * tracks whether it is loaded. The Controller setter raises PropertyChanged so bindings on it
 * refresh, and isStoped becomes true on Unloaded and false again on Loaded.
 */
using AlveTix.OtherModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using TMOS_BLL.OperationBLL;

namespace FTcpUpLoad.Privonia
{
    /// <summary>
    /// PrivoniaArgsView.xaml 的交互逻辑
    /// </summary>
    public partial class PrivoniaArgsView : UserControl, TMOS_BLL.UpLoadToPlatFrom.ISetArgsView, INotifyPropertyChanged
    {
        private SetPlatformInfoBLL controller;
        public SetPlatformInfoBLL Controller { get => controller; set { controller = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Controller")); } }
        public event PropertyChangedEventHandler PropertyChanged;

        public PrivoniaShuikuDaba PrivoniaShuikuDaba { get; set; }

        /// <summary>
        /// Starts false; an unload followed by a reload leaves it false again.
        /// </summary>
        private bool isStoped = false;

        public PrivoniaArgsView(PrivoniaShuikuDaba privoniaShuikuDaba)
        {
            PrivoniaShuikuDaba = privoniaShuikuDaba;
            InitializeComponent();
            Unloaded += PrivoniaArgsView_Unloaded;
            Loaded += PrivoniaArgsView_Loaded;
        }

        private void PrivoniaArgsView_Loaded(object sender, RoutedEventArgs e)
        {
            isStoped = false;
        }

        private void PrivoniaArgsView_Unloaded(object sender, RoutedEventArgs e)
        {
            isStoped = true;
        }
    }
}
