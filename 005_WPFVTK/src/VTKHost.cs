using Kitware.VTK;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static WPF.VTK.VTKHost;

namespace WPF.VTK
{
    public class VTKHost : Form
    {
        private RenderWindowControl renderWindowControl;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.renderWindowControl = new Kitware.VTK.RenderWindowControl();
            this.SuspendLayout();
            // 
            // renderWindowControl
            // 
            this.renderWindowControl.AddTestActors = false;
            this.renderWindowControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.renderWindowControl.BackColor = System.Drawing.Color.White;
            this.renderWindowControl.Location = new System.Drawing.Point(1, 1);
            this.renderWindowControl.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.renderWindowControl.Name = "renderWindowControl";
            this.renderWindowControl.Size = new System.Drawing.Size(798, 448);
            this.renderWindowControl.TabIndex = 0;
            this.renderWindowControl.TestText = null;
            // 
            // VTKHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.renderWindowControl);
            this.Name = "VTKHost";
            this.Text = "VTKHost";
            this.ResumeLayout(false);
        }

        //是否是2D模式
        public bool IsUse2DStyle { get; set; } = true;


        [Description("也要设置为全局，不然会报错")]
        vtkInteractorObserver vtkInteractorStyleImage;
        vtkInteractorObserver orglInteractorStyle;

        #region 初始化
        public VTKHost()
        {
            InitializeComponent();
            this.renderWindowControl.Load += new System.EventHandler(this.RenderWindowControl1_Load);
        }
        #endregion

        #region 属性
        [Description("渲染器。一个渲染器内可以有多个Actor")]
        public vtkRenderer Render { get; private set; }

        [Description("渲染器窗口。一个窗口可以含有多个vtkRenderer。renderWindowControl.RenderWindow获得")]
        public vtkRenderWindow RenderWindow { get; private set; }

        public vtkCamera Camera { get; private set; }
        #endregion

        #region 事件处理
        private void RenderWindowControl1_Load(object sender, EventArgs e)
        {
            #region 初始化
            this.Render = renderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            this.RenderWindow = renderWindowControl.RenderWindow;

            this.SetBackground(Color.SteelBlue);
            OnLoadDraw?.Invoke(this);

            this.RenderWindow.SetSize(250, 250);
            this.RenderWindow.Render();

            this.Camera = this.Render.GetActiveCamera();
            this.Camera.Zoom(1.5);

            this.AddXYZAxisLegend();
            haveInitial = true;
            #endregion

            #region 交互
            if (IsUse2DStyle)
            {
                this.Camera.SetParallelProjection(1);
                this.ReSetCameraToCADStyle();
            }
            else
            {
                this.SetStyle();
            }
            #endregion

        }

        private void SetStyle()
        {
            orglInteractorStyle = RenderWindow.GetInteractor().GetInteractorStyle();
       
            var vtkInteractorStyle3D = RenderWindow.GetInteractor();

            vtkInteractorStyle3D.MouseWheelBackwardEvt += interactor_MouseWheelBackwardEvt;
            vtkInteractorStyle3D.MouseWheelForwardEvt += interactor_MouseWheelForwardEvt;
            vtkInteractorStyle3D.RightButtonPressEvt += OriginMoveEvt;
            vtkInteractorStyle3D.LeftButtonPressEvt += interactor_LeftButtonDownEvt;
            vtkInteractorStyle3D.LeftButtonReleaseEvt += interactor_LeftButtonRealeaseEvt;
            vtkInteractorStyle3D.MouseMoveEvt += interactor_MouseMoveEvt;

            //执行选择
            ExecuteCmd(new SingleSelect3DCommand());
        }

        public Action<VTKHost> OnLoadDraw { get; set; }
        #endregion

        #region 设置
        #region 设置background
        [Description("设置背景颜色")]
        public void SetBackground(Color color)
        {
            this.Render.SetBackground(1, 1, 1);
            this.Render.SetBackground2(color.R * 1.0 / 255, color.G * 1.0 / 255, color.B * 1.0 / 255);
            this.Render.SetGradientBackground(true);
        }

