/*
 * Adds a special-argument string to the task calculation settings for the selected adjustment
 * method. The string is reloaded for the task whenever the method changes or a task is set. It is
 * saved, together with the base settings, on Update.
 */
using QuariLor;
using QuariLor.TraverseNet;
using AlveTix;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 数据计算设置
    /// </summary>
    public class TaskCalSetBLL : BaseTaskCalSetBLL
    {
        public TaskCalSetBLL(TMOSProject fmosProject, TMOSTask task) : base(fmosProject, task)
        {
            // Reloads the special arguments each time SelectedCalMethod raises a change
            // notification.
            PropertyChanged += TaskCalSetBLL_PropertyChanged;
        }


        private void TaskCalSetBLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedCalMethod))
            {
                setArgs();
            }
        }

        /// <summary>
        /// 特殊参数
        /// </summary>
        public string SpecialArgs
        {
            get; set;
        }



        protected override void SetBLL(TMOSTask value)
        {
            base.SetBLL(value);
            setArgs();
        }

        private void setArgs()
        {
            // With no method selected, SpecialArgs keeps its previous value.
            if (SelectedCalMethod != null)
            {
                SpecialArgs = TaskExtend.GetAdjustorArgs(Task, TMOSProject.DBName, SelectedCalMethod.AdjustorClassName);
            }
        }


        public override bool Update()
        {
            // Without a method, Update broadcasts a message and returns false, saving nothing.
            if (SelectedCalMethod == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("An_algorithm_must_be_selected"));
                return false;
            }
            var bll = new AdjustorArgsBLL(TMOSProject.DBName);
            // The arguments are saved before base.Update, which runs whatever this call returns.
            bll.Update(Task.ID, SelectedCalMethod.AdjustorClassName, SpecialArgs);
            return base.Update();
        }
    }
}
