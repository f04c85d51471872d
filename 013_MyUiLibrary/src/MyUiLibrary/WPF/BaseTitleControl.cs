/*
 * Base for controls that show a title with an optional description, holding both texts and their
 * font sizes as dependency properties. A derived class supplies the description TextBlock, and a
 * change callback shows it only while the description has text. The CLR setters of Title and
 * Description also raise PropertyChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// 包含标题的控件的基类
    /// </summary>
    public abstract class BaseTitleControl : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Must return a live TextBlock, because the Description callback sets its Visibility on
        /// every change, including values set from XAML.
        /// </summary>
        protected abstract TextBlock DescriptionTextBlock { get; }

        /// <summary>
        /// 标题字体大小
        /// </summary>
        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }
        /// <summary>
        /// 描述文本的字体大小
        /// </summary>
        public double DescriptionFontSize
        {
            get => (double)GetValue(DescriptionFontSizeProperty);
            set => SetValue(DescriptionFontSizeProperty, value);
        }

        /// <summary>
        /// Default sizes are 20 for the title and 14 for the description.
        /// </summary>
        public static readonly DependencyProperty TitleFontSizeProperty =
            DependencyProperty.Register("TitleFontSize", typeof(double), typeof(BaseTitleControl),
                new FrameworkPropertyMetadata(20.0));

        /// <summary>
        /// 描述文本的字体大小
        /// </summary>
        public static readonly DependencyProperty DescriptionFontSizeProperty =
            DependencyProperty.Register("DescriptionFontSize", typeof(double), typeof(BaseTitleControl),
                new FrameworkPropertyMetadata(14.0));

        private static void stringPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(BaseTitleControl),
                new FrameworkPropertyMetadata(null, stringPropertyChangedCallback));

        /// <summary>
        /// Cached and reused for each notification instead of allocating a new one per change.
        /// </summary>
        private static PropertyChangedEventArgs TitleArgs = new PropertyChangedEventArgs("Title");

        /// <summary>
        /// 标题文本
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set
            {
                SetValue(TitleProperty, value);
                // Raised only when this setter runs; values applied through SetValue, such as by
                // bindings or styles, skip it, though the dependency property still notifies WPF
                // bindings.
                PropertyChanged?.Invoke(this, TitleArgs);
            }
        }



        /// <summary>
        /// Collapses the block for null or empty text and shows it otherwise, so an empty
        /// description takes no space.
        /// </summary>
        private static void descriptionPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = sender as BaseTitleControl;
            if (obj != null)
            {
                if (e.NewValue == null)
                {
                    obj.DescriptionTextBlock.Visibility = Visibility.Collapsed;
                    return;
                }
                var s = e.NewValue.ToString();

                if (!String.IsNullOrEmpty(s))
                {
                    obj.DescriptionTextBlock.Visibility = Visibility.Visible;
                    return;
                }
                obj.DescriptionTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(BaseTitleControl),
                new FrameworkPropertyMetadata(null, descriptionPropertyChangedCallback));
        public event PropertyChangedEventHandler PropertyChanged;

        private static PropertyChangedEventArgs DescriptionArgs = new PropertyChangedEventArgs("Description");

        /// <summary>
        /// 标题下附加说明
        /// </summary>
        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set
            {
                SetValue(DescriptionProperty, value);
                PropertyChanged?.Invoke(this, DescriptionArgs);
            }
        }

        protected BaseTitleControl()
        {

        }
    }
}