        [Description("在窗口中绘制类似于水印的注释。x、y是相对于视图的左下角的")]
        public vtkTextActor DrawNoteText(double x, double y, string text, Color color)
        {
            vtkTextActor vtkText = new vtkTextActor();
            vtkText.SetPosition(x, y);
            vtkText.GetTextProperty().SetColor(color.R / 255.0, color.G / 255.0, color.B / 255.0);//设置文字颜色
            vtkText.GetTextProperty().SetFontSize(21);
            vtkText.SetInput(text);
            this.Render.AddActor2D(vtkText);
            return vtkText;
        }
        #endregion

        #region 设置坐标轴
        [Description("坐标轴的处理器")]
        vtkOrientationMarkerWidget vtkOrientationMarkerWidget;
        [Description("坐标轴的展示器")]
        vtkAxesActor vtkAxesActor;

        [Description("设置坐标轴图例，在renderWindow.Render()前就要设置")]
        void AddXYZAxisLegend()
        {
            vtkAxesActor = vtkAxesActor.New();
            vtkOrientationMarkerWidget = vtkOrientationMarkerWidget.New();
            vtkOrientationMarkerWidget.SetOrientationMarker(vtkAxesActor);
            vtkOrientationMarkerWidget.SetInteractor(this.RenderWindow.GetInteractor());
            vtkOrientationMarkerWidget.SetViewport(0.8, 0.8, 1, 1);
            vtkOrientationMarkerWidget.SetEnabled(1);
            vtkOrientationMarkerWidget.InteractiveOn();
            vtkOrientationMarkerWidget.EnabledOn();
        }
        #endregion
        #endregion

        #region 一些绘制的例子
        public void TestDrawNoteText()
        {
            this.DrawNoteText(10, 10, "Remark", Color.Black);
        }

        public void TestDrawBalls()
        {
            for (int x = -50; x < 50; x += 10)
            {
                for (int y = -50; y < 50; y += 10)
                {
                    for (int z = -50; z < 50; z += 10)
                    {
                    }
                }
            }
        }

        public void TestDrawPoints()
        {
            double[,] points = new double[125000, 3];
            int index = 0;
            for (int x = -50; x < 50; x += 10)
            {
                for (int y = -50; y < 50; y += 10)
                {
                    for (int z = -50; z < 50; z += 10)
                    {
                        points[index, 0] = x;
                        points[index, 1] = y;
                        points[index, 2] = z;
                        index++;
                    }
                }
            }
            DrawPoints(points, 125000, ConvertTool.GetBytes(Color.Red), 10);
        }

        public void TestDrawFace()
        {
            this.DrawFace(new double[,] { { 0, 0, 1 }, { 10, 0, 2 }, { 10, 10, 2 }, { 0, 10, 1 } }, 4, ConvertTool.GetBytes(Color.Red));
        }
        #endregion

        #region Draw3D
        [Description("示例代码")]
        private void RenderWindowControl1_Load1(object sender, EventArgs e)
        {
            //绘制一个球
            vtkSphereSource sphere = vtkSphereSource.New();
            sphere.SetThetaResolution(8);
            sphere.SetPhiResolution(16);
            vtkShrinkPolyData shrink = vtkShrinkPolyData.New();
            shrink.SetInputConnection(sphere.GetOutputPort());
            shrink.SetShrinkFactor(0.9);
            vtkPolyDataMapper map = vtkPolyDataMapper.New();
            map.SetInputConnection(shrink.GetOutputPort());

            vtkActor actor = vtkActor.New();
            actor.SetMapper(map);
            actor.GetProperty().SetColor(1, 0, 0);

            vtkRenderer ren = renderWindowControl.RenderWindow.GetRenderers().GetFirstRenderer();
            vtkRenderWindow renderWindow = renderWindowControl.RenderWindow;

            ren.AddViewProp(actor);
            renderWindow.SetSize(250, 250);

            renderWindow.Render();

            vtkCamera mCamera = ren.GetActiveCamera();
            mCamera.Zoom(1.5);

        }


