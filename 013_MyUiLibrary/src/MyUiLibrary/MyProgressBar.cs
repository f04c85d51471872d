/*
 * One labelled bar in the progress tree, made of a key label and a ProgressBar side by side,
 * indented and made thinner by nesting level. Constructing it appends it to the given Grid, so the
 * owner reads it back as that Grid's first child. DisProcess sets the maximum and value and marks
 * the bar finished once value reaches max. On cancel, DisProcess switches to a red gradient and a
 * blinking opacity animation, and can attach a message shown on click.
 */
using QuariLor;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MyUiLibrary
{
    class MyProgressBar : UserControl
    {
        #region 属性及字段
        /// <summary>
        /// These brushes and the animation are static, so a single instance of each is shared by
        /// every bar.
        /// </summary>
        static LinearGradientBrush processingForeGround;
        static LinearGradientBrush errorForeGround;
        public readonly string Key;
        private ProgressBar Process;
        private Grid grid;
        /// <summary>
        /// Divided by level + 1, so level 0 is 25 high, level 1 is 12.5 and level 2 is about 8.3.
        /// </summary>
        const double processBarHeight = 25d;
        /// <summary>
        /// The Grid that holds this bar. DisplayProcess starts its Parent walk from here when a bar
        /// is cancelled.
        /// </summary>
        public readonly Grid Father;
        public readonly int Level;
        /// <summary>
        /// Set to true once value reaches max. DisProcess never sets it back to false.
        /// </summary>
        public bool IsFinished { get; set; } = false;
        private Action ProcessLeftButtonDown;
        #endregion
        #region 初始化的静态部分
        /// <summary>
        /// Fades opacity from 0 to 1 over one second and back, repeating forever. It is started
        /// only on cancelled bars.
        /// </summary>
        static System.Windows.Media.Animation.DoubleAnimation doubleAnimation;
        static MyProgressBar()
        {
            doubleAnimation = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(new TimeSpan(0, 0, 1)),
                AutoReverse = true,
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
            };

            processingForeGround = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0)
            };
            processingForeGround.GradientStops.Add(new GradientStop(Color.FromRgb(0, 94, 130), 0));
            processingForeGround.GradientStops.Add(new GradientStop(Color.FromRgb(0, 153, 85), 1));
            errorForeGround = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0)
            };
            errorForeGround.GradientStops.Add(new GradientStop(Color.FromRgb(150, 0, 0), 0));
            errorForeGround.GradientStops.Add(new GradientStop(Color.FromRgb(255, 69, 0), 1));
        }
        #endregion

        #region 构造函数
        public MyProgressBar(string key, int level, Grid father)
        {
            Level = level;
            Father = father;
            Key = key;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Adds a row to Father for this bar. The bar sets no Grid.Row, so it sits in row 0,
            // above any sub-nodes.
            Father.RowDefinitions.Add(new RowDefinition());

            //grid在父进度条里面
            grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(level * 50, 0, 0, 0) };
            // Column 0 sizes to the label and column 1 stretches the bar. Indentation comes from
            // the margin above, 50 per level.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(new TextBlock()
            {
                Text = key + "：",
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = new SolidColorBrush(Color.FromRgb(0, 94, 130))
            });
            grid.Children.Add(Process = new ProgressBar()
            {
                Height = processBarHeight / (level + 1),
                Style = null,
                Background = Brushes.LightGray,
                Foreground = processingForeGround
            });
            Process.SetValue(Grid.ColumnProperty, 1);
            this.AddChild(grid);
            // Self-registration: Father.Children[0] is this bar whenever Father is a fresh Grid,
            // which the tree lookups depend on.
            Father.Children.Add(this);
            Process.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Process_MouseLeftButtonDown);
        }
        #endregion

        #region 公开的方法
        private void Process_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ProcessLeftButtonDown?.Invoke();
        }

        /// <summary>
        /// A negative value greys the bar without changing Value. A value from 0 up to below max
        /// sets Value. A value at or above max is clamped to max, turned solid green and marked
        /// finished; for example, max 10 with value 12 shows 10. Cancel is applied afterwards, so
        /// it overrides the colour even on a finished bar.
        /// </summary>
        public void DisProcess(int max, int value, bool isCancel = false,string cancelMsg="")
        {
            this.Dispatcher.Invoke(() =>
            {
                Process.Maximum = max;
                if (value < max)
                {
                    if (value < 0)
                    {
                        Process.Foreground = Brushes.LightGray;
                    }
                    else
                    {
                        Process.Value = value;
                    }
                }
                else
                {
                    Process.Value = max;
                    Process.Foreground = new SolidColorBrush(Color.FromRgb(0, 153, 85));
                    this.IsFinished = true;
                }
                if (isCancel)
                {
                    Process.Foreground = errorForeGround;
                    Process.Cursor = System.Windows.Input.Cursors.Hand;
                    Process.BeginAnimation(TextBlock.OpacityProperty, doubleAnimation);
                    // Each cancelled call with a non-empty message replaces the click handler. An
                    // empty message keeps any handler set earlier.
                    if (!string.IsNullOrEmpty(cancelMsg))
                    {
                        //添加有进度条取消之后的错误提示
                        this.ProcessLeftButtonDown = () =>
                        {
                            MessageBox.Show(cancelMsg);
                        };
                    }
                }
            });
        }
        #endregion
    }
}
