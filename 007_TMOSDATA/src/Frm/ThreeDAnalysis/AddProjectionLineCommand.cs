/*
 * Lets the user define a projection line by clicking two points in the 3D view. Do sets a cross
 * cursor and select mode, and routes each pick to GetPointCallBack. The first pick fills the BLL
 * start coordinates and leaves a light-green marker. The second pick fills the end coordinates,
 * asks the BLL for the line, draws it and hands control to a NoneCommand. A double-click leaves
 * the same way without a second point, and Cancel reverses what Do set up and removes the marker.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public class AddProjectionLineCommand : BaseCommand, I3DCommand
    {
        /// <summary>
        /// Marker returned by DrawSupportPoint for the first pick. Null means no start point yet,
        /// so it chooses the branch in GetPointCallBack, and it is what Cancel removes.
        /// </summary>
        private object pickPoint=null;

        public AddProjectionLineCommand(Frm_Main frm_main) : base(frm_main)
        {
        }
        /// <summary>
        /// Each step reverses one in Do, so the view stops sending picks and double-clicks here.
        /// OnCommandCancel is raised last, once the view is back to normal.
        /// </summary>
        public void Cancel()
        {
            frm_main.GetPointCallBack = null;
            frm_main.Remove(pickPoint);
            frm_main.SetCursor(System.Windows.Input.Cursors.Arrow);
            frm_main.MouseDoubleClick -= Frm_main_MouseDoubleClick;
            frm_main.ExitSelectMode();
            OnCommandCancel?.Invoke();
        }

        public Action OnCommandCancel { get; set; }

        public void Do()
        {
          frm_main.SetCursor(System.Windows.Input.Cursors.Cross);
            frm_main.GetPointCallBack = GetPointCallBack;
            frm_main.MouseDoubleClick += Frm_main_MouseDoubleClick;
            frm_main.MessageShow(QuariLor.FormatHelper.GetWord( "PickFirstPointByMouseTips")+ ","+QuariLor.FormatHelper.GetWord("DoubleClickToExist"));
            frm_main.UseSelectMode();
        }

        private void Frm_main_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            frm_main.ExitSelectMode();
            frm_main.ExecuteCommand(new NoneCommand(frm_main));

        }

        /// <summary>
        /// Each pick snaps in priority order: nearest study point, else nearest support point, else
        /// the raw click. Coordinates are stored as N from Y, E from X and Z from Z, so a raw pick
        /// at X=10, Y=20, Z=5 gives StartE=10, StartN=20, StartZ=5.
        /// </summary>
        private void GetPointCallBack(Point3D pickedPoint)
        {
            StudyPoint sp = frm_main.GetNearestStudyPoints(pickedPoint);
            if (pickPoint==null)
            {
                if(sp!=null)
                {
                    frm_main.BLL.StartN = sp.N;
                    frm_main.BLL.StartE = sp.E;
                    frm_main.BLL.StartZ = sp.Z;
                    frm_main.HightLigthPoint(pickedPoint);
                    frm_main.MessageShow(QuariLor.FormatHelper.GetWord("Pick") + sp.POINT_NAME + "," + QuariLor.FormatHelper.GetWord("PickSecondPointByMouseTips") + "," + QuariLor.FormatHelper.GetWord("DoubleClickToExist"));
                }
                else
                {
                    // Only snapped picks are highlighted; a raw pick is stored without
                    // HightLigthPoint.
                    Point3D? p = frm_main.GetNearestSupportPoint(pickedPoint);
                    if(!p.HasValue)
                    {
                        frm_main.BLL.StartN = pickedPoint.Y;
                        frm_main.BLL.StartE = pickedPoint.X;
                        frm_main.BLL.StartZ = pickedPoint.Z;
                    }
                    else
                    {
                        frm_main.BLL.StartN = p.Value.Y;
                        frm_main.BLL.StartE = p.Value.X;
                        frm_main.BLL.StartZ = p.Value.Z;
                        frm_main.HightLigthPoint(pickedPoint);
                    }
                    frm_main.MessageShow(QuariLor.FormatHelper.GetWord("PickSecondPointByMouseTips") + "," + QuariLor.FormatHelper.GetWord("DoubleClickToExist"));
                }
                // The marker sits at the click position, not the snapped coordinates. Once it is
                // non-null, the next pick is taken as the end point.
                pickPoint = frm_main.DrawSupportPoint(pickedPoint, System.Windows.Media.Brushes.LightGreen);
            }
            else
            {
                if (sp != null)
                {
                    frm_main.BLL.EndN = sp.N;
                    frm_main.BLL.EndE = sp.E; 
                    frm_main.BLL.EndZ = sp.Z;
                    frm_main.MessageShow(QuariLor.FormatHelper.GetWord("Pick") + sp.POINT_NAME + "," + QuariLor.FormatHelper.GetWord("FinishOperation") + " ");
                }
                else
                {
                    Point3D? p = frm_main.GetNearestSupportPoint(pickedPoint);
                    if (!p.HasValue)
                    {
                        frm_main.BLL.EndN = pickedPoint.Y;
                        frm_main.BLL.EndE = pickedPoint.X;
                        frm_main.BLL.EndZ = pickedPoint.Z;
                    }
                    else
                    {
                        frm_main.BLL.EndN = p.Value.Y;
                        frm_main.BLL.EndE = p.Value.X;
                        frm_main.BLL.EndZ = p.Value.Z;
                        frm_main.HightLigthPoint(pickedPoint);
                    }
                }
                // Runs only after both Start and End have been written. A null result draws
                // nothing, but the command still ends below.
                SectionThreeD line =frm_main.BLL.AddProjectLine();
                if(line!=null)
                {
                    frm_main.DrawProjectLine(line);
                }
                frm_main.ExitSelectMode();
                frm_main.ExecuteCommand(new NoneCommand(frm_main));
            }
        }



    }
}