        public vtkActor DrawBall(double[] center, double radius, byte[] color)
        {
            double x = center[0];
            double y = center[1];
            double z = center[2];

            vtkSphereSource sphere = vtkSphereSource.New();
            sphere.SetThetaResolution(8);
            sphere.SetPhiResolution(16);
            sphere.SetRadius(radius);
            sphere.SetCenter(x, y, z);

            vtkPolyDataMapper map = vtkPolyDataMapper.New();
            map.SetInputConnection(sphere.GetOutputPort());

            vtkActor actor = vtkActor.New();
            actor.SetMapper(map);
            actor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddActor(actor);
            return actor;
        }

        [Description("绘制三维点")]
        public vtkActor DrawPoints(double[,] points, int count, byte[] color, int pointSizePixel = 10)
        {
            vtkPoints newPoints = vtkPoints.New();
            for (int i = 0; i < count; i++)
            {
                newPoints.InsertNextPoint(points[i, 0], points[i, 1], points[i, 2]);
            }

            vtkPolyData polydata = vtkPolyData.New();
            polydata.SetPoints(newPoints);

            vtkVertexGlyphFilter vertex = vtkVertexGlyphFilter.New();
            vertex.AddInput(polydata);
            vertex.Update();

            vtkPolyDataMapper map = vtkPolyDataMapper.New();
            map.SetInputConnection(vertex.GetOutputPort());

            vtkActor actor = vtkActor.New();
            actor.SetMapper(map);
            actor.GetProperty().SetPointSize(pointSizePixel);
            actor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddActor(actor);
            return actor;
        }

        public vtkActor DrawTunnel(double[] p1, double[] p2, double radius, byte[] color)
        {
            vtkLineSource line = vtkLineSource.New();
            line.SetPoint1(p1[0], p1[1], p1[2]);
            line.SetPoint2(p2[0], p2[1], p2[2]);

            vtkTubeFilter tube = vtkTubeFilter.New();
            tube.SetInputConnection(line.GetOutputPort());
            tube.SetRadius(radius);
            tube.SetNumberOfSides(50);
            tube.Update();

            vtkPolyDataMapper tubeMapper = vtkPolyDataMapper.New();
            tubeMapper.SetInputConnection(tube.GetOutputPort());

            vtkActor tubeActor = vtkActor.New();
            tubeActor.GetProperty().SetOpacity(0.5);
            tubeActor.SetMapper(tubeMapper);
            tubeActor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddActor(tubeActor);
            return tubeActor;
        }

        public vtkActor DrawArrow(double[] p1, double[] p2, double radius, byte[] color)
        {
            //圆管
            Coordinate c1 = new Coordinate(p1);
            Coordinate c2 = new Coordinate(p2);
            Coordinate intP = VectorTool.GetCoordinateAlongVector(c2 - c1, c2, 0.3);

            vtkLineSource line = vtkLineSource.New();
            line.SetPoint1(p1[0], p1[1], p1[2]);
            line.SetPoint2(p2[0], p2[1], p2[2]);
            vtkTubeFilter tube = vtkTubeFilter.New();
            tube.SetInputConnection(line.GetOutputPort());
            tube.SetRadius(0.1);
            tube.SetNumberOfSides(10);
            tube.CappingOn();
            //圆锥体
            vtkConeSource cone = vtkConeSource.New();
            cone.SetHeight(0.6);
            cone.SetRadius(0.3);
            cone.SetCenter(intP.E, intP.N, intP.Z);
            cone.SetDirection(p2[0] - p1[0], p2[1] - p1[1], p2[2] - p1[2]);

            vtkAppendPolyData append = vtkAppendPolyData.New();
            append.AddInputConnection(tube.GetOutputPort());
            append.AddInputConnection(cone.GetOutputPort());
            vtkCleanPolyData filter = vtkCleanPolyData.New();
            filter.SetInputConnection(append.GetOutputPort());
            filter.Update();
            vtkPolyDataMapper map = vtkPolyDataMapper.New();
            map.SetInputConnection(filter.GetOutputPort());

            vtkActor actor = vtkActor.New();
            actor.SetMapper(map);
            actor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddActor(actor);
            return actor;
        }

