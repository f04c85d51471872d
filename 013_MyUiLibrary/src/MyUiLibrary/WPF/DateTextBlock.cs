/*
 * A text block tied to one value, fixed at construction together with whether it may be selected.
 * Clicking toggles IsSelected, which raises OnSelected or OnUnSelected, and IsChoosing marks a
 * pending range. Both repaint through SetBackGround from four brushes the owner can set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// 记录有日期数据的文本块,需要给Window设定，让Window给DateTextBlock提供合适的颜色
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DateTextBlock<T> : TextBlock
    {
        /// <summary>
        /// 对应的数据值
        /// </summary>
        public readonly T Value;

        /// <summary>
        /// 对应的选择值是否能够被选择
        /// </summary>
        public readonly bool IsSelectable;

        private bool isSelected = false;
        private bool isChoosing = false;

        /// <summary>
        /// 被选择时的背景色
        /// </summary>
        public Brush SelectedBackground { get; set; } = Brushes.Orange;

        /// <summary>
        /// 可以被选择时的背景色
        /// </summary>
        public Brush SelectableBackground { get; set; } = Brushes.Blue;

        public Brush ChoosingBackground { get; set; } = Brushes.LightGreen;

        /// <summary>
        /// 不可选择时的背景色
        /// </summary>
        public Brush UnChoosingBackground { get; set; } = Brushes.LightBlue;


        public DateTextBlock(T dateTime,bool isSelectable)
        {
            this.Margin = new Thickness(1);
            this.Value = dateTime;
            this.IsSelectable = isSelectable;
            // Paints with the default brushes; an owner that changes the brushes afterwards must
            // call SetBackGround again.
            this.SetBackGround();
            // Added here, so it runs before any handler an owner adds later.
            this.MouseDown += DateTextBlock_MouseDown;
        }

        private void DateTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsSelectable)
            {
                //如果被设定为可以被选择，那么在点击时更改选择值
                IsSelected = !IsSelected;
            }
        }

        
        /// <summary>
        /// 在此选择之后的事件
        /// </summary>
        public event Action<DateTextBlock<T>> OnSelected;

        /// <summary>
        /// 在此选择被取消时的事件
        /// </summary>
        public event Action<DateTextBlock<T>> OnUnSelected;

        /// <summary>
        /// 用于设定是否被选择，如果此控件不可以被选择,则无响应
        /// </summary>
        public bool IsSelected {
            get => isSelected;
            set
            {
                // Unselectable cells and unchanged values return early, so no event fires and
                // nothing repaints.
                if (!this.IsSelectable) return;
                if (this.isSelected == value) return;
                this.isSelected = value;
                if (value)
                {
                    // Events fire with isSelected already updated but before the repaint.
                    OnSelected?.Invoke(this);
                }
                else
                {
                    OnUnSelected?.Invoke(this);
                }

                this.SetBackGround();
            }
        }

        /// <summary>
        /// 用于设定是否正在选择，设定后刷新背景色
        /// </summary>
        public bool IsChoosing { 
            get => isChoosing;
            set {
                // Unlike IsSelected, this accepts any cell and always repaints, even when the
                // value does not change.
                isChoosing = value;
                SetBackGround();
            } }

        /// <summary>
        /// 设定背景色
        /// </summary>
        public void SetBackGround()
        {
            // Selected wins over all else. A selectable cell that is choosing shows
            // SelectedBackground, so a dragged range already looks selected; an unselectable one
            // uses ChoosingBackground.
            if (IsSelected)
            {
                this.Background = SelectedBackground;
            }
            else if (IsSelectable)
            {
                //可以被选择
                if (this.IsChoosing)
                {
                    //如果正在选择中
                    this.Background = SelectedBackground;
                }
                else
                {
                    this.Background = SelectableBackground;
                }
            }
            else
            {
                //不可以被选择
                if (this.IsChoosing)
                {
                    this.Background = this.ChoosingBackground;
                }
                else
                {
                    this.Background = UnChoosingBackground;
                }
            }
        }
    }
}
