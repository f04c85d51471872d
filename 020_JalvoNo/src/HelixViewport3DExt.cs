/*
 * Wraps a Helix Toolkit viewport in a WPF control that draws points, lines, faces, primitives,
 * loaded models, grids, axes and 2D overlay labels, and reports picked or hovered 3D positions. A
 * single origin offset, set by SetCenter, is subtracted from every coordinate before it reaches
 * the scene and added back to positions reported through GetPointEvent and OnMouseMoveII, so
 * callers keep working in their own coordinates. Overlay shapes and text sit on a Canvas over the
 * viewport, and a per-frame rendering handler projects each one's stored 3D position to screen
 * pixels. The grid, axis, light and keyed point groups are held in fields so that redrawing one
 * replaces the previous instance.
 */
using JalvoNo.Visual3DModel;
using HelixToolkit.Wpf;
using MathNet.Numerics.Statistics;
using QuariLor;
using QuariLor.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using TaldefenGeometryGroup = QuariLor.Geometry.FmosGeometryGroup;
using TaldefenPolygon = QuariLor.Geometry.FmosPolygon;

//对HelixViewport3D进行优化
namespace JalvoNo
{
    public class HelixViewport3DExt : UserControl
    {
        //加载一些预设值的背景光影
        public static LinearGradientBrush LightGreenBackground = new LinearGradientBrush
        {
            StartPoint = new Point(0.5, 0),
            EndPoint = new Point(0.5, 1)
        }.Apply((brush) =>
        {
            brush.GradientStops.Add(new GradientStop
            {
                Offset = 0,
                Color = Colors.White
            });
            brush.GradientStops.Add(new GradientStop
            {
                Offset = 0.5,
                Color = Color.FromRgb(224, 255, 255)
            });
        });

        /// <summary>
        /// Same layout as LightGreenBackground, with light gray for the lower half.
        /// </summary>
        public static LinearGradientBrush GrayBackground = new LinearGradientBrush
        {
            StartPoint = new Point(0.5, 0),
            EndPoint = new Point(0.5, 1)
        }.Apply((brush) =>
        {
            brush.GradientStops.Add(new GradientStop
            {
                Offset = 0,
                Color = Colors.White
            });
            brush.GradientStops.Add(new GradientStop
            {
                Offset = 0.5,
                Color = Colors.LightGray
            });
        });

        /// <summary>
        /// Origin offset subtracted from every drawn coordinate and added back to picked or hovered
        /// positions; it starts at zero, so coordinates pass through unchanged until SetCenter is
        /// called.
        /// </summary>
        private Vector3D basic = new Vector3D();

        /// <summary>
        /// Only affects objects drawn after the call; anything already in the scene keeps the
        /// offset that was current when it was added.
        /// </summary>
        public void SetCenter(double x, double y, double z)
        {
            basic = new Vector3D(x, y, z);
        }
        /// <summary>
        /// The light visual added by SetDirectionalLight, kept so a later call can remove it and
        /// the scene keeps a single light from this method.
        /// </summary>
        private Visual3D currentLight;

        private void SetDefaultLight()
        {
            SetDirectionalLight();
        }

        public void SetDirectionalLight()
        {
            // Removing the previous light first means repeated calls replace rather than stack
            // lights.
            if (currentLight != null)
            {
                helixViewport3D.Children.Remove(currentLight);
            }
            var light = new Model3DGroup();
            light.Children.Add(new DirectionalLight
            {
                Color = Colors.White,
                Direction = new Vector3D(0, 0, -1),
            });
            var lightModelVisual3D = new ModelVisual3D()
            {
                Content = light
            };
            currentLight = lightModelVisual3D;
            helixViewport3D.Children.Add(lightModelVisual3D);
        }

        public void UseSmoothFirst()
        {
            // ProcessRenderMode is process-wide, so this affects every WPF window in the
            // application, not just this control.
            RenderOptions.ProcessRenderMode = RenderMode.Default;
        }
        public HelixViewport3D GetRender()
        {
            return helixViewport3D;
        }
        /// <summary>
        /// Named point groups used by DrawPoint2 and Remove(Point3D, string); each key maps to one
        /// PointsVisual3D that is added to the viewport once, when the key first appears.
        /// </summary>
        Dictionary<string, PointsVisual3D> pointsGroup = new Dictionary<string, PointsVisual3D>();
        public HelixViewport3DExt()
        {
            // The Grid stacks its children in the same cell, so the overlay canvas added after the
            // viewport is drawn on top of it.
            Content = hostGrid = new Grid();

            helixViewport3D = new HelixViewport3D();
            hostGrid.Children.Add(helixViewport3D); // this adds the viewport to the visual tree!

            // create an overlay canvas for 2D elements
            overlayCanvas = new Canvas() { IsHitTestVisible = false, ClipToBounds = false };
            hostGrid.Children.Add(overlayCanvas);

            // Runs on every WPF frame for the control's lifetime to keep overlay elements aligned
            // with the moving camera.
            CompositionTarget.Rendering += CompositionTargetRendering;
            SetDefaultLight();
            // Only the mouse-down handler is wired here; the mouse-move handler is attached in
            // SetParmeterAsGisVersion.
            helixViewport3D.MouseDown += HelixViewport3D_MouseDown;
        }
        /// <summary>
        /// Applies the Z-up top-down camera and hover reporting, then the light green background.
        /// </summary>
        public void DefualtInitial()
        {
            SetParmeterAsGisVersion();
            Background = LightGreenBackground;
        }
        /// <summary>
        /// Raised on mouse down with the nearest scene point under the cursor, translated back into
        /// caller coordinates by adding the origin offset.
        /// </summary>
        public event Action<HelixViewport3DExt, Point3D> GetPointEvent;
        private void HelixViewport3D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(helixViewport3D);
            // FindNearestPoint hit-tests the scene and returns null when the click lands on empty
            // space, in which case no event is raised.
            var res = helixViewport3D.FindNearestPoint(pos);
            if (res.HasValue)
            {
                GetPointEvent?.Invoke(this, res.Value + basic);
            }
        }