        [Description("将camera设置为CAD的风格")]
        void ReSetCameraToCADStyle()
        {
            this.SetDefaultInteractorStyle();
            this.ExecuteCmd(new MoveMapCommand());
        }

        void SetDefaultInteractorStyle()
        {
            this.orglInteractorStyle = this.RenderWindow.GetInteractor().GetInteractorStyle();
            this.Render.InteractiveOff();

            if (this.vtkInteractorStyleImage == null)
            {
                this.vtkInteractorStyleImage = Kitware.VTK.vtkInteractorStyleImage.New();
                this.RenderWindow.GetInteractor().SetInteractorStyle(this.vtkInteractorStyleImage);
                this.vtkInteractorStyleImage.MouseWheelBackwardEvt += interactor_MouseWheelBackwardEvt;
                this.vtkInteractorStyleImage.MouseWheelForwardEvt += interactor_MouseWheelForwardEvt;
                this.vtkInteractorStyleImage.RightButtonPressEvt += OriginMoveEvt;
                this.vtkInteractorStyleImage.LeftButtonPressEvt += interactor_LeftButtonDownEvt;
                this.vtkInteractorStyleImage.LeftButtonReleaseEvt += interactor_LeftButtonRealeaseEvt;
                this.vtkInteractorStyleImage.MouseMoveEvt += interactor_MouseMoveEvt;
            }
        }

