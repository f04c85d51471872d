// Stand-in for the Xceed WPF Toolkit: the text box with up and down buttons that
// IntegerUpDown shows.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Xceed's real UpDownBase&lt;T&gt; is a generic, templated control; this stub is a non-generic
    /// UserControl that builds its own text box and buttons in code and has no value property.
    /// </summary>
    public abstract class UpDownBase : UserControl
    {
        protected TextBox TextBox { get; } = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        protected UpDownBase()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            var down = new RepeatButton { Content = "▼", FontSize = 7, Padding = new Thickness(2, 0, 2, 0) };
            up.Click += (s, e) => OnIncrement();
            down.Click += (s, e) => OnDecrement();
            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(buttons, 1);
            grid.Children.Add(TextBox);
            grid.Children.Add(buttons);
            Content = grid;
            TextBox.LostFocus += (s, e) => OnTextCommitted(TextBox.Text);
            TextBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) OnTextCommitted(TextBox.Text);
                else if (e.Key == Key.Up) OnIncrement();
                else if (e.Key == Key.Down) OnDecrement();
            };
        }

        protected abstract void OnIncrement();

        protected abstract void OnDecrement();

        /// <summary>The user finished typing: read the text into the value.</summary>
        protected abstract void OnTextCommitted(string text);
    }
}