        /// <summary>
        /// Raised on every mouse move over the viewport with the cursor's 3D position in caller
        /// coordinates, or null when the viewport has none.
        /// </summary>
        public event Action<HelixViewport3DExt, Point3D?> OnMouseMoveII;

        /// <summary>
        /// 二次开发使用
        /// </summary>
        public void SetParmeterAsGisVersion()
        {
            // Z is the model's up axis, as in surveying data, while the camera looks straight down
            // -Z with +Y pointing up on screen.
            helixViewport3D.ModelUpDirection = new Vector3D(0, 0, 1);
            helixViewport3D.ZoomExtentsWhenLoaded = true;
            helixViewport3D.ShowCoordinateSystem = true;
            // Each call attaches the mouse-move handler again.
            helixViewport3D.MouseMove += HelixViewport3D_MouseMove;
            helixViewport3D.Camera.UpDirection = new Vector3D(0, 1, 0);
            helixViewport3D.Camera.LookDirection = new Vector3D(0, 0, -1);
        }

        /// <summary>
        /// Only rotation and panning are toggled; zoom stays as it was.
        /// </summary>
        public void SetCameraMoveable(bool value)
        {
            //是否允许移动和拉伸视角
            helixViewport3D.CameraController.IsRotationEnabled = value;
            helixViewport3D.CameraController.IsPanEnabled = value;
        }

        public void SetOrthographicCamera()
        {
            var c = new OrthographicCamera();

            // The starting position and 100-unit width are provisional: ZoomExtents right after
            // refits the camera to the scene's bounds.
            c.Position = new Point3D(0, 0, 200);
            c.LookDirection = new Vector3D(0, 0, -1);
            c.UpDirection = new Vector3D(0, 1, 0);
            c.Width = 100;

            helixViewport3D.Camera = c;
            helixViewport3D.ZoomExtents(0);
        }

        /// <summary>
        /// Builds a fresh brush with the same stops as LightGreenBackground instead of sharing the
        /// static instance.
        /// </summary>
        public void UseDefaultBackgroud()
        {
            var brush = new LinearGradientBrush { StartPoint = new Point(0.5, 0), EndPoint = new Point(0.5, 1) };
            brush.GradientStops.Add(new GradientStop
            {
                Offset = 0,
                Color = Colors.White
            });
            brush.GradientStops.Add(new GradientStop
            {
                Offset = 0.5,
                Color = Color.FromRgb(224, 255, 255)
            });
            Background = brush;
        }

        /// <summary>
        /// Helix only updates CursorPosition while this is true, so OnMouseMoveII reports positions
        /// only when it is enabled.
        /// </summary>
        public bool CalculateCursorPosition { get { return helixViewport3D.CalculateCursorPosition; } set { helixViewport3D.CalculateCursorPosition = value; } }
        /// <summary>
        /// CursorPosition is a nullable Point3D; adding the offset through the lifted operator
        /// keeps null as null instead of throwing.
        /// </summary>
        private void HelixViewport3D_MouseMove(object sender, MouseEventArgs e)
        {
            // 获取鼠标获取的点
            OnMouseMoveII?.Invoke(this, this.helixViewport3D.CursorPosition + basic);
        }

        /// <summary>
        /// Convenience overload that packs the three coordinates into a point and forwards to the
        /// uniform-length overload.
        /// </summary>
        public void DrawAxis(double centerX, double centerY, double centerZ, double AxistLenght = 10, double Diameter = 0.1)
        {
            DrawAxis(new Point3D(centerX, centerY, centerZ), AxistLenght, Diameter);
        }
        /// <summary>
        /// Safe to call when no axis exists; nulling the field lets DrawAxis tell that none is
        /// shown.
        /// </summary>
        public void RemoveAxis()
        {
            if (axis != null)
            {
                helixViewport3D.Children.Remove(axis);
                axis = null;
            }
        }

        /// <summary>
        /// The single axis currently shown; DrawAxis replaces it and RemoveAxis clears it.
        /// </summary>
        private MyCoordinateSystemVisual3D axis;
        /// <summary>
        /// Calls with a point and up to two numbers bind here rather than to the per-axis overload,
        /// because this one needs no default values filled in.
        /// </summary>
        public void DrawAxis(Point3D point, double axistLenght = 10, double diameter = 0.1)
        {
            // A zero or negative length is forced to 1 so the axis never collapses.
            if (axistLenght <= 0)
            {
                axistLenght = 1;
            }
            RemoveAxis();
            axis = new MyCoordinateSystemVisual3D()
            {
                AxisLenghts = new double[] { axistLenght, axistLenght, axistLenght },
                ArrowLengths = axistLenght,
                Diameter = diameter,
                Center = point - basic
            };
            helixViewport3D.Children.Add(axis);
        }
        /// <summary>
        /// Reached with four or five arguments; lengths are not clamped here, and the arrow length
        /// follows the Y axis length.
        /// </summary>
        public void DrawAxis(Point3D point, double xAxistLenght = 10, double yAxistLenght = 10, double zAxistLenght = 10, double diameter = 0.1)
        {
            RemoveAxis();
            axis = new MyCoordinateSystemVisual3D()
            {
                AxisLenghts = new double[] { xAxistLenght,yAxistLenght,zAxistLenght },
                ArrowLengths = yAxistLenght,
                Diameter = diameter,
                Center = point - basic
            };
            helixViewport3D.Children.Add(axis);
        }

