/*
 * Shows nested progress bars in a window, with one tree branch for each path of keys. Callers on
 * any thread pass a ProgressDescription whose Events array names the path from the top level down
 * to the target bar. DisplayProcess moves the work to the UI thread, finds or creates a Grid for
 * each key under `tree`, and updates the MyProgressBar that is the first child of the last Grid.
 * When a bar is cancelled, its top-level branch moves to the front. With AutoHide set, finished
 * top-level branches are pruned except the last one. treeLocker guards the top-level child list.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MyUiLibrary
{
    /// <summary>
    /// Frm_DisplayProgress.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_DisplayProgress : Window, INotifyPropertyChanged
    {
        #region 属性
        bool isEnablePause = false;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setting this raises PropertyChanged and shows or collapses btn_pause. What a pause does
        /// is left to the CallPause delegate.
        /// </summary>
        public bool IsEnablePause
        {
            get { return isEnablePause; }
            set
            {
                isEnablePause = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnablePause)));
                btn_pause.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Static, so this setting is shared by every window instance, but each window prunes its
        /// own tree only when its setter or its top-level updates run.
        /// </summary>
        static bool autoHide;
        public bool AutoHide
        {
            get { return autoHide; }
            set
            {
                autoHide = value;
                // Turning this on prunes at once. Turning it off does not bring back nodes that
                // were already removed.
                if (value)
                {
                    RemoveFinishNodeExceptLast();
                }
            }
        }
        #endregion

        #region 字段
        object treeLocker = new object();
        #endregion

        #region 构造函数
        public Frm_DisplayProgress()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Removes every finished top-level branch except the child that was last when the walk
        /// began. For example, children A(done), B(running), C(done) leave B and C. Each child must
        /// be a Grid whose first child is a MyProgressBar, which is how DisplayProcess builds them.
        /// </summary>
        private void RemoveFinishNodeExceptLast()
        {
            lock (treeLocker)
            {
                UIElement element = null;
                if (tree.Children.Count > 0)
                    element = tree.Children[tree.Children.Count - 1];

                for (int i = 0; i < tree.Children.Count;)
                {
                    UIElement node = tree.Children[i];
                    var child = ((node as Grid).Children[0] as MyProgressBar);
                    if (child.IsFinished)
                    {
                        if (element != null && element == node)
                        {
                            i++;
                            continue;
                        }

                        // No i++ here: the removal shifts the next child down into index i.
                        tree.Children.Remove(node);
                        continue;
                    }
                    i++;
                }
            }
        }

        #region 公开的方法

        /// <summary>
        /// Public entry point that can be called from any thread. It unpacks the description and
        /// forwards it to the overload that dispatches to the UI thread.
        /// </summary>
        public void DisplayProcess(ProgressDescription progressDescription)
        {
            var processEvents = progressDescription.Events;
            var isCancel = progressDescription.isCancel;
            var max = progressDescription.Max;
            var value = progressDescription.Value;
            var msg = progressDescription.MsgOfCancel;
            DisplayProcess(max, value, processEvents, isCancel, msg);
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body synchronously on the UI thread, so the calling worker
        /// waits until the tree is updated. processEvents needs at least one key, because lastGrid
        /// is only assigned inside the loop.
        /// </summary>
        private void DisplayProcess(int max, int value, string[] processEvents, bool isCancel = false, string msg = "")
        {
            this.Dispatcher.Invoke(() =>
            {
                System.Windows.Controls.Grid lastGrid = null;
                for (int i = 0; i < processEvents.Length; i++)
                {
                    // The first key is matched against top-level nodes under the lock. Each later
                    // key is matched only among the child Grids of the node found so far, so a key
                    // only has to be unique among its siblings.
                    if (i == 0)
                    {
                        lock (treeLocker)
                        {
                            //检查主树上是否存在目标
                            foreach (var node in tree.Children)
                            {
                                var containerNode = node as Grid;
                                var child = (containerNode.Children[0] as MyProgressBar);
                                if (child.Key == processEvents[i])
                                {
                                    lastGrid = containerNode;
                                    break;
                                }
                            }
                            if (lastGrid == null)
                            {
                                lastGrid = new Grid();
                                // The MyProgressBar constructor adds itself to lastGrid as its
                                // first child, which is why every lookup reads Children[0]. The
                                // local variable is not used again.
                                MyProgressBar myProcessBar = new MyProgressBar(processEvents[i], i, lastGrid);

                                // Each new top-level node gets an auto-height row and is placed in
                                // the last row.
                                tree.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                                tree.Children.Add(lastGrid);
                                lastGrid.SetValue(Grid.RowProperty, tree.RowDefinitions.Count - 1);
                            }
                        }
                    }
                    else
                    {
                        Grid level = null;
                        // Only Grid children are sub-nodes. The node's own bar is a UserControl,
                        // so the type test skips it.
                        foreach (var node in lastGrid.Children)
                        {
                            if (node is Grid)
                            {
                                var childGrid = node as Grid;
                                var child = (childGrid.Children[0] as MyProgressBar);
                                if (child.Key == processEvents[i])
                                {
                                    level = childGrid;
                                    break;
                                }
                            }
                        }
                        if (level != null)
                            lastGrid = level;
                        else
                        {
                            level = new Grid();
                            MyProgressBar myProcess = new MyProgressBar(processEvents[i], i, level);
                            lastGrid.Children.Add(level);
                            // The bar's constructor already added row 0 for itself, so the first
                            // sub-node lands in row 1, the next in row 2, and so on.
                            lastGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            level.SetValue(Grid.RowProperty, lastGrid.RowDefinitions.Count - 1);
                            lastGrid = level;
                        }

                    }
                }
                var targetBar = (lastGrid.Children[0] as MyProgressBar);
                targetBar.DisProcess(max, value, isCancel, msg);
                sc.ScrollToBottom();

                // On cancel, the code walks up Parent links from the target's Grid until it
                // reaches the Grid directly under tree, then moves that branch to index 0 of
                // tree.Children. The walk relies on the chain reaching tree.
                if (isCancel)
                {
                    var currentBar = targetBar;
                    var currentNode = currentBar.Father;
                    while (true)   
                    {
                        if (currentNode.Parent.Equals(tree))
                        {
                            tree.Children.Remove(currentNode);
                            tree.Children.Insert(0, currentNode);
                            break;  
                        }
                        currentNode = currentNode.Parent as Grid;    
                    }
                }

                //一级节点
                if (targetBar.Level != 0)
                {

                }
                else
                {
                    //自动折叠
                    if (AutoHide)
                    {
                        // Pruning runs only after a top-level bar is updated. Finishing a nested
                        // bar alone removes nothing until its top-level bar reports again.
                        RemoveFinishNodeExceptLast();
                        if (tree.Children.Count == 0)
                        {
                            Title += "[完成]";
                        }
                    }
                }
            });

        }


        #endregion


        #region 测试
        /// <summary>
        /// Opens a window and queues ten thread-pool items, each driving its own top-level branch
        /// through three nested phases with one-second sleeps. In the third phase a third-level bar
        /// is sent as cancelled when j == 5. It must be called on a thread that can show a window.
        /// </summary>
        public static void Test()
        {
            Frm_DisplayProgress frm = new Frm_DisplayProgress();
            frm.Show();

            for (int k = 0; k < 10; k++)
                ThreadPool.QueueUserWorkItem(o =>
                {

                    int index = (int)o;

                    frm.DisplayProcess(3, 0, new string[]
                    {
                        $"第{index}周期",
                    }, false);

                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(1000);
                        frm.DisplayProcess(10, i + 1, new string[]
                        {
                            $"第{index}周期",
                            "平差"
                        }, false, "");
                    }
                    // The top-level value counts 0 to 3 out of a maximum of 3, so the final call
                    // marks the branch finished, which makes it eligible for AutoHide pruning.
                    frm.DisplayProcess(3, 1, new string[]
                        {
                        $"第{index}周期",
                        });

                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(1000);
                        frm.DisplayProcess(10, i+1, new string[]
                        {
                            $"第{index}周期",
                            "本次变化量"
                        }, false);
                    }
                    frm.DisplayProcess(3, 2, new string[]
                        {
                        $"第{index}周期",
                        });


                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(1000);
                        frm.DisplayProcess(10, i+1, new string[]
                        {
                            $"第{index}周期",
                            "累计变化量"
                        }, false);
                    //子进度条
                    for (int j = 0; j < 10; j++)
                        {
                            Thread.Sleep(1000);
                            frm.DisplayProcess(10, j+1, new string[]
                            {
                            $"第{index}周期",
                            "累计变化量",
                            "查找累积基准"
                            }, j == 5);
                        }

                    }
                    frm.DisplayProcess(3, 3, new string[]
                        {
                        $"第{index}周期",
                        });

                }, k);
        }
        #endregion

        /// <summary>
        /// Invoked by the pause button. When it is null, a click does nothing.
        /// </summary>
        public Action CallPause
        {
            get; set;
        }
        private void btn_pause_Click(object sender, RoutedEventArgs e)
        {
            this.CallPause?.Invoke();
        }
    }
}
