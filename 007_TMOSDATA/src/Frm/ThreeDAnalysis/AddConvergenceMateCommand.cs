/*
 * Creates a convergence pair from two study points picked in the 3D view. Do enters select mode
 * and routes picks to GetPointCallBack, which ignores any pick with no nearby study point. The
 * first accepted pick is stored as ConvergenceMate1 on the main window's BLL and marked green. The
 * second becomes ConvergenceMate2, then AddConvergenceMate is called, a line is drawn for any
 * returned item, the marker is removed, and a NoneCommand takes over. Cancel clears the callback,
 * removes the marker and raises OnCommandCancel.
 */
using AlveTix.WPFSource;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 添加收敛点对命令
    /// </summary>
    public class AddConvergenceMateCommand : BaseCommand, I3DCommand
    {
        /// <summary>
        /// Holds the green marker drawn for the first point, so it can be removed when the pair is
        /// finished or the command is cancelled.
        /// </summary>
        object pickPoint = null;
        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="frm_main"></param>
        public AddConvergenceMateCommand(Frm_Main frm_main):base(frm_main)
        {
        }
        /// <summary>
        /// 取消动作时
        /// </summary>
        public void Cancel()
        {
            frm_main.GetPointCallBack = null;
            frm_main.Remove(pickPoint);
            frm_main.SetCursor(Cursors.Arrow);
            frm_main.ExitSelectMode();
            OnCommandCancel?.Invoke();
        }
        /// <summary>
        /// 执行动作
        /// </summary>
        public void Do()
        {
            frm_main.SetCursor(Cursors.Cross);
            frm_main.GetPointCallBack = new Action<Point3D>(GetPointCallBack);
            frm_main.MessageShow(FormatHelper.GetWord("PickFirstPointByMouseTips"));
            frm_main.UseSelectMode();

        }
        /// <summary>
        /// 选中点
        /// </summary>
        /// <param name="pickedPoint"></param>
        private void GetPointCallBack(Point3D pickedPoint)
        {
            var sp=frm_main.GetNearestStudyPoints(pickedPoint);
            if (sp==null)
            {
                return;
            }
            frm_main.HightLigthPoint(pickedPoint);
            // Which slot a pick fills depends on the shared BLL state: if ConvergenceMate1 is
            // already set when the command starts, the first accepted pick completes a pair.
            if (frm_main.BLL.ConvergenceMate1==null)
            {
                frm_main.BLL.ConvergenceMate1 = sp;
                frm_main.MessageShow(FormatHelper.GetWord("Pick") + sp.POINT_NAME+","+ FormatHelper.GetWord("PickSecondPointByMouseTips"));
                pickPoint= frm_main.DrawSupportPoint(pickedPoint, Brushes.LightGreen);
            }
            else
            {
                frm_main.BLL.ConvergenceMate2 = sp;
                var item= frm_main.BLL.AddConvergenceMate();
                // A null result from the BLL means no pair was added, so no line is drawn, but the
                // marker is still removed and the command still ends.
                if (item!=null)
                {
                    frm_main.DrawNewConvergenceLinesLine(item); 
                }
                frm_main.Remove(pickPoint);
                frm_main.ExecuteCommand(new NoneCommand(frm_main));
            }
        }

        /// <summary>
        /// Raised only from Cancel, not when a pair is completed through the second pick.
        /// </summary>
        public Action OnCommandCancel { set; get; }
    }


}
