/*
 * A numeric picker built on BaseNumberPicker that accepts typed input, a value picked in
 * Frm_NumPickerSelection, or up/down button presses. Each press either steps TextBoxValue by
 * Interval once, or, when IsUseLongPressUpdate is set, starts the base class's repeated stepping.
 * Releasing the mouse clears the base isContinue flag, which the long-press path shares.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace MyUiLibrary
{
    /// <summary>
    /// 数字输入器(注,继承基类必须设置上x:Class="MyUiLibrary.NumPicker"
    /// 且设定xmlns:m="clr-namespace:MyUiLibrary"
    /// 并使用类中事件名(例如OnLoaded="BaseControl_Loaded"),而不使用反射获取,否则命名空间会对不上!!!!!!
    /// </summary>

    public partial class NumPicker : BaseNumberPicker
    {
        public NumPicker() : base()
        {
            this.InitializeComponent();
            // handledEventsToo is true because Button marks MouseLeftButtonDown as handled for its
            // own Click logic. Without it, these press handlers would never run.
            this.btn_up.AddHandler(Button.MouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(this.btn_up_MouseLeftButtonDown), true);
            this.btn_up.AddHandler(Button.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.mouseLeftButtonUp), true);
            this.btn_down.AddHandler(Button.MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.btn_down_MouseLeftButtonDown), true);
            this.btn_down.AddHandler(Button.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.mouseLeftButtonUp), true);
        }

        private void btn_ClickChoose_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the current Min, Max and Interval. Value changes only when the
            // dialog returns true, so cancelling keeps the old value.
            Frm_NumPickerSelection fm = new Frm_NumPickerSelection(Min, Max, Interval);
            //改变颜色
            fm.Background = this.Foreground;

            if (fm.ShowDialog() == true)
            {
                Value = fm.SelectNum;
            }

        }

        private void txt_Num_LostFocus(object sender, RoutedEventArgs e)
        {
            int num;
            // Text that does not parse as an int leaves Value unchanged; the text box is not reset
            // here.
            if (int.TryParse(this.txt_Num.Text, out num))
            {
                Value = num;
            }
        }



        private void btn_up_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsUseLongPressUpdate)
            {
                base.StartSetTextBoxValue(true);
            }
            else
            {
                // Steps only while TextBoxValue is below Max, then copies the stepped number into
                // Value.
                if (TextBoxValue < Max)
                {
                    TextBoxValue += Interval;
                    Value = TextBoxValue;
                }
            }

        }

        private void mouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the flag shared with the long-press path started by StartSetTextBoxValue.
            // Handled stops the release from routing further.
            this.isContinue = false;
            e.Handled = true;
        }

        private void btn_down_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsUseLongPressUpdate)
            {
                base.StartSetTextBoxValue(false);
            }
            else
            {
                // Mirror of the up button: steps down only while TextBoxValue is above Min.
                if (TextBoxValue > Min)
                {
                    TextBoxValue -= Interval;
                    Value = TextBoxValue;
                }
            }

        }
    }
}