        [Description("通过滚轮放大")]
        private void interactor_MouseWheelForwardEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this.CurrentCmd != null)
            {
                this.CurrentCmd.HandleMouseWheelForward(sender, e);
            }
            return;
        }

        [Description("将图片平移，使得鼠标所在的位置，为参数输入的位置。")]
        public void SetMousePosToPos(double[] mousePos)
        {
            var orgStart = GetMouseWordPosition();
            var dx = mousePos[0] - orgStart[0];
            var dy = mousePos[1] - orgStart[1];

            //屏幕的尺寸（单位是pixel）
            int[] WindowSize = this.RenderWindow.GetSize();

            //二维窗口左下角的坐标
            var orgwindowXyz = GetWordPosition(0, 0);
            //二维窗口右上角的坐标
            var lastWindowXyz = GetWordPosition(WindowSize[0], WindowSize[1]);
            var all_RealWindow_Width = lastWindowXyz[0] - orgwindowXyz[0];
            var all_RealWindow_Heigth = lastWindowXyz[1] - orgwindowXyz[1];

            //dx和dy占屏幕的比例
            var dxPercent = dx / all_RealWindow_Width;
            var dyPercent = dy / all_RealWindow_Heigth;

            double[] cameraWordPos = Camera.GetWindowCenter();
            Camera.SetWindowCenter(cameraWordPos[0] + 2 * dxPercent, cameraWordPos[1] + 2 * dyPercent);


            this.RenderWindow.Render();
            //相机移动后，一定要保证鼠标所在的位置相同
#if DEBUG
            var mousePos2 = GetMouseWordPosition();
#endif
        }

        [Description("将图片鼠标所在的位置，拉扯到屏幕中心。这个操作是不会影响相机的世界位置的。")]
        public void SetWindowCenterToMousePosition()
        {
            //获得鼠标位置（单位是pixel）
            int[] Position = this.RenderWindow.GetInteractor().GetEventPosition();
            //获得屏幕的尺寸（单位是pixel）
            int[] WindowSize = this.RenderWindow.GetSize();

            //计算鼠标的相对位置（0，1之间）
            double XPercent = Position[0] * 1.0 / WindowSize[0];
            double YPercent = Position[1] * 1.0 / WindowSize[1];

            //计算偏移量，与屏幕中心偏移了多少
            double Xoffset = 0.5 - XPercent;
            double Yoffset = 0.5 - YPercent;


            //设置图片的中心位置
            double[] cameraWordPos = this.Camera.GetWindowCenter();
            this.Camera.SetWindowCenter(cameraWordPos[0] - Xoffset * 2, cameraWordPos[1] - Yoffset * 2);

            this.RenderWindow.Render();
        }

        [Description("获得鼠标所在的世界坐标，返回(x,y,0)")]
        public double[] GetMouseWordPosition()
        {
            int[] Position = this.RenderWindow.GetInteractor().GetEventPosition();
            return GetWordPosition(Position[0], Position[1]);
        }

        [Description("将屏幕坐标转换为世界坐标，返回(x,y,0)")]
        public double[] GetWordPosition(double screenX, double screenY)
        {
            vtkCoordinate cd = vtkCoordinate.New();
            cd.SetCoordinateSystemToDisplay();
            cd.SetValue(screenX, screenY, 0);
            return cd.GetComputedWorldValue(this.Render);
        }
        [Description("通过滚轮缩小")]
        private void interactor_MouseWheelBackwardEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this.CurrentCmd != null)
            {
                this.CurrentCmd.HandleMouseWheelBackward(sender, e);
            }
            return;
        }

        [Description("通过单击右键使相机回到初始的平面图位置")]
        private void OriginMoveEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this.CurrentCmd != null)
            {
                this.CurrentCmd.HandleRightButtonDown(sender, e);
            }
            return;
        }


        private void interactor_LeftButtonDownEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this.CurrentCmd != null)
            {
                this.CurrentCmd.HandleLeftButtonDown(sender, e);
            }
        }

        private void interactor_MouseMoveEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this.CurrentCmd != null)
            {
                this.CurrentCmd.HandleMouseMove(sender, e);
            }
        }
        private void interactor_LeftButtonRealeaseEvt(vtkObject sender, vtkObjectEventArgs e)
        {
            if (this.CurrentCmd != null)
            {
                this.CurrentCmd.HandleLeftButtonUp(sender, e);
            }
        }

        public vtkActor DrawFace(double[,] ps, int count, byte[] color)
        {
            var pd = vtkPolyData.New();
            vtkPoints points = vtkPoints.New();
            points.SetNumberOfPoints(count);
            vtkCellArray cellArray = vtkCellArray.New(); ;
            cellArray.Allocate(1, count);
            cellArray.InsertNextCell(count);
            for (int i = 0; i < count; i++)
            {
                points.SetPoint(i, ps[i, 0], ps[i, 1], ps[i, 2]);
                cellArray.InsertCellPoint(i);
            }
            pd.Initialize();
            pd.SetPolys(cellArray);
            pd.SetPoints(points);

            vtkPolyDataMapper pdm = vtkPolyDataMapper.New();
            pdm.SetInput(pd);

            vtkActor faceActor = vtkActor.New();
            faceActor.SetMapper(pdm);
            faceActor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddViewProp(faceActor);
            return faceActor;
        }


        [Description("绘制平面三角形")]
        public vtkActor DrawTriangle(double[] xyz, double edgeLenght, byte[] color)
        {
            double x = xyz[0];
            double y = xyz[1];
            double z = xyz[2];

            double _Angle = Math.PI / 6;
            //底边长计算
            double _a = edgeLenght * 0.5;
            //高计算
            double _h = _a * Math.Tan(_Angle);
            //三个点的坐标
            return this.DrawFace(new double[,] {
                                                   { x-_a,y-_h,z},
                                                   { x+_a,y-_h,z},
                                                   { x,y+_h*2,z}
                                                , }, 3, color);
        }

        [Description("绘制平面圆形")]
        public vtkActor DrawCircle(double[] centerXyz, double radius, byte[] color)
        {
            int dimer = 1;//度
            int times = 360 / dimer;//点的数量
            double[,] points = new double[times, 3];

            double x = centerXyz[0];
            double y = centerXyz[1];
            double z = centerXyz[2];

            int angel = 0;
            int index = 0;//下标
            while (angel < 360)
            {
                var x1 = x + radius * Math.Cos(angel / 180.0 * Math.PI);
                var y1 = y + radius * Math.Sin(angel / 180.0 * Math.PI);
                points[index, 0] = x1;
                points[index, 1] = y1;
                points[index, 2] = z;

                angel += dimer;
                index++;
            }
            return DrawFace(points, times, color);
        }

        [Description("绘制二维点")]
        public vtkActor DrawPoint2D(double[] xyz, bool isTriangle, byte[] color)
        {
            if (isTriangle)
            {
                double edgeLength = this.MapShapeWidth * 1.732;
                return this.DrawTriangle(xyz, edgeLength, color);
            }
            else
            {
                return this.DrawCircle(xyz, MapShapeWidth, color);
            }
        }

        public vtkActor DrawText(double[] p1Xyz, string text, byte[] color)
        {
            return this.DrawText(p1Xyz, text, MapShapeWidth, color);
        }



        private double[][] GetVectorLines(double[] p1p2Xyz, double? arrowLenght = null)
        {
            arrowLenght = arrowLenght ?? MapShapeWidth / 6;
            var a = arrowLenght.Value;//箭头长度

            double x1 = p1p2Xyz[1], y1 = p1p2Xyz[0], z1 = p1p2Xyz[2];
            double x2 = p1p2Xyz[4], y2 = p1p2Xyz[3], z2 = p1p2Xyz[5];
            double azi = AngCoordCaculater.GetAzimuth(x1, y1, x2, y2);
            double azi1 = AngCoordCaculater.CastAzimuth(azi + 150);
            double azi2 = AngCoordCaculater.CastAzimuth(azi + 210);
            var x3 = y2 + AngCoordCaculater.CaldE(azi1, a);
            var y3 = x2 + AngCoordCaculater.CaldN(azi1, a);

            var x4 = y2 + AngCoordCaculater.CaldE(azi2, a);
            var y4 = x2 + AngCoordCaculater.CaldN(azi2, a);

            var xyzs = new double[][]
            {
                new double[]{y1,x1,0,y2,x2,0},//线段部分
                new double[]{y2,x2,0,x3,y3,0},
                new double[]{y2,x2,0,x4,y4,0}
            };
            return xyzs;
        }
        #endregion

        #region 涉及命令的操作
        [Description("当前正在执行的命令")]
        IVTK2DCommand CurrentCmd { get; set; }

        public void ExecuteCmd(IVTK2DCommand cmd)
        {
            //绘制之前，要保证已经初始化了
            if (!haveInitial)
            {
                return;
            }
            if (CurrentCmd != null)
                CurrentCmd.Cancel();

            cmd.VTKHost = this;
            CurrentCmd = cmd;
            CurrentCmd.Do();
        }

        bool haveInitial = false;

        #endregion

        public vtkActor DrawLine(double[] p1Xyz, double[] p2Xyz, byte[] color)
        {
            vtkLineSource line = vtkLineSource.New();
            line.SetPoint1(p1Xyz[0], p1Xyz[1], p1Xyz[2]);
            line.SetPoint2(p2Xyz[0], p2Xyz[1], p2Xyz[2]);
            line.Update();

            vtkDataSetMapper lineMapper = vtkDataSetMapper.New();
            lineMapper.SetInputConnection(line.GetOutputPort());

            vtkActor lineactor = vtkActor.New();
            lineactor.SetMapper(lineMapper);
            lineactor.GetProperty().SetLineWidth(0.5f);
            lineactor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddActor(lineactor);
            return lineactor;
        }

        [Description("一次性绘制多个向量，vectors：6列，P1坐标与P2坐标")]
        public vtkActor DrawVectors(IEnumerable<double[]> vectors, byte[] color)
        {
            List<double[]> renderLines = new List<double[]>(vectors.Count() * 3);

            foreach (var v in vectors)
            {
                renderLines.AddRange(this.GetVectorLines(v));
            }
            return DrawLines(renderLines, color);
        }

        [Description("一次性绘制多条线，lines：6列，P1坐标与P2坐标")]
        public vtkActor DrawLines(IEnumerable<double[]> lines, byte[] color)
        {
            var width = 0.5;

            vtkCellArray colorsCell = vtkCellArray.New();
            vtkPoints points = vtkPoints.New();

            //每个线就是一个line   每两个点就是一根线
            int index = 0;
            foreach (var line in lines)
            {
                points.InsertPoint(index, line[0], line[1], line[2]);
                points.InsertPoint(index + 1, line[3], line[4], line[5]);
                colorsCell.InsertNextCell(2);
                colorsCell.InsertCellPoint(index);
                colorsCell.InsertCellPoint(index + 1);
                index += 2;
            }

            var polyData = vtkPolyData.New();
            polyData.SetPoints(points);
            polyData.SetLines(colorsCell);

            vtkPolyDataMapper mapper = vtkPolyDataMapper.New();
            mapper.SetInput(polyData);
            var actor = vtkActor.New();
            actor.SetMapper(mapper);
            actor.GetProperty().SetLineWidth((float)width);
            actor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            this.Render.AddActor(actor);
            return actor;
        }

        public vtkActor DrawText(double[] p1Xyz, string text, double size, byte[] color, bool appendOneSize)
        {
            if (appendOneSize)
            {
                p1Xyz[0] += size * 0.5;
                p1Xyz[1] += size * 0.5;
            }
            return DrawText(p1Xyz, text, size, color);
        }

        vtkActor DrawText(double[] p1Xyz, string text, double size, byte[] color)
        {
            //相机朝向一致
            var fol = vtkFollower.New();
            fol.SetPosition(p1Xyz[0], p1Xyz[1], p1Xyz[2]);
            fol.SetScale(size, size, size);
            var vectorText = vtkVectorText.New();
            vectorText.SetText(text);
            var Mapper = vtkPolyDataMapper.New();
            Mapper.SetInputConnection(vectorText.GetOutputPort());
            fol.SetMapper(Mapper);
            fol.GetProperty().SetLineWidth(1);
            fol.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
            Render.AddActor(fol);
            return fol;
        }


        #region 地图对象Shap的大小，对象的间距
        [Description("地图上实际点的宽度")]
        double mapShapeWidth = 2.0;

        public event Action<double> OnMapShapeWidthChanged;

        public double MapShapeWidth
        {
            get
            {
                return mapShapeWidth;
            }
            set
            {
                mapShapeWidth = value;
                OnMapShapeWidthChanged?.Invoke(value);
            }
        }
        #endregion

        public void Remove(params vtkActor[] vtkActors)
        {
            foreach (var ac in vtkActors)
            {
                var map = ac.GetMapper();
                map?.Dispose();
                ac.SetVisibility(0);
                ac.VisibilityOff();

                //移除所有可以处理vtkActor发生的事件
                ac.RemoveAllHandlersForAllEvents();
                ac.RemoveConsumer(null);
                ac.RemoveAllObservers();
                ac.ReleaseGraphicsResources(this.RenderWindow);
                Render.RemoveActor(ac);
                ac.Dispose();
            }

            Render.Render();
        }

        public void ZoomAllXoy()
        {
            this.Camera.SetPosition(0, 0, 0);//也是阳光的位置，朝向为(0,0,-1)平行光
            this.Camera.SetFocalPoint(0, 0, -1);
            this.Camera.SetViewUp(0, 1, 0);//y轴朝上 必须有，否则，还是进入3D效果

            this.Camera.SetWindowCenter(0, 0);

            this.ZoomAuto();
        }

        double zoomAutoScale = 1;

        public void ZoomAuto()
        {
            this.Render.ResetCamera();
            this.RenderWindow.Render();
            this.zoomAutoScale = this.Camera.GetParallelScale();
        }

        [Description("Zoom到某个位置，scale是相对于全部显示时的放大倍数")]
        public void ZoomAt(double[] position, double scale)
        {

            Camera.SetFocalPoint(position[0], position[1], position[2]);

            var currScale = this.Camera.GetParallelScale();
            var addScale = (scale * currScale) / zoomAutoScale;//这里必须重新记载，因为会被修改
            this.Camera.Zoom(addScale);
        }

        public void ZoomAdd()
        {
            this.Camera.Zoom(1.1);
            this.Render.Render();
        }

        public void ZoomRe()
        {
            this.Camera.Zoom(0.9);
            this.Render.Render();
        }

        class style : vtkInteractorStyleTrackballCamera
        {
            public override void OnMouseMove()
            {
                base.OnMouseMove();
            }
        }

    }
}
