// Stand-in for the Xceed WPF Toolkit: an integer box with up/down buttons, its Value kept
// between Minimum and Maximum and bound two-way by default.
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : UpDownBase
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue, OnLimitChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue, OnLimitChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(int), typeof(IntegerUpDown), new PropertyMetadata(1));

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Increment
        {
            get { return (int)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public IntegerUpDown()
        {
            ShowValue();
        }

        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var box = (IntegerUpDown)d;
            if (baseValue == null)
                return null;
            int v = (int)baseValue;
            if (v > box.Maximum) v = box.Maximum;
            if (v < box.Minimum) v = box.Minimum;
            return v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IntegerUpDown)d).ShowValue();
        }

        private void ShowValue()
        {
            TextBox.Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : "";
        }

        protected override void OnIncrement()
        {
            // With no value, a step up gives 0 + Increment, which is 1 by default. The toolkit
            // instead sets an empty box to its DefaultValue, or to 0 when no DefaultValue is set.
            long next = (long)(Value ?? 0) + Increment;
            Value = next > int.MaxValue ? int.MaxValue : (int)next;
        }

        protected override void OnDecrement()
        {
            long next = (long)(Value ?? 0) - Increment;
            Value = next < int.MinValue ? int.MinValue : (int)next;
        }

        protected override void OnTextCommitted(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                Value = null;
            else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out int v))
                Value = v;
            ShowValue();
        }
    }
}
