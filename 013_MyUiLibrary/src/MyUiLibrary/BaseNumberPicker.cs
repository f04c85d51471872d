/*
 * A numeric picker whose committed value is the Value dependency property, with TextBoxValue as a
 * plain notifying copy for display. StartSetTextBoxValue steps only TextBoxValue on a worker task,
 * speeding up as it repeats, and writes the result into Value on the dispatcher once it stops.
 * Changing Max or Min updates the cached max and min fields and pulls Value inside the new bound.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;




namespace MyUiLibrary
{
    public class BaseNumberPicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Delay in milliseconds before the second step of each repeat run.
        /// </summary>
        private const int reactionTime = 200;

     

        public static readonly DependencyProperty ShortcutButtonWidthProperty =
           DependencyProperty.Register("ShortcutButtonWidth", typeof(GridLength), typeof(BaseNumberPicker));

        /// <summary>
        /// A run keeps stepping while this is true; each start sets it back to true.
        /// </summary>
        protected bool isContinue { get; set; } = true;
        private double textBoxValue;
        /// <summary>
        /// Cached bounds read by the worker loop, which may not call GetValue off the UI thread.
        /// </summary>
        double max;
        double min;
        int slpInterval = reactionTime;
        double interval = 1;
        public bool IsUseLongPressUpdate { get; set; } = false;//是否启用长按更新值

        public BaseNumberPicker()
        {
        }


        /// <summary>
        /// The bound is checked before each step, so the last step can overshoot: max 10, value 9.5
        /// and interval 1 give 10.5, which the Value setter later clamps to 10.
        /// </summary>
        protected void StartSetTextBoxValue(bool isAdd)
        {
            isContinue = true;
            Task.Run(() =>
            {
                do
                {
                    if (isAdd)
                    {
                        if (TextBoxValue < max)
                        {
                            TextBoxValue += Interval;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (TextBoxValue > min)
                        {
                            TextBoxValue -= interval;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Delays run 200, 190, ... 20 ms, then stay at 10 ms from the twentieth step
                    // on, so a long run accelerates.
                    Thread.Sleep(slpInterval);

                    if (slpInterval > 10)
                    {
                        slpInterval -= 10;
                    }
                } while (isContinue);

                slpInterval = reactionTime;
            }).ContinueWith((t) =>
            {
                // Runs however the task ended and commits once per run, on the UI thread because
                // Value is a dependency property.
                this.Dispatcher.Invoke(new Action(() => { Value = TextBoxValue; }));
            });
        }

  

        private void risPropertyChanged(string Prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
            }
        }

        public GridLength ShortcutButtonWidth
        {
            get { return (GridLength)GetValue(ShortcutButtonWidthProperty); }
            set { SetValue(ShortcutButtonWidthProperty, value); }
        }

        private static void valuePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var picker = sender as BaseNumberPicker;

            picker.TextBoxValue = picker.Value;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, ties to even, so Max 9.6 sets max to 10
        /// and 2.5 sets it to 2; a larger Value is lowered through its setter.
        /// </summary>
        private static void maxPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var picker = sender as BaseNumberPicker;
            int newvalue = Convert.ToInt32(e.NewValue);
            picker.max = newvalue;
            if (picker.Value > newvalue)
            {
                picker.Value = newvalue;
            }
        }

        private static void minPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var picker = sender as BaseNumberPicker;
            int newvalue = Convert.ToInt32(e.NewValue);
            picker.min = newvalue;

            if (picker.Value < newvalue)
            {
                picker.Value = newvalue;
            }
        }

        public static readonly DependencyProperty ValueProperty =
             DependencyProperty.Register("Value", typeof(double), typeof(BaseNumberPicker), new PropertyMetadata(valuePropertyChangedCallback), null);

        public static readonly DependencyProperty MaxProperty =
          DependencyProperty.Register("Max", typeof(double), typeof(BaseNumberPicker), new PropertyMetadata(maxPropertyChangedCallback), null);

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(BaseNumberPicker), new PropertyMetadata(minPropertyChangedCallback), null);

        public event Action<Object, double> ValueChanged;

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {


                // Only this setter clamps and raises the events; bindings and SetValue write the
                // property directly. Equal values exit early, and the else means one bound applies
                // per call: Max 10, Min 15 and value 5 give 15.
                if (Value == value)
                {
                    return;
                }


                if (value > Max)
                {
                    value = Max;
                }
                else if (value < Min)
                {
                    value = Min;
                }
                // SetValue runs valuePropertyChangedCallback, so TextBoxValue already matches when
                // PropertyChanged and ValueChanged fire.
                SetValue(ValueProperty, value);
                risPropertyChanged("Value");
                ValueChanged?.Invoke(this, value);
            }
        }

        public double TextBoxValue
        {
            get { return textBoxValue; }
            set
            {
                if (textBoxValue == value)
                {
                    return;
                }
                textBoxValue = value;
                risPropertyChanged("TextBoxValue");
            }
        }

        public double Max
        {
            get
            {
                return (double)GetValue(MaxProperty);
            }
            set
            {
                // The callback then overwrites this field with the rounded value.
                max = value;
                SetValue(MaxProperty, value);
            }
        }

        public double Min
        {
            get
            {
                return (double)GetValue(MinProperty);
            }
            set
            {
                min = value;
                SetValue(MinProperty, value);
            }
        }

        public double Interval { get => interval; set => interval = value; }

        public event PropertyChangedEventHandler PropertyChanged;


    }
}
