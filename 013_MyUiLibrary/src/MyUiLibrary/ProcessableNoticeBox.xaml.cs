/*
 * A notice strip holding messages, each paired with an action. When collapsed, it shows one
 * message at a time and rotates to the next every two seconds. When expanded, it shows the whole
 * list. Clicking a message, in either view, runs its action and removes it.
 * Notices_CollectionChanged adjusts height and buttons to the notice count on every change. Timer
 * and caller threads reach the UI through Dispatcher.Invoke.
 */
using QuariLor;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyUiLibrary
{
    /// <summary>
    /// ProcessableNoticeBox.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessableNoticeBox : UserControl
    {
        /// <summary>
        /// Every add, remove or clear raises Notices_CollectionChanged, which resizes the control
        /// and sets button visibility.
        /// </summary>
        public ObservableCollection<NoticProc> Notices { get; } = new ObservableCollection<NoticProc>();
        /// <summary>
        /// The rotation period is 2000 ms. Elapsed runs on a pool thread, which is why ShowOne
        /// marshals to the dispatcher.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(2000);
        public int MaxNoticCount { get; set; } = 200;
        /// <summary>
        /// The notice currently in txt_showing; null makes the next rotation start from the first
        /// notice.
        /// </summary>
        private NoticProc showingNotic = null;
        private bool isExpand = false;
        public ProcessableNoticeBox()
        {
            InitializeComponent();
            this.Notices.CollectionChanged += Notices_CollectionChanged;
            this.timer.Elapsed += Timer_Elapsed;
            this.timer.Start();
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.ShowOne();
        }

        private void ShowOne()
        {
            this.Dispatcher.Invoke(() =>
            {
                // While expanded, IsExpand hides txt_showing, so rotation pauses.
                if (this.txt_showing.Visibility != System.Windows.Visibility.Visible) return;
                lock (Notices)
                {
                    if (Notices.Count < 1) return;
                    if (this.showingNotic == null)
                    {
                        this.showingNotic = Notices[0];
                    }
                    else
                    {
                        // IndexOf gives -1 for a notice already removed, so rotation restarts at
                        // index 0. Example: 3 notices with the last one showing gives index 3,
                        // which wraps to 0.
                        int indexNow = Notices.IndexOf(showingNotic);
                        indexNow++;
                        if (indexNow > Notices.Count - 1) indexNow = 0;
                        if (indexNow > Notices.Count - 1) return;
                        this.showingNotic = Notices[indexNow];
                    }
                }
                this.txt_showing.Text = this.showingNotic.Msg;
            });
        }

        private void Notices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // With no notices the control collapses to zero height.
                if (Notices.Count == 0)
                {
                    this.Visibility = Visibility.Collapsed;
                    this.Height = 0;
                }
                else
                {
                    this.Visibility = Visibility.Visible;
                    // A single notice forces the one-line collapsed look even if the strip was
                    // expanded.
                    if (Notices.Count < 2)
                    {
                        this.Height = 21;
                        this.btn_clearAll.Visibility = Visibility.Collapsed;
                        this.btn_ShowAll.Visibility = Visibility.Hidden;
                        this.btn_ShowAll.Text = FormatHelper.GetWord("Expland");
                        this.txt_showing.Visibility = Visibility.Visible;
                        this.list_notic.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.btn_ShowAll.Visibility = Visibility.Visible;
                        // With two or more notices, an expanded strip keeps its 200 height.
                        if (!IsExpand)
                            this.Height = 21;
                    }
                }
                // This line decides the final visibility: the expand button shows only when there
                // is more than one notice.
                this.btn_ShowAll.Visibility = Notices.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            });

        }
        public void AppendNotic(string msg, Action process)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Example: adds continue until the count reaches 201. The next AppendNotic clears
                // everything, then adds, leaving one notice.
                if (Notices.Count > 200) this.Notices.Clear();
                NoticProc nt = new NoticProc() { Msg = msg, Porcess = process };
                this.Notices.Add(nt);
                // The newest notice is shown at once. Because it is last, the next timer tick
                // wraps rotation to index 0.
                this.showingNotic = nt;
                this.txt_showing.Text = this.showingNotic.Msg;
            });
        }
        private void Btn_clearAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clear raises CollectionChanged with a count of zero, which collapses the control.
            this.Notices.Clear();
            this.showingNotic = null;
        }

        /// <summary>
        /// Switches between the 200-high list view with a clear button and the 21-high single-line
        /// view.
        /// </summary>
        public bool IsExpand
        {
            get { return isExpand; }
            set
            {
                this.isExpand = value;

                if (value)
                {
                    this.Height = 200;
                    this.btn_ShowAll.Text = FormatHelper.GetWord("NoExpland");
                    this.txt_showing.Visibility = System.Windows.Visibility.Hidden;
                    this.btn_clearAll.Visibility = System.Windows.Visibility.Visible;
                    this.list_notic.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.Height = 21;
                    this.btn_ShowAll.Text = FormatHelper.GetWord("Expland");
                    this.txt_showing.Visibility = System.Windows.Visibility.Visible;
                    this.btn_clearAll.Visibility = System.Windows.Visibility.Collapsed;
                    this.list_notic.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private void Btn_ShowAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsExpand = !IsExpand;
        }

        private void List_notic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, for example after the
            // selected notice is removed below, so a null item is skipped.
            if (list_notic.SelectedItem == null) return;
            NoticProc np = list_notic.SelectedItem as NoticProc;
            // The action runs before the notice is removed from the list.
            np.Porcess?.Invoke();
            this.Notices.Remove(np);
            if (np == this.showingNotic)
            {
                this.showingNotic = null;
            }
        }

        private void Txt_showing_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.showingNotic == null) return;
            this.showingNotic.Porcess?.Invoke();

            // After removal, ShowOne finds IndexOf = -1 for the removed notice and moves on to the
            // first remaining one.
            this.Notices.Remove(this.showingNotic);
            this.ShowOne();
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public void Test()
        {
            // After a 10 second wait, appends 50 notices one second apart from a pool thread;
            // AppendNotic marshals each add.
            System.Threading.Tasks.Task.Run(() =>
            {
                int i = 0;
                while (i < 50)
                {
                    System.Threading.Thread.Sleep(i == 0 ? 10 * 1000 : 1000);
                    this.AppendNotic("第" + i + "个事件", () =>
                    {
                        MessageBox.Show(i.ToString());
                    });
                    i++;
                }
            });
        }
    }


    /// <summary>
    /// A message paired with the action that runs when the user clicks that message.
    /// </summary>
    public class NoticProc
    {
        public string Msg { get; set; }

        public Action Porcess { get; set; }
    }
}
