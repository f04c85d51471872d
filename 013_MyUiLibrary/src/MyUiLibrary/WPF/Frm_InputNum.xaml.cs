/*
 * Code-behind for a dialog window that holds an integer Value with Max and Min bounds, each setter
 * reporting its change through INotifyPropertyChanged so bindings can follow. The OK and Cancel
 * handlers set DialogResult, which ends a ShowDialog call with true or false. On load, a non-empty
 * window title is copied into the lab_Input text.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace MyUiLibrary.WPF
{
    public partial class Frm_InputNum: Window, INotifyPropertyChanged
    {
        private int val;
        private int max;
        private int min;

        public Frm_InputNum()
        {
            InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; callers pass the property name as a literal
        /// string, so it must match the property exactly for bindings to refresh.
        /// </summary>
        protected void risPropertyChanged(string pro)
        {
            if (PropertyChanged != null) // 這個事件有訂閱者
                PropertyChanged(this, new PropertyChangedEventArgs(pro));
        }
        /// <summary>
        /// Raises PropertyChanged once for each public property found by reflection, including
        /// those inherited from Window, so every binding on this window re-reads its value.
        /// </summary>
        public void RisPropertyChanged()
        {
            PropertyInfo[] pro = this.GetType().GetProperties();
            foreach (PropertyInfo p in pro)
            {
                this.risPropertyChanged(p.Name);
            }
        }
        public int Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                this.risPropertyChanged("Value");
            }
        }

        public int Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                this.risPropertyChanged("Max");
            }
        }

        public int Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
                this.risPropertyChanged("Min");
            }
        }

        /// <summary>
        /// Runs on load, so a Title set before showing the window replaces the prompt text in
        /// lab_Input; a null or empty title leaves the text as it is.
        /// </summary>
        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            if(!string.IsNullOrEmpty(this.Title))
            {
                this.lab_Input.Text = this.Title;
            }            
        }
    }
}
