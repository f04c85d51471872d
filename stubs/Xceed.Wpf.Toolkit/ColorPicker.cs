// Stand-in for the Xceed WPF Toolkit: a drop-down of the named colours; the chosen one is
// SelectedColor (null until a colour is chosen), bound two-way by default.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private readonly ComboBox comboBox = new ComboBox();

        public ColorPicker()
        {
            // Only the named colours of Colors are offered, in a plain combo box. The toolkit's
            // picker also offers standard, recent and advanced colour choices.
            foreach (var p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                var color = (Color)p.GetValue(null);
                var item = new StackPanel { Orientation = Orientation.Horizontal, Tag = color };
                item.Children.Add(new Rectangle { Width = 14, Height = 14, Fill = new SolidColorBrush(color), Stroke = Brushes.Gray, Margin = new Thickness(0, 0, 4, 0) });
                item.Children.Add(new TextBlock { Text = p.Name });
                comboBox.Items.Add(item);
            }
            comboBox.SelectionChanged += (s, e) =>
            {
                if (comboBox.SelectedItem is FrameworkElement fe)
                    SelectedColor = (Color)fe.Tag;
            };
            Content = comboBox;
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            var color = (Color?)e.NewValue;
            var item = picker.comboBox.Items.Cast<FrameworkElement>().FirstOrDefault(i => color.HasValue && (Color)i.Tag == color.Value);
            if (picker.comboBox.SelectedItem != item)
                picker.comboBox.SelectedItem = item;
        }
    }
}
