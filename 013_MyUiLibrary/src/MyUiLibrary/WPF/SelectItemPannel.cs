/*
 * Generic panel that shows one orange label per distinct value of the DisplayMember property of
 * its items, with a "+" button kept as the last child. Adding goes through AddItem or AddItems,
 * which skip items already in Items; clicking a label removes it with all matching items. The "+"
 * button only forwards to the OnBtnAddClick callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MyUiLibrary.WPF
{
    public class SelectItemPannel<T> : UserControl
    {
        private WrapPanel list_Points;

        Button btn_add = new Button() { Width = 60, Height = 60, Margin = new Thickness(2), Background = DefaultForeground, Content = "+", FontSize = 21 };
        /// <summary>
        /// Starts with room for 100 items; the list still grows past that.
        /// </summary>
        public List<T> Items { get; } = new List<T>(100);
        public SelectItemPannel()
        {
            this.Content = list_Points = new WrapPanel();
            btn_add.Click += Btn_add_Click;
            list_Points.Children.Add(btn_add);
        }

        /// <summary>
        /// 点击比按欽事件
        /// </summary>
        public Action OnBtnAddClick { get; set; }

        /// <summary>
        /// Does nothing when no callback has been set.
        /// </summary>
        private void Btn_add_Click(object sender, RoutedEventArgs e)
        {
            this.OnBtnAddClick?.Invoke();
        }

        private static readonly SolidColorBrush DefaultForeground = new SolidColorBrush(Color.FromRgb(0, 94, 130));

        /// <summary>
        /// Maps each DisplayMember value to its label, so items sharing a value share one label.
        /// </summary>
        private Dictionary<object, Label> borderPointLabels = new Dictionary<object, Label>();

        /// <summary>
        /// 显示的属性
        /// </summary>
        public String DisplayMember { get; set; }

        /// <summary>
        /// The "+" button is taken out and re-added after the loop so it stays last; items already
        /// in Items by Equals are skipped, including repeats within the same input.
        /// </summary>
        public void AddItems(IEnumerable<T> items)
        {
            this.list_Points.Children.Remove(btn_add);
            foreach (var item in items)
            {
                if (!this.Items.Contains(item))
                {
                    this.AddPointButton(item);
                    Items.Add(item);
                }
            }
            this.list_Points.Children.Add(btn_add);
        }

        public void AddItem(T item)
        {
            this.list_Points.Children.Remove(btn_add);
            if (!this.Items.Contains(item))
            {
                this.AddPointButton(item);
                Items.Add(item);
            }
            this.list_Points.Children.Add(btn_add);
        }


        private void AddPointButton(T item)
        {
            // DisplayMember has to be set before any item is added.
            if (string.IsNullOrEmpty(DisplayMember))
            {
                throw new Exception("必须设置" + nameof(DisplayMember));
            }
            // A DisplayMember that names no public property of T leaves prop null, and GetValue
            // then throws; a null key makes the dictionary lookup throw.
            var prop = typeof(T).GetProperties().FirstOrDefault(t => t.Name == DisplayMember);
            var key = prop.GetValue(item);
            // A key that already has a label reuses it, adding it back to the panel only if it is
            // missing, so no second label is made.
            if (borderPointLabels.ContainsKey(key))
            {
                if (!list_Points.Children.Contains(borderPointLabels[key]))
                {
                    list_Points.Children.Add(borderPointLabels[key]);
                }
                return;
            }
            Label label = new Label()
            { Content = key, Width = 60, Height = 60, Margin = new Thickness(2), Cursor = System.Windows.Input.Cursors.Hand, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Foreground = Brushes.White, Background = Brushes.Orange };

            // A click removes the label, its key and every item that shares that key.
            label.MouseDown += (s, e) =>
            {
                this.list_Points.Children.Remove(label);
                this.borderPointLabels.Remove(key);
                // object.Equals is used so boxed value-type keys match by value, not by reference.
                this.Items.RemoveAll(i => Equals(prop.GetValue(i), key));
            };
            this.borderPointLabels.Add(key, label);
            list_Points.Children.Add(label);
        }
    }
}