        #region 模型从加载
        /// <summary>
        /// Wraps the color in a SolidColorBrush and forwards to the brush overload.
        /// </summary>
        public ModelUIElement3D DrawArrow(Point3D point1, Point3D point2, Color color, double diameter = 0.1)
        {
            return DrawArrow(point1, point2,new SolidColorBrush(color), diameter);
        }
        /// <summary>
        /// 生成箭头
        /// </summary>
        public ModelUIElement3D DrawArrow(Point3D point1, Point3D point2, Brush color,double diameter=0.1)
        {
            // The ArrowVisual3D is used only to build geometry; its Model is then hosted in a
            // ModelUIElement3D, which can receive mouse events.
            var arrow = new ArrowVisual3D
            {
                Point1 = point1 - basic,
                Point2 = point2 - basic,
                Diameter = diameter,
                Fill = color
            };
            var model = new ModelUIElement3D
            {
                Model = arrow.Model
            };
            helixViewport3D.Children.Add(model);
            return model;
        }
        /// <summary>
        /// 生成几何缺陷
        /// </summary>
        public UIElement3D DrawTaldefenGeometryGroup(TaldefenGeometryGroup taldefenGeometryGroup,uint opacity=255)
        {
            // The whole geometry group is shifted by the origin offset, converted to the geometry
            // library's point type, before the visual is built.
            var flow = new TaldefenGeometryGroupViusal3D(taldefenGeometryGroup - basic.ToXYZ(), opacity);

            helixViewport3D.Children.Add(flow);
            return flow;
        }

        /// <summary>
        /// 写入缺陷模型
        /// </summary>
        public void DrawUIElement3D(UIElement3D uIElement3D)
        {
            // The Contains check lets callers re-add an element that may already be shown without
            // adding it twice.
            if (!helixViewport3D.Children.Contains(uIElement3D))
            {
                helixViewport3D.Children.Add(uIElement3D);
            }
        }

        /// <summary>
        /// 加载.plys 进度显示委托
        /// </summary>
        public Action<int, int, string> OnProgressChanged { get; set; }


