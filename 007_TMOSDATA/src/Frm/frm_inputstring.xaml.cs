/*
 * Dialog holding one bindable string, InputString, which the caller reads after the button closes
 * the dialog with a true result.
 */
using System.ComponentModel;
using System.Windows;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// frm_inputstring.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_InputString : System.Windows.Window, INotifyPropertyChanged
    {
        private void risPropertyChanged(string Prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Prop));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private string inputString;
        public string InputString
        {
            get
            {
                return inputString;
            }
            set
            {
                inputString = value;

                // PropertyChanged is raised on every set, even when the new value equals the old
                // one.
                risPropertyChanged("InputString");
            }
        }

        public Frm_InputString()
        {
            InitializeComponent();
            this.SetRenderMode();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
    }
}
