/*
 * Provides a panel of instrument motion controls that forward button and slider input to a SpnBLL
 * instance. The constructor subscribes to the speed slider and to SpnBLL's messages and property
 * changes. Loaded triggers a refresh so the view starts from the BLL's current state. The light
 * button's colour mirrors SpnBLL.IsLightOn.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TsControlor;
using TsControlor.BLL;

namespace TSUI
{
    /// <summary>
    /// Span.xaml 的交互逻辑
    /// </summary>
    public partial class Span : UserControl
    {
        /// <summary>
        /// The constructor subscribes to the instance created here, so an instance assigned later
        /// receives no event handlers from this control.
        /// </summary>
        public TsControlor.BLL.SpnBLL SpnBLL { get => spnBLL; set => spnBLL = value; }
        private SpnBLL spnBLL = new SpnBLL();
        public Span()
        {
            InitializeComponent();
            Speed.PropertyChanged += Speed_PropertyChanged;
            SpnBLL.MsgBroadCastEvent += SpnBLL_MsgBroadCastEvent;
            SpnBLL.PropertyChanged += SpnBLL_PropertyChanged;
            this.Loaded += Span_Loaded;
        }

        private void SpnBLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(this.SpnBLL.IsLightOn):
                    // Red means on and white means off. The click handler reads the same colours
                    // to decide which way to toggle.
                    if (SpnBLL.IsLightOn)
                        btn_LightOn.Foreground = Brushes.Red;
                    else
                        btn_LightOn.Foreground = Brushes.White;
                    break;
                default:
                    break;
            }
        }

        private void SpnBLL_MsgBroadCastEvent(string msg, object sender)
        {
          in_MessageBox.MessageShow(msg);
        }



        private void Span_Loaded(object sender, RoutedEventArgs e)
        {
            SpnBLL.Refresh();
        }

		private void Speed_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Dispatcher.Invoke runs the read on the UI thread, since the change may be raised
            // from another thread. The cast truncates, so 3.7 becomes 3.
            this.Dispatcher.Invoke(() =>
            {
                SpnBLL.Speed = (int)Speed.Value;
            });
        }

        private void btn_dao_Click(object sender, RoutedEventArgs e)
        {

            SpnBLL.Dao();
        }

        private void btn_LightOn_Click(object sender, RoutedEventArgs e)
        {
            // The current colour is the toggle state, and white turns the light on. The colour is
            // set before the call, and a later IsLightOn change repaints it from the BLL's value.
            if (btn_LightOn.Foreground == Brushes.White)
            {
                btn_LightOn.Foreground = Brushes.Red;
                SpnBLL.LightOn(true);
            }
            else
            {
                btn_LightOn.Foreground = Brushes.White;
                SpnBLL.LightOn(false);
            }
        }

        public Action NotifyAllActionStop { get; set; }
        private void btn_STop_Click(object sender, RoutedEventArgs e)
        {
            SpnBLL.Stop();
            // After stopping the BLL, the host is told so it can stop its own actions. A null
            // delegate means nobody is listening.
            NotifyAllActionStop?.Invoke();
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            SpnBLL.Search();
        }

        private void TS_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This rescales the font resources to the new control size.
            MyUiLibrary.FSizeChanger.ChangeFSize(this.Resources, e);
        }

        private void btn_up_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moving up lasts while the button is held, because releasing it calls Stop.
            SpnBLL.Up();
        }
        private void btn_up_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SpnBLL.Stop();
        }

        private void btn_down_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SpnBLL.Down();
        }

        private void btn_left_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SpnBLL.Left();
        }

        private void btn_right_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SpnBLL.Right();
        }
    }
}