        /// <summary>
        /// 依次加载多个模型文件，文件头中的颜色作为材质颜色
        /// </summary>
        /// <param name="fileNames"></param>
        /// <returns></returns>
        public TaldefenGeometryGroupViusal3D[] LoadPLYs(string[] fileNames)
        {
            TaldefenGeometryGroupViusal3D[] group = new TaldefenGeometryGroupViusal3D[fileNames.Length];
            int index = 0;
            foreach (var taldefenFlow in fileNames)
            {
                var color = Colors.LightGreen;

                using (var flow = new System.IO.FileStream(taldefenFlow, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (var read = new System.IO.StreamReader(flow))
                {
                    string line = null;
                    // Scans header lines until the first line containing "color", and also stops
                    // at the first empty line or end of file, in which case the light green
                    // default is kept.
                    while (!string.IsNullOrEmpty(line = read.ReadLine()))
                    {
                        if (line.Contains("color"))
                        {
                            // The color text starts at the first "#"; the two characters right
                            // after "#" are skipped and the next three pairs are read as hex red,
                            // green and blue bytes.
                            string colors = line.Substring(line.IndexOf("#"));
                            color = Color.FromRgb(Convert.ToByte(colors.Substring(3, 2), 16), Convert.ToByte(colors.Substring(5, 2), 16), Convert.ToByte(colors.Substring(7, 2), 16));
                            break;
                        }
                    }
                }


                var taldefenFlowName = System.IO.Path.GetFileNameWithoutExtension(taldefenFlow);
                // The header color becomes the default material, so it only shows on parts of the
                // file that carry no material of their own.
                group[index++] = Load3DModel(taldefenFlow, MaterialHelper.CreateMaterial(color));
                OnProgressChanged?.Invoke(fileNames.Length, index, "正在加载...");
            }
            return group;
        }

        /// <summary>
        /// 从文件加载3D模型
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="material"></param>
        /// <returns></returns>
        public TaldefenGeometryGroupViusal3D Load3DModel(string fileName, Material material = null)
        {
            // ModelImporter chooses a reader from the file extension and throws when it has none
            // for that format.
            ModelImporter model = new ModelImporter();
            if (material != null)
            {
                model.DefaultMaterial = material;
            }
            var modelGroup = model.Load(fileName);

            // Imported geometry is added as-is; the origin offset is not subtracted here, unlike
            // the drawing methods.
            var flow = new TaldefenGeometryGroupViusal3D(modelGroup);

            DrawUIElement3D(flow);
            // The camera refits after every file, so LoadPLYs ends framed on all loaded models
            // together.
            ZoomExtents();
            return flow;
        }



        public void SetLight(Vector3D dir)
        {
            // Only directional lights get the new direction; other light types in the viewport are
            // left unchanged.
            var lights = HelixToolkit.Wpf.Viewport3DHelper.GetLights(helixViewport3D.Viewport);
            foreach (var item in lights)
            {
                if (item is DirectionalLight)
                    (item as DirectionalLight).Direction = dir;
            }
        }
        #endregion

        public void Refresh()
        {
            // Hiding then showing the viewport in one step invalidates its layout and rendering so
            // it redraws.
            helixViewport3D.Visibility =Visibility.Hidden; helixViewport3D.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 生成多边形
        /// </summary>
        /// <returns></returns>
        public UIElement3D DrawPolygon(TaldefenPolygon polygon)
        {
            // The polygon is shifted by the origin offset before the visual is built, as for
            // geometry groups.
            var line = new PolygonVisual3D(polygon - basic.ToXYZ());
            helixViewport3D.Children.Add(line);
            return line;
        }

        /// <summary>
        /// 生成盒子
        /// </summary>
        public BoxVisual3D DrawBox(double xDirLen, double yDirLen, double height, Transform3D T)
        {
            // Length runs along X, Width along Y and Height along Z before T is applied; the
            // origin offset is not applied, so T has to place the box in already shifted
            // coordinates.
            var box = new BoxVisual3D
            {
                Height = height,
                Width = yDirLen,
                Length = xDirLen,
                Transform = T
            };
            helixViewport3D.Children.Add(box);
            return box;
        }

        /// <summary>
        /// 置顶网格大小及最小横线间隙 minorDistance小于等于0则不显示边的横线
        /// </summary>
        /// <param name="wholeWidth"></param>
        /// <param name="minorDistance"></param>
        public void DrawGrid(double centerX, double centerY, double centerZ, double wholeWidth = 5, double minorDistance = 1)
        {
            // Square overload: wholeWidth is used for both the X and Y extent.
            DrawGrid(new Point3D(centerX, centerY, centerZ), wholeWidth, wholeWidth, minorDistance);
        }

        /// <summary>
        /// 置顶网格大小及最小横线间隙 minorDistance小于等于0则不显示边的横线
        /// </summary>
        /// <param name="xWidth"></param>
        /// <param name="yWidth"></param>
        /// <param name="minorDistance"></param>
        public void DrawGrid(double centerX, double centerY, double centerZ, double xWidth,double yWidth, double minorDistance = 1)
        {
            DrawGrid(new Point3D(centerX, centerY, centerZ), xWidth,yWidth, minorDistance);
        }
        public void DrawGrid(Point3D Center, double xWidth,double yWidth, double minorDistance = 1)
        {
            // A zero extent in either direction returns without touching the existing grid.
            if (xWidth == 0 || yWidth == 0) return;

            // Only one grid is kept: the previous grid lines and backing plane are removed first.
            RemoveGrid();
            grid = new GridLinesVisual3D
            {
                Normal = new Vector3D(0, 0, 1),
                Center = Center - basic,
                Thickness = minorDistance /100,
                MinorDistance = minorDistance,
                Width = yWidth,
                Length = xWidth,
                Material = new DiffuseMaterial(Brushes.Black)
            };
            helixViewport3D.Children.Add(grid);

            // An invisible plane placed 0.01 below the lines gives the grid area a surface that
            // the mouse-down hit test can land on between the lines.
            gridPlane = new RectangleVisual3D();
            gridPlane.Normal = new Vector3D(0, 0, 1);
            gridPlane.Origin= new Point3D(Center.X, Center.Y, Center.Z- 0.01) - basic;
            gridPlane.LengthDirection = new Vector3D(1, 0, 1);
            gridPlane.Width = yWidth;
            gridPlane.Length = xWidth;
            gridPlane.Fill = new SolidColorBrush() { Opacity = 0, Color = Colors.Transparent };
            gridPlane.Material = new DiffuseMaterial(Brushes.Transparent);
            helixViewport3D.Children.Add(gridPlane);
        }

        public void SetGridAndAxis(double centerX, double centerY, double centerZ, double Lenght, double Diameter = 0.1)
        {
            // A non-positive length draws neither grid nor axis, unlike DrawAxis alone, which
            // would clamp it to 1.
            if (Lenght <= 0)
                return;

            var point = new Point3D
            {
                X = centerX,
                Y = centerY,
                Z = centerZ
            };
            // The grid is square, as wide as the axis is long, with 1-unit spacing.
            DrawGrid(point, Lenght, Lenght, 1);
            DrawAxis(point, Lenght, Diameter);
        }

        /// <summary>
        /// Same as the coordinate overload: non-positive length does nothing, otherwise square grid
        /// and axis at the point.
        /// </summary>
        public void SetGridAndAxis(Point3D point, double Lenght, double Diameter = 0.1)
        {
            if (Lenght <= 0)
                return;
            DrawGrid(point, Lenght,Lenght, 1);
            DrawAxis(point, Lenght, Diameter);
        }

        /// <summary>
        /// Passes straight through, so the uniform-length DrawAxis clamps a non-positive length to
        /// 1.
        /// </summary>
        public void SetAxis(Point3D point, double Lenght, double Diameter = 0.1)
        {
            DrawAxis(point, Lenght, Diameter);
        }

        /// <summary>
        /// Replaces the camera with a 45-degree perspective camera, Z up, looking across and down;
        /// the given position is shifted by the origin offset.
        /// </summary>
        public void SetCameraDefaultPos(double x = 0, double y = 0, double z = 0)
        {
            helixViewport3D.Camera = new PerspectiveCamera
            {
                LookDirection = new Vector3D(5, 10, -10),
                UpDirection = new Vector3D(0, 0, 1),
                FieldOfView = 45d,
                Position = new Point3D
                {
                    X = x,
                    Y = y,
                    Z = z
                } - basic
            };
        }

        public void SetCamera(PerspectiveCamera camera)
        {
            // A null camera is ignored and the current one kept.
            if (camera != null)
            {
                helixViewport3D.Camera = camera;
            }
        }

        /// <summary>
        /// 此方法生成的点与世界无关 按照输入的点设置
        /// </summary>
        /// <param name="point"></param>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public Point3D DrawPoint2(Point3D point, Color color, double size = 3, string key = "default")
        {
            PointsVisual3D pointsVisual3D;
            if (pointsGroup.ContainsKey(key))
            {
                pointsVisual3D = pointsGroup[key];
            }
            else
            {
                pointsVisual3D = new PointsVisual3D();
                pointsGroup.Add(key, pointsVisual3D);
                helixViewport3D.Children.Add(pointsVisual3D);
            }

            // Updating an existing group's color or size restyles the points already in it.
            pointsVisual3D.Color = color;
            pointsVisual3D.Size = size;
            // The point is stored shifted; Remove(Point3D, string) subtracts the same offset to
            // find it again.
            pointsVisual3D.Points.Add(point - basic);
            // Returns the input point unshifted.
            return point;
        }

        /// <summary>
        /// 此方法直接生成点云 需要点位所显示的颜色 言外之意即在输入时就告知此集合属于整体元素 例如输入的坐标为z轴方向的等边三角形 那么无论重心在哪个位置 根据ployPoints的引用 图形发生旋转 点云无法根据世界坐标系而改变
        /// </summary>
        /// <param name="point3Ds"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public PointsVisual3D DrawPointClound(IEnumerable<Point3D> point3Ds, Color color, double size = 3)
        {
            var pointsVisual3D = new PointsVisual3D();

            pointsVisual3D.Color = color;
            pointsVisual3D.Size = size;
            foreach (var item in point3Ds)
            {
                pointsVisual3D.Points.Add(item - basic);
            }
            helixViewport3D.Children.Add(pointsVisual3D);
            return pointsVisual3D;
        }

        /// <summary>
        /// 写入描述点
        /// </summary>
        public TextBlockPoint DrawTextPoint(Point3D position, string txt,double txtHeight,double radius= 4, double fontSize = 18, Brush brush = null)
        {
            var teb = new TextBlockPoint
            {
                Text=txt,
                position=position,
                Ellipse = DrawPoint(position, radius, brush),
                TextBlock = DrawText(new Point3D(position.X, position.Y, position.Z + txtHeight), txt, fontSize, brush),
                TextHeight= txtHeight
            };
            return teb;
        }

        /// <summary>
        /// Moves the dot to the new position and the label to the same point raised by the stored
        /// TextHeight.
        /// </summary>
        public void ResetTextPoint(TextBlockPoint textPoint, Point3D position)
        {
            ReSetEllipse(textPoint.Ellipse, position);
            ReSetText(textPoint.TextBlock, new Point3D(position.X, position.Y, position.Z + textPoint.TextHeight));
        }

        /// <summary>
        /// //写入文本
        /// </summary>
        /// <returns></returns>
        public TextBlock DrawText(Point3D position, string txt, double fontSize = 18, Brush brush = null)
        {
            // Without a brush the text is tomato red, the same default as DrawPoint.
            if (brush == null)
                brush = Brushes.Tomato;

            var textBlock = new TextBlock()
            {
                Text = txt,
                FontSize = fontSize,
                Foreground = brush
            };
            // The 3D position is stored as an attached property; CompositionTargetRendering reads
            // it each frame to place the element.
            Overlay.SetPosition3D(textBlock, position - basic);
            overlayCanvas.Children.Add(textBlock);
            return textBlock;
        }

        public void ReSetText(TextBlock txt, Point3D position)
        {
            // The origin offset is subtracted, as in DrawText.
            Overlay.SetPosition3D(txt, position - basic);
        }

        /// <summary>
        /// Turns an optional color into a brush; with no color the brush stays null and the brush
        /// overload picks its default.
        /// </summary>
        public TextBlock DrawText(Point3D position, string txt, double fontSize = 18, Color? color = null)
        {
            Brush brush = null;
            if (color.HasValue)
            {
                brush = new SolidColorBrush(color.Value);
            }
            // The offset is subtracted in the brush overload.
            return DrawText(position, txt, fontSize, brush);
        }

        /// <summary>
        /// Packs the coordinates into a point and forwards to the brush overload.
        /// </summary>
        public TextBlock DrawText(double x, double y, double z, string txt, double fontSize = 18, Brush brush = null)
        {
            return DrawText(new Point3D(x, y, z), txt, fontSize, brush);
        }

        /// <summary>
        /// Draws the text as a 3D object in the scene, so it scales with zoom, unlike the overlay
        /// text from DrawText.
        /// </summary>
        public TextVisual3D DrawText2(Point3D position, string text)
        {
            // 文本设置
            var txt = new TextVisual3D
            {
                Position = position - basic,
                Text = text,
                Background = Brushes.Transparent,
                IsFlipped = false,
                Padding = new Thickness(0, 0, 0, 1),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Foreground = Brushes.Red,
                BorderThickness = new Thickness(0),
                Height = 0.3
            };
            helixViewport3D.Children.Add(txt);

            return txt;
        }

        /// <summary>
        /// 多点画线
        /// </summary>
        /// <param name="coordinates"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public LinesVisual3D DrawLines(IEnumerable<Point3D> coordinates, Color color)
        {
            var line = new LinesVisual3D { Color = color, };
            foreach (var item in coordinates)
            {
                line.Points.Add(item - basic);
            }
            helixViewport3D.Children.Add(line);
            return line;
        }

        /// <summary>
        /// 修改已有线
        /// </summary>
        /// <param name="line"></param>
        /// <param name="pts"></param>
        public void ReSetLine(LinesVisual3D line, params Point3D[] pts)
        {
            helixViewport3D.Children.Remove(line);
            ExtendTool.Reset(line, pts);
            helixViewport3D.Children.Add(line);
        }

        /// <summary>
        /// 两点画线
        /// </summary>
        /// <returns></returns>
        public LinesVisual3D DrawLine(Point3D p1, Point3D p2, Color color)
        {
            var line = new LinesVisual3D { Color = color, };
            line.Points.Add(p1 - basic);
            line.Points.Add(p2 - basic);
            helixViewport3D.Children.Add(line);
            return line;
        }

        /// <summary>
        /// 写入面
        /// </summary>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        public ModelVisual3D DrawFace(IEnumerable<Point3D> coordinates, SolidColorBrush brush = null)
        {
            if (brush == null)
            {
                brush = Brushes.LightSkyBlue;
            }

            List<Point3D> vecs = new List<Point3D>();

            foreach (var item in coordinates)
            {
                vecs.Add(new Point3D(item.X, item.Y, item.Z) - basic);
            }

            var mesh = new MeshGeometry3D();
            foreach (var item in vecs)
            {
                mesh.Positions.Add(item);
            }

            // With more than three points the average position is appended to the mesh positions
            // after the input points.
            if (vecs.Count>3)
            {
                var point = new Point3D
                {
                    X = vecs.Select(p => p.X).Average(),
                    Y = vecs.Select(p => p.Y).Average(),
                    Z = vecs.Select(p => p.Z).Average()
                };
                mesh.Positions.Add(point);
            }
            int indexMin = 0;
            // Fan triangulation with the last input point as the shared vertex: three points give
            // triangle (0,1,2), four give (0,1,3) and (1,2,3).
            for (int index = 1; index < vecs.Count-1; index++, indexMin++)
            {
                mesh.TriangleIndices.Add(indexMin);
                mesh.TriangleIndices.Add(index);
                mesh.TriangleIndices.Add(vecs.Count - 1);
            }
            // Creates a material from the brush with specular power 100 and full opacity.
            var material = MaterialHelper.CreateMaterial(brush, 100, 255, false);
            var geometry = new GeometryModel3D(mesh, material)
            {
                BackMaterial = material
            };

            var model = new Model3DGroup();
            model.Children.Add(geometry);
            var vRegion = new ModelVisual3D
            {
                Content = model
            };
            helixViewport3D.Children.Add(vRegion);
            return vRegion;
        }

        /// <summary>
        /// The normal and long-edge direction arrive as points and are copied component by
        /// component into vectors; only Length is set from the arguments, while the width keeps
        /// RectangleVisual3D's default.
        /// </summary>
        public ModelUIElement3D DrawRectangle(Point3D normalVector, Point3D center, Point3D longEdgeDir, double lenght = 10, Brush brush = null)
        {

            var rectangle = new RectangleVisual3D();
            // create a new rectangle with a normal vector and length given as parameter
            rectangle.Normal = new Vector3D { X = normalVector.X, Y = normalVector.Y, Z = normalVector.Z };
            // set center of rectangle
            rectangle.Origin = center - basic;
            //set direction to go from center to border with greater length
            rectangle.LengthDirection = new Vector3D { X = longEdgeDir.X, Y = longEdgeDir.Y, Z = longEdgeDir.Z };
            rectangle.Length = lenght;
            if (brush != null)
            {
                rectangle.Fill = brush;
            }
            var planeMode = new ModelUIElement3D
            {
                Model = rectangle.Model
            };
            // Hovering fades the fill to half opacity and leaving restores it; the handlers change
            // the RectangleVisual3D, whose model this element shows.
            planeMode.MouseEnter += (s, e) =>
            {
                HeightLight(rectangle);
            };
            planeMode.MouseLeave += (s, e) =>
            {
                DownLight(rectangle);
            };
            helixViewport3D.Children.Add(planeMode);
            return planeMode;
        }

        #region 沿用HelixViewport3d的属性及方法
        public void ZoomExtents()
        {
            // Zero animation time, so the camera jumps to fit the scene at once.
            helixViewport3D.ZoomExtents(0);
        }
        public void ZoomExtents(Rect3D bounds)
        {
            // Fits the given bounds, which must already be in shifted scene coordinates.
            helixViewport3D.ZoomExtents(bounds, 0);
        }
        #endregion

        #region DrawPoint方法计算点的控件坐标
        /// <summary>
        /// 写入圆形点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="radius"></param>
        public Ellipse DrawPoint(double x, double y, double z, double radius = 4, Brush bresh = null)
        {
            return DrawPoint(new Point3D(x, y, z), radius, bresh);
        }

        /// <summary>
        /// 此方法是绘制钢管
        /// </summary>
        /// <param name="beginCenter"></param>
        /// <param name="endCenter"></param>
        /// <param name="radius">钢管外径/2</param>
        /// <param name="thickness">钢管厚度</param>
        public PipeVisual3D DrawPipe(Point3D beginCenter, Point3D endCenter, double radius, double thickness = 0.1)
        {
            var cline = new PipeVisual3D
            {
                InnerDiameter = 2 * (radius - thickness),//内径
                Diameter = 2 * radius,
                Point1 = beginCenter - basic,
                Point2 = endCenter - basic,
                Fill = new SolidColorBrush(Colors.LightGray).ChangeOpacity(50)
            };
            helixViewport3D.Children.Add(cline);
            return cline;
        }

        /// <summary>
        /// 增加点覆盖物 与控件坐标的关系需要计算 会响应世界坐标的位移与图形转点
        /// </summary>
        /// <param name="point">世界坐标系坐标</param>
        /// <param name="radius"></param>
        /// <param name="brush"></param>
        public Ellipse DrawPoint(Point3D point, double radius = 4, Brush brush = null)
        {
            if (brush == null)
                brush = Brushes.Tomato;
            var ellipse = new Ellipse()
            {
                Width = radius,
                Height = radius,
                Fill = brush
            };
            Overlay.SetPosition3D(ellipse, point - basic);
            overlayCanvas.Children.Add(ellipse);
            return ellipse;
        }

        /// <summary>
        /// Only the stored 3D position changes; the dot moves on the next rendered frame.
        /// </summary>
        public void ReSetEllipse(Ellipse ellipse, Point3D point)
        {
            Overlay.SetPosition3D(ellipse, point - basic);
        }

        /// <summary>
        /// 写入点位 点位直接与世界坐标系 点位相对于世界坐标系不会变化 例如放大500倍 球半径仍为所配置的尺寸
        /// </summary>
        /// <param name="point"></param>
        /// <param name="radius"></param>
        /// <param name="bresh"></param>
        public ModelUIElement3D DrawBall(Point3D point, double radius = 4, Brush bresh = null)
        {
            if (bresh == null)
                bresh = Brushes.Tomato;

            var tsp = new SphereVisual3D { Center = point - basic, Radius = radius,Fill=bresh };
            // Hosting the sphere's model in a ModelUIElement3D lets the ball receive mouse events.
            var tspModel = new ModelUIElement3D
            {
                Model = tsp.Model
            };
            helixViewport3D.Children.Add(tspModel);
            return tspModel;
        }

        /// <summary>
        /// 更新视图
        /// </summary>
        public void UpdateDisplay()
        {
            helixViewport3D.UpdateLayout();
        }


        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            // The total transform maps viewport 3D coordinates to 2D screen pixels for the current
            // camera.
            var matrix = Viewport3DHelper.GetTotalTransform(this.helixViewport3D.Viewport);

            // Every overlay child is treated as a FrameworkElement with a stored 3D position.
            foreach (FrameworkElement item in this.overlayCanvas.Children)
            {
                Point3D p3 = Overlay.GetPosition3D(item);
                Point3D p2d = matrix.Transform(p3);

                // Infinite projections are skipped so the element keeps its last screen position
                // instead of receiving an invalid coordinate.
                if (double.IsInfinity(p2d.X))
                    continue;
                if (double.IsInfinity(p2d.Y))
                    continue;
                // Half the element's size is subtracted so it is centred on the projected point
                // rather than hanging from it.
                Canvas.SetLeft(item, p2d.X - item.ActualWidth / 2);
                Canvas.SetTop(item, p2d.Y - item.ActualHeight / 2);
            }
        }

        #endregion

        /// <summary>
        /// 网格
        /// </summary>
        public void RemoveGrid()
        {
            // The grid lines and their backing plane are always created and removed together, so
            // checking one covers both.
            if (grid != null)
            {
                helixViewport3D.Children.Remove(grid);
                helixViewport3D.Children.Remove(gridPlane);
                grid = null;
                gridPlane = null;
            }
        }
        private Grid hostGrid;
        private HelixViewport3D helixViewport3D;

        private Canvas overlayCanvas;

        private GridLinesVisual3D grid;
        private RectangleVisual3D gridPlane;

        #region 鼠标跳起通过设置不透明度改变材质颜色
        /// <summary>
        /// Fill is cloned because a shared or frozen brush cannot be modified in place; the clone
        /// gets half opacity and replaces the fill.
        /// </summary>
        private void HeightLight(MeshElement3D geometry)
        {
            if (geometry.Fill == null) return;
            var brush = geometry.Fill.Clone();
            brush.Opacity = 0.5;
            geometry.Fill = brush;
        }

        /// <summary>
        /// Restores full opacity on a cloned copy, undoing HeightLight.
        /// </summary>
        private void DownLight(MeshElement3D geometry)
        {
            if (geometry.Fill == null) return;
            var brush = geometry.Fill.Clone();
            brush.Opacity = 1;
            geometry.Fill = brush;
        }

        /// <summary>
        /// Same fade as the 3D version, for 2D shapes.
        /// </summary>
        private void HeightLight(Shape geometry)
        {
            var brush = geometry.Fill.Clone();
            brush.Opacity = 0.5;
            geometry.Fill = brush;
        }

        /// <summary>
        /// Restores full opacity on a cloned copy of the shape's fill.
        /// </summary>
        private void DownLight(Shape geometry)
        {
            var brush = geometry.Fill.Clone();
            brush.Opacity = 1;
            geometry.Fill = brush;
        }
        #endregion

        /// <summary>
        /// Visuals not in the viewport are skipped by the collection's Remove; a null array does
        /// nothing.
        /// </summary>
        public void Remove(params Visual3D[] models)
        {
            if (models == null) return;
            foreach (var item in models)
            {
                helixViewport3D.Children.Remove(item);
            }
        }

        /// <summary>
        /// Only overlay children are removed here; the element is hidden first so it disappears
        /// even if it is not on this canvas.
        /// </summary>
        public void Remove(UIElement model)
        {
            if (model == null) return;
            model.Visibility = Visibility.Hidden;
            overlayCanvas.Children.Remove(model);
        }

        /// <summary>
        /// Removes one matching point from the keyed group, matched by the same shifted coordinates
        /// DrawPoint2 stored; once the group is empty the key is dropped, so a later DrawPoint2
        /// with that key creates a new group.
        /// </summary>
        public void Remove(Point3D point, string key = "default")
        {
            if (pointsGroup.ContainsKey(key))
            {
                var pointsVisual3D = pointsGroup[key];
                pointsVisual3D.Points.Remove(point - basic);
                if (pointsVisual3D.Points.Count < 1)
                {
                    pointsGroup.Remove(key);
                }
            }
        }

        /// <summary>
        /// The Contains check avoids adding the same visual twice, which WPF rejects for a visual
        /// that already has a parent.
        /// </summary>
        public void Add(Visual3D model)
        {
            if (!helixViewport3D.Children.Contains(model))
            {
                helixViewport3D.Children.Add(model);
            }
        }

        /// <summary>
        /// Same duplicate check, for the 2D overlay.
        /// </summary>
        public void Add(UIElement model)
        {
            if (!overlayCanvas.Children.Contains(model))
            {
                overlayCanvas.Children.Add(model);
            }
        }

        /// <summary>
        /// Sizes the grid from the points: e.g. points (0,0) and (4,0) have mean (2,0), the largest
        /// horizontal distance from it is 2, so the grid is 6 by 6 centred at the mean.
        /// </summary>
        public void DrawGrid(IEnumerable<Point3D> p3Ds)
        {
            //取出平均距离视为网格的标准 乘系数3
            var mean = new Point3D()
            {
                X = p3Ds.Select(t => t.X).Mean(),
                Y = p3Ds.Select(t => t.Y).Mean(),
                Z = p3Ds.Select(t => t.Z).Mean()
            };
            var max = double.MinValue;
            // Only X and Y count toward the distance, since the grid lies flat in the XY plane.
            foreach (var item in p3Ds)
            {
                var pointy = item.Y - mean.Y;
                var pointx = item.X - mean.X;
                var length = Math.Sqrt(pointy * pointy + pointx * pointx);
                if (length > max)
                {
                    max = length;
                }
            }
            DrawGrid(mean, max * 3, max * 3, 1);
        }

        /// <summary>
        /// Takes the label and dot off the overlay through the UIElement overload.
        /// </summary>
        public void Remove(TextBlockPoint point)
        {
            if (point == null)
                return;
            Remove(point.TextBlock);
            Remove(point.Ellipse);
        }

        /// <summary>
        /// 生成矩阵中一个点的x,y坐标
        /// </summary>
        private System.Windows.Point GetPointFromIndex(int i, int j,
            double MinX, double MinY, double MaxX, double MaxY, int Columns, int Rows)
        {
            var x = MinX + j / (double)(Columns - 1) * (MaxX - MinX);
            var y = MinY + i / (double)(Rows - 1) * (MaxY - MinY);
            return new System.Windows.Point(x, y);
        }
        /// <summary>
        /// 生成三维曲面
        /// </summary>
        /// <returns></returns>
        public CuttingPlaneGroup DrawSurface(IEnumerable<Point3D> fsps, Func<double, double, double> funcHight, Func<Point3D[,], double[,]> getColorValues, Brush brush, int rows = 91, int columns = 91)
        {
            //进行裁剪对象
           var CuttingPlaneGroup = new CuttingPlaneGroup();
            // The surface is added inside this group, so the cutting plane applies to it.
            CuttingPlaneGroup.CuttingPlanes.Add(new Plane3D()
            {
                Normal = new Vector3D(0, 0.5, -1),
            });

            var model = new SurfacePlotDemo.SurfacePlotVisual3D();

            List<Point3D> fps = new List<Point3D>();
            foreach (var item in fsps)
            {
                // Input points are shifted first, so funcHight and getColorValues receive shifted
                // coordinates.
                fps.Add(item - basic);
            }
            var MinX = fps.Min(t => t.X);
            var MinY = fps.Min(t => t.Y);
            var MaxX = fps.Max(t => t.X);
            var MaxY = fps.Max(t => t.Y);
            // The array is indexed [row, column]: rows step along Y and columns along X.
            var points = new Point3D[rows, columns];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    var point = GetPointFromIndex(i, j, MinX, MinY, MaxX, MaxY, columns, rows);
                    points[i, j] = new Point3D(point.X, point.Y, funcHight(point.X, point.Y));
                }
            }
            // Points are set before the surface is added to the group, and the color values after,
            // from the same array.
            model.Points = points;
            CuttingPlaneGroup.Children.Add(model);

            if (getColorValues != null)
            {
                model.ColorValues = getColorValues(points);
            }

            model.SurfaceBrush = brush;

            helixViewport3D.Children.Add(CuttingPlaneGroup);
            return CuttingPlaneGroup;
        }


    }
}
