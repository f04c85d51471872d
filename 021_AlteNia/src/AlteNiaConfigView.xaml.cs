/*
 * A WPF settings panel for an upload platform that holds a bindable settings controller and
 * uploads data for one chosen measurement cycle. On button press it finds the highest cycle
 * recorded for the selected task and lets the user pick a cycle. It then saves the controller's
 * settings, passes them to the platform, and uploads that cycle's configuration data followed by
 * its initial values. Results of both uploads are shown together in one message box. Controller
 * must be assigned before the button is pressed.
 */
using QuariLor;
using System;
using System.Linq;
using System.Windows.Controls;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;
using TMOS_BLL;

namespace AlteNia
{
    /// <summary>
    /// AlteNiaConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class AlteNiaConfigView : UserControl, ISetArgsView, System.ComponentModel.INotifyPropertyChanged
    {
        private SetPlatformInfoBLL controller = null;

        private AlteNiaPlanform platform;

        /// <summary>
        /// Raising PropertyChanged lets bindings on Controller refresh when a new controller is
        /// assigned.
        /// </summary>
        public SetPlatformInfoBLL Controller
        {
            get { return controller; }
            set
            {
                controller = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Controller"));
            }
        }


        

        public AlteNiaConfigView(AlteNiaPlanform alteNiaPlanform)
        {
            this.platform = alteNiaPlanform;
            InitializeComponent();
        }

        private async void btn_UpLoadConfig_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.platform.SelectTask is null)
            {
                return;
            }
            var cycInfoBLL = new CycInfoBLL(this.platform.SelectProject.DBName);
            long taskId = this.platform.SelectTask.ID;
            int cyc = 0;
            // The highest CYC among this task's cycle records sets the range of choices; for
            // example, a maximum of 3 offers 1, 2 and 3.
            cycInfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out cyc);

            var frmSelectOne = new Frm_SelectOne(Enumerable.Range(1, cyc));

            if (frmSelectOne.ShowDialog() == true)
            {
                // Settings are saved and handed to the platform before any upload, so both uploads
                // use the current values.
                controller.Save();
                this.platform.SetUpLoadSetting(this.controller.PlatformInfo);
                var dataCollection = AfterMsOneCycHandler.GetDataCollection(this.platform.SelectProject, this.platform.SelectTask, (int)frmSelectOne.Selection, (Team)null);
                var executeR = await this.platform.UpLoadConfig(dataCollection);
                var sb = new System.Text.StringBuilder();
                if (executeR.IsSuccess)
                {
                    if (!string.IsNullOrEmpty(executeR.Content))
                    {
                        sb.AppendLine(executeR.Content);
                    }
                }
                else
                {
                    sb.AppendLine($"上传配置文件时，发生：{executeR.ErrorMessage}");
                }

                // The initial-value upload runs whether or not the configuration upload succeeded.
                // Each result adds a line only on failure or when it returns non-empty content.
                executeR = await this.platform.UpLoadInitial((int)frmSelectOne.Selection);
                if (executeR.IsSuccess)
                {
                    if (!string.IsNullOrEmpty(executeR.Content))
                    {
                        sb.AppendLine(executeR.Content);
                    }
                }
                else
                {
                    sb.AppendLine($"上传初始值时，发生：{executeR.ErrorMessage}");
                }

                var msg = sb.ToString();
                // The box appears only when at least one line was collected.
                if (!string.IsNullOrEmpty(msg))
                {
                    System.Windows.MessageBox.Show(msg);
                }

            }

            
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    }



}
