/*
 * Finds, among plug-ins loaded from the plug-in directory, the argument page whose adjustor class
 * matches the selected calculation method. It fills that page with the task's stored arguments and
 * shows it modally with an OK button. On OK, the page's Base64 string is saved for that task and
 * adjustor. The constructor is private, so the static ShowDialog is the only entry point.
 */
using AlveTix.OtherModel;
using QuariLor;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DATA.Frm.TaskCalSet;

namespace TMOS_DATA.Page.CycView
{
    /// <summary>
    /// 平差器参数：shows the plug-in page (ISetTaskExtraArgs) of the adjustor chosen in the view,
    /// filled with the task's saved arguments; OK saves what the page returns for the task and
    /// adjustor (AdjustorArgsBLL).
    /// </summary>
    public class Frm_SetCalculatorArgs : Window
    {
        private Frm_SetCalculatorArgs(ISetTaskExtraArgs setter)
        {
            Title = FormatHelper.GetWord("SetAdjustorArgs");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var ok = new Button { Content = FormatHelper.GetWord("OK"), Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            ok.Click += (s, e) => DialogResult = true;
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            // A setter that is not a UIElement still gets a dialog, showing only the OK button.
            if (setter is UIElement page)
                panel.Children.Add(page);
            Content = panel;
        }

        public static bool? ShowDialog(CYCViewBLL bll)
        {
            var method = bll.SelectedCalMethod;
            // Returns false, not null, when nothing can be shown, so callers cannot tell this case
            // apart from a cancelled dialog.
            if (method == null || bll.SelectProj == null || bll.Task == null)
                return false;
            var setter = PlugInTool.GetInstances<ISetTaskExtraArgs>(Config.PlugInDllDir, Config.CoreDllPatterns)
                .FirstOrDefault(t => t.AjustorClassName == method.AdjustorClassName);
            // No plug-in declares the selected adjustor class name.
            if (setter == null)
                return false;
            string db = bll.SelectProj.DBName;
            setter.Initial(bll.Task.GetAdjustorArgs(db, method.AdjustorClassName));
            var res = new Frm_SetCalculatorArgs(setter).ShowDialog();
            // Closing without OK yields null or false, and nothing is saved.
            if (res == true)
                new AdjustorArgsBLL(db).Update(bll.Task.ID, method.AdjustorClassName, setter.GetBase64Str());
            return res;
        }
    }
}
