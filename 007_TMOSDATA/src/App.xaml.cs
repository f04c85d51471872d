/*
 * Sets up the application's language and first window at startup and logs unhandled exceptions
 * from the UI thread and from other threads. The UI-thread handler keeps the application running,
 * while the domain handler exits the process unless a debugger is attached. TestVTK is a
 * standalone viewer for one project's tunnel sections and deformation vectors, drawn when its
 * window loads.
 */
using QuariLor;
using AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TMOS;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using TsControlor;
using WPF.VTK;
using Color = System.Drawing.Color;

namespace TMOS_DATA
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The error is logged first so the message box can point the user to ErrorLogPath.
            // Setting Handled stops WPF from ending the application on this exception.
            ErrorLogProccessor.WriteErrorLog(e.Exception);
            MessageBox.Show(FormatHelper.GetFormatString("ProgramErrorHappendFormat", ErrorLogProccessor.ErrorLogPath));
            e.Handled = true;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string s = TSCSTR.Initial;
            string p = QUARILORCONSTSTRING.Initial;
            // Languages load before StartupUri is set, so the main window is built with the
            // configured language; the open-mode window (compatible or complete) opens it.
            LanguageTool.LoadLanguages();
            LanguageTool.LoadLanguage(Config.Language);
            this.StartupUri = new Uri("Frm/Frm_SelectFmosDataOpenMode.xaml", UriKind.RelativeOrAbsolute);
            // The dispatcher handler covers only exceptions raised on the UI thread, so this
            // handler catches those thrown on other threads.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            // ExceptionObject is typed as object; if it is not an Exception, nothing is logged,
            // but the exit below still happens.
            if (e.ExceptionObject is Exception Ex)
            {
                ErrorLogProccessor.WriteThreadErrorLog(Ex);
            }
            // With a debugger attached, the handler returns without exiting. Otherwise the process
            // ends at once with exit code 0.
            if (!Debugger.IsAttached)
            {
                Environment.Exit(0);
            }

        }


        /// <summary>
        /// 测试交叉断面法拟合的隧道线型数据
        /// </summary>
        public static void TestVTK()
        {
            var BLL = new ThreeDAnalysisBLL();

            // The test reads a fixed project database and task ID 1.
            BLL.SelectProj = new TMOSProject() { DBName = "f20210603171513r" };
            BLL.Task = new TMOSTask() { ID = 1 };

            var vtkHelper = new VTKMap3D();
            var window = new System.Windows.Window { Content = vtkHelper };
            // Drawing waits until the window has loaded, so the VTK control exists before shapes
            // are added to it.
            window.Loaded += (s, e) =>
            {

                vtkHelper.MapShapeWidth = BLL.SelectDisplayStudyPoints.Select(t => QuariLor.CoorConvert.FourParmeterTool.ConvertToPoint(t)).GetFittestPointSize();
                foreach (var item in BLL.SelectDisplayStudyPoints)
                {
                    vtkHelper.DrawPoint(item, Color.Blue.GetBytes());
                    vtkHelper.DrawText(item, item.POINT_NAME, Color.Red.GetBytes());
                }
                foreach (var item in BLL.Sections)
                {
                    // Only sections fitted as tunnels get a cylinder. Other fit types are skipped.
                    if (item.FitType != FitType.Tunnel)
                    {
                        continue;
                    }
                    List<Coordinate> points = new List<Coordinate>();

                    foreach (var point in item.PointMembers)
                    {
                        Coordinate coordinate = new Coordinate();
                        coordinate.N = point.StudyPoint.N;
                        coordinate.E = point.StudyPoint.E;
                        coordinate.Z = point.StudyPoint.Z;
                        points.Add(coordinate);
                    }
                   // The section's points are fitted to a tunnel, given as two axis points and a
                   // radius. A failed fit skips that section without drawing anything.
                   CommonExecuteResult<TunnelD> tunnelRes= BLL.GetTunnel(points.ToList());
                    if (!tunnelRes.IsSuccess)
                    {
                        continue;
                    }
                    vtkHelper.DrawTunnel(tunnelRes.Content.CoordP1,tunnelRes.Content.CoordP2,tunnelRes.Content.Radius,Color.Gray.GetBytes());
                }

                // The handler is attached before BLL.Ver(true) is called, so it is in place for
                // any update that call raises.
                BLL.VectorsUpdated += (vectors) =>
                {
                    // The longest vector (MaxVerLenght) is drawn 3 units long, and shorter ones
                    // are drawn in proportion. For example, with MaxVerLenght 0.006, amplify is
                    // 500, so a 0.002 vector becomes 1.0 and a 0.001 vector becomes 0.5.
                    double lineStep = 3;

                    double ArrowHeadMinVal = lineStep / 3;
                    double amplify = lineStep / BLL.MaxVerLenght;
                    foreach (var item in vectors)
                    {
                        double verlenght = item.ProjectVector.GetVectorLenght() * amplify;
                        // Arrows shorter than lineStep/3 (here 1) are raised to that length, so
                        // the 0.5 example above is drawn as 1, keeping its head visible.
                        if (verlenght < ArrowHeadMinVal)
                        {
                            verlenght = ArrowHeadMinVal;
                        }
                        Coordinate ver = VectorTool.GetCoordinateAlongVector(item.ProjectVector, item.CycCoordinate(), verlenght);

                        // Color 0 is drawn red; any other value is drawn blue.
                        var arrow = vtkHelper.DrawArrow(item.StudyPoint, ver
                               , item.Color == 0 ? Color.Red.GetBytes() : Color.Blue.GetBytes());
                    }
                };
                BLL.Ver(true);

                vtkHelper.Zoom();
            };
            // The counter i is captured by the handler and kept across key presses. Each press
            // moves to the next section and wraps to 0 after the last one.
            int i = 0;
            double maxLenght = BLL.StudyPoints.GetMaxDistance();
            window.KeyDown += (ss, ee) =>
            {
                var item = BLL.Sections[i];
                if (item.FitType == FitType.Tunnel)
                {
                    // The zoom factor is the largest distance between study points divided by the
                    // section's length. For example, 200 / 10 zooms by 20. Non-tunnel sections
                    // still advance i but are not zoomed to.
                    vtkHelper.ZoomAt(item.GetCenter().ToXYZArray(), maxLenght / item.GetLenght());
                }
                i++;
                if (i >= BLL.Sections.Count)
                {
                    i = 0;
                }
            };
            window.ShowDialog();

        }
    }
}
