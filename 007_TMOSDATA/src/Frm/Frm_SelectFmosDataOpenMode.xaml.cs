/*
 * Lets the user choose between compatible and complete opening of TMOS data, and picks
 * automatically after a two-second countdown. Each button sets
 * TMOS_BLL.Config.OpenTMOSDataByCompatMode and then calls Enter. The timer calls Enter without
 * setting that flag. Enter runs only once, because the buttons and the timer share one guard flag.
 * It opens MainWindow modally and shuts the application down once MainWindow closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SelectFmosDataOpenMode.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectFmosDataOpenMode : Window
    {
        public Frm_SelectFmosDataOpenMode()
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }

        private void btn_compatible_Click(object sender, RoutedEventArgs e)
        {
            TMOS_BLL.Config.OpenTMOSDataByCompatMode = true;
            Enter();
        }

        private void btn_complete_Click(object sender, RoutedEventArgs e)
        {
            TMOS_BLL.Config.OpenTMOSDataByCompatMode = false;

            Enter();
        }
        /// <summary>
        /// Shared by both buttons and the countdown so that a click racing the timer cannot open a
        /// second MainWindow.
        /// </summary>
        bool isEntered = false;

        void Enter()
        {
            if (isEntered) return;
            isEntered = true;
            // Hidden rather than closed so the window stays alive while the modal MainWindow runs;
            // ShowDialog blocks until MainWindow closes.
            Visibility = Visibility.Hidden;
            MainWindow mainWindow = new MainWindow();
            mainWindow.ShowDialog();
            this.Close();
            if (App.Current != null)
                App.Current.Shutdown();
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so every UI access goes through a Dispatcher. With
        /// tick at 2, the first tick shows "1" and the second reaches 0 and calls Enter.
        /// </summary>
        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            System.Timers.Timer tm = new System.Timers.Timer() { Interval = 1000 };
            tm.Elapsed += (s, ee) =>
            {
                tick--;
                if (tick == 0)
                {
                    Dispatcher.Invoke(Enter);
                }
                else
                {
                    lab_tick.Dispatcher.Invoke(() =>
                    {
                        lab_tick.Text = tick.ToString();
                    });
                    tm.Start();
                }
            };
            tm.Start();
        }
        int tick = 2;
    }
}
