/*
 * Content control with a title and an optional description, exposing font sizes, two column
 * widths, Title and Description as dependency properties. Description's change callback sets
 * DescriptionVisibility, a plain property reported through INotifyPropertyChanged, so the
 * description shows only when it has text. Title and Description also raise PropertyChanged from
 * their CLR setters.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace MyUiLibrary.WPF
{
    public class TitleContentControl : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// 标题字体大小
        /// </summary>
        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }
        public static readonly DependencyProperty TitleFontSizeProperty =
            DependencyProperty.Register(nameof(TitleFontSize), typeof(double), typeof(TitleContentControl), new FrameworkPropertyMetadata(20.0));

        /// <summary>
        /// 描述字体大小
        /// </summary>
        public double DescriptionFontSize
        {
            get { return (double)GetValue(DescriptionFontSizeProperty); }
            set { SetValue(DescriptionFontSizeProperty, value); }
        }
        

        public static readonly DependencyProperty DescriptionFontSizeProperty =
            DependencyProperty.Register(nameof(DescriptionFontSize), typeof(double), typeof(TitleContentControl), new FrameworkPropertyMetadata(14.0));


        /// <summary>
        /// 标题的宽度
        /// </summary>
        public GridLength TitleGridWidth
        {
            get { return (GridLength)GetValue(TitleGridWidthProperty); }
            set { SetValue(TitleGridWidthProperty, value); }
        }

        /// <summary>
        /// With the defaults of 2* for the title and 1* for the content, the title column takes two
        /// thirds of the width.
        /// </summary>
        public static readonly DependencyProperty TitleGridWidthProperty =
            DependencyProperty.Register(nameof(TitleGridWidth), typeof(GridLength), typeof(TitleContentControl), new FrameworkPropertyMetadata(new GridLength(2, GridUnitType.Star)));
        
        /// <summary>
        /// 内容宽度
        /// </summary>
        public GridLength ContentGridWidth
        {
            get { return (GridLength)GetValue(ContentGridWidthProperty); }
            set { SetValue(ContentGridWidthProperty, value); }
        }

        public static readonly DependencyProperty ContentGridWidthProperty =
            DependencyProperty.Register(nameof(ContentGridWidth), typeof(GridLength), typeof(TitleContentControl), new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star)));
        
      
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            // PropertyChanged is raised only when set through this wrapper; bindings and styles
            // write through SetValue and skip it.
            set { SetValue(TitleProperty, value); PropertyChanged?.Invoke(this, TitleArgs); }
        }
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(TitleContentControl), new FrameworkPropertyMetadata(string.Empty, stringPropertyChangedCallback));

        private static void stringPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 描述可见性
        /// </summary>
        public Visibility DescriptionVisibility
        {
            get
            {
                return descrptionVisibility;
            }
            set
            {
                this.descrptionVisibility = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DescriptionVisibility)));
            }
        }

        /// <summary>
        ///描述改变的时候 
        /// </summary>
        private static void descriptionPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Null or empty text collapses the description and any other text shows it, e.g. "abc"
            // gives Visible and "" gives Collapsed.
            if (sender is TitleContentControl control)// is判斷類型
            {
                if (null == e.NewValue)
                {
                    control.DescriptionVisibility = Visibility.Collapsed;
                }
                else
                {
                    var vl = e.NewValue.ToString();
                    if (!string.IsNullOrEmpty(vl))
                    {
                        control.DescriptionVisibility = Visibility.Visible;
                    }
                    else
                    {
                        control.DescriptionVisibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Starts Collapsed to match the default null Description, for which the change callback
        /// never runs.
        /// </summary>
        private Visibility descrptionVisibility = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The args are cached and reused on every raise, as Title's name never changes.
        /// </summary>
        static PropertyChangedEventArgs TitleArgs = new PropertyChangedEventArgs(nameof(Title));

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            // Visibility follows through the registered callback even when Description is set by a
            // binding, unlike this PropertyChanged raise.
            set { SetValue(DescriptionProperty, value); PropertyChanged?.Invoke(this, DescriptionArgs); }
        }
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(string), typeof(TitleContentControl), new FrameworkPropertyMetadata(null, descriptionPropertyChangedCallback));
        static PropertyChangedEventArgs DescriptionArgs = new PropertyChangedEventArgs(nameof(Description));
    }
}
