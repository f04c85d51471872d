/*
 * Hosts a CAD drawing control in a borderless form and lets the user define survey sections on a
 * plot of study points, keeping the drawing in step with the section data held by SetSectionBLL.
 * Refresh clears everything and redraws the free study points plus one arrow-axis block per
 * section. PickUpSection, MoveSection and DeleteSection change sections through the BLL and then
 * redraw the affected block. SectionAsixs links each drawn block id to its Section, and mouse
 * clicks and deletion use it to find the section under the cursor; Points tracks the drawn point
 * markers by name. Throughout, CAD X is easting (E) and Y is northing (N).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AxMxDrawXLib;
using MxDrawXLib;
using QuariLor;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using TMOS_DATA.Frm.SetSection;
using TraverseMxCadEditor;
using Point = TraverseMxCadEditor.Point;

namespace TMOS_DATA.Frm.SetSection
{
    public class SetSectionByCad : Form, ISetSectionByCad
    {
        /// <summary>
        /// Holds the study points, section list, current selection and the add, move and delete
        /// operations; this form reads its state and redraws to match.
        /// </summary>
        TMOS_BLL.DataBrowseBLL.SetSectionBLL SetSectionBLL;

        /// <summary>
        /// True while the editor reports a first working point; the mouse-move preview is drawn
        /// only then.
        /// </summary>
        bool workingPointReady = false;
       
        public SetSectionByCad(TMOS_BLL.DataBrowseBLL.SetSectionBLL setSectionBLL)
        {
            this.SetSectionBLL = setSectionBLL;
            InitializeComponent();

            // Handlers are attached after InitializeComponent because editor is created there.
            editor.AxMxDrawX.ImplementCommandEvent += AxMxDrawX_ImplementCommandEvent;
            editor.AxMxDrawX.MouseEvent += AxMxDrawX_MouseEvent;
            // Delete key handling is turned off in the control, so sections are removed through
            // DeleteSection, which also updates the BLL and SectionAsixs.
            editor.AxMxDrawX.EnableDeleteKey = false;
            editor.PropertyChanged += Editor_PropertyChanged;

            this.SizeChanged += SetSectionByCad_SizeChanged;
        }

        private void Editor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                
                case "WorkingPoint1":
                    // When the working point becomes null the flag drops; Point1 keeps its old
                    // value but is not read until the flag is set again.
                    workingPointReady = editor.WorkingPoint1 != null;
                    if (workingPointReady)
                    {
                        Point1 = new Point()
                        {
                            X= editor.WorkingPoint1.x,
                            Y= editor.WorkingPoint1.y
                        };
                    } 
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Fixed end of the preview rectangle, copied from the editor's WorkingPoint1.
        /// </summary>
        Point Point1;
        /// <summary>
        /// Ids of the four preview edges; they are set together in the mouse-move handler and
        /// cleared together, so checking the first one is enough.
        /// </summary>
        long? tempRectangleEdgeId1=null;
        long? tempRectangleEdgeId2 = null;
        long? tempRectangleEdgeId3 = null;
        long? tempRectangleEdgeId4 = null;
        /// <summary>
        /// Set while MoveSection waits for its two points, so those clicks do not change the
        /// selected section.
        /// </summary>
        bool movingSec=false;
        /// <summary>
        /// Set while PickUpSection waits for its two points; it enables the preview rectangle on
        /// mouse move.
        /// </summary>
        bool isSettingSectionAxis=false;
        void AxMxDrawX_MouseEvent(object sender, _DMxDrawXEvents_MouseEventEvent e )
        {
            //MouseMove事件
            if (e.lType == 1)
            {
                if (isSettingSectionAxis && SetSectionBLL.AutoMatchSp)
                {
                    // Each move erases the previous preview first, so at most one rectangle is on
                    // screen.
                    if (workingPointReady)
                    {
                        //clear temp rectangel edgs
                        clearTempRectangleEdges();

                        editor.AxMxDrawX.DrawColor = Color.MediumPurple;
                        editor.AxMxDrawX.LineWidth = 0.1;
                        if (SetSectionBLL.MatchDis > 0 && SetSectionBLL.AutoMatchSp)
                        {
                            //绘制矩形
                            //offset of mouse from Point1
                            double x = e.dX - Point1.X;
                            double y = e.dY - Point1.Y;

                            //length from Point1 to mouse
                            double l = Math.Sqrt(x * x + y * y);
                            // The rectangle reaches MatchDis to each side of the line from Point1
                            // to the mouse, using (-y/l, x/l) as that line's unit normal. Example:
                            // Point1 (0,0), mouse (10,0) and MatchDis 2 give corners (0,2),
                            // (0,-2), (10,-2), (10,2), a 10 by 4 box centred on the axis.
                            double width = SetSectionBLL.MatchDis;

                            //point1
                            double Point1X = Point1.X - y / l * width;
                            double Point1Y = Point1.Y + x / l * width;

                            //point2
                            double Point2X = Point1.X + y / l * width;
                            double Point2Y = Point1.Y - x / l * width;

                            //point3;
                            double Point3X = Point2X + x;
                            // Corners 3 and 4 are corners 2 and 1 shifted by the mouse offset, so
                            // edges 1-4 and 2-3 run parallel to the axis.
                            double Point3Y = Point2Y + y;

                            //point4
                            double Point4X = Point1X + x;
                            double Point4Y = Point1Y + y;

                            // The returned ids are kept so clearTempRectangleEdges can erase these
                            // lines on the next move.
                            tempRectangleEdgeId1 = CadEditor.AxMxDrawX.DrawLine(Point1X, Point1Y, Point4X, Point4Y);
                            tempRectangleEdgeId2 = CadEditor.AxMxDrawX.DrawLine(Point1X, Point1Y, Point2X, Point2Y);
                            tempRectangleEdgeId3 = CadEditor.AxMxDrawX.DrawLine(Point2X, Point2Y, Point3X, Point3Y);
                            tempRectangleEdgeId4 = CadEditor.AxMxDrawX.DrawLine(Point3X, Point3Y, Point4X, Point4Y);
                        }
                    }
                }
            }
            //MouseDown事件
            else if (e.lType == 2)
            {
     
                // Clicks made while picking the move points are ignored here.
                if (!movingSec)
                {
                 
                    var s = CadEditor.AxMxDrawX.NewSelectionSet();

                    // Every entity under the cursor is tested against the section blocks; the
                    // inner break only leaves the inner loop, so when several hit ids are section
                    // blocks, the last one in ids becomes the selection.
                    var ids = editor.GetSelectedItemIds(e.dX, e.dY);


                    bool find = false;
                    foreach (var id in ids)
                    {
                        foreach (var sxs in SectionAsixs)
                        {
                            if (sxs.MxID == id)
                            {
                                SetSectionBLL.SelectSection = sxs.Section;
                                find = true;
                                break;
                            }
                        }
                    }

                    // A click on empty space or on non-section entities deselects in both the BLL
                    // and the control.
                    if (!find)
                    {
                        SetSectionBLL.SelectSection = null;
                        CadEditor.AxMxDrawX.ClearCurrentSelect();
                    }
                }
            }

        }

        public void MoveSection()
        {
            movingSec = true;
            // The BLL receives the offset as (north, east) deltas. Example: point1 at (E 100, N
            // 200) and point2 snapped to (E 105, N 190) give MoveSection(-10, 5). The block is
            // redrawn only when the BLL reports success, and movingSec is reset whenever the
            // callback runs.
            CadEditor.GetTwoPoint((point1, point2, success) =>
            {
                if (success)
                {
                    // Only the target point is snapped to a nearby study point; the base point is
                    // used as picked.
                    SetAsNearestPointXY(point2);
                    if (SetSectionBLL.MoveSection(point2.Y - point1.Y, point2.X - point1.X))
                    {
                        ReDrawSection(SetSectionBLL.SelectSection);
                    }
                }
                movingSec = false;
            }, FormatHelper.GetWord("Select_moving_base_point_title"),
                FormatHelper.GetWord("SelectAfterMovePoint"));
        }

        void clearTempRectangleEdges()
        {

            // The first id stands for all four, since they are always assigned and cleared
            // together.
            if (tempRectangleEdgeId1 != null)
            {
                CadEditor.AxMxDrawX.Erase(tempRectangleEdgeId1.Value);
                CadEditor.AxMxDrawX.Erase(tempRectangleEdgeId2.Value);
                CadEditor.AxMxDrawX.Erase(tempRectangleEdgeId3.Value);
                CadEditor.AxMxDrawX.Erase(tempRectangleEdgeId4.Value);
                tempRectangleEdgeId1 = null;
                tempRectangleEdgeId2 = null;
                tempRectangleEdgeId3 = null;
                tempRectangleEdgeId4 = null;
            }
        }

        /// <summary>
        /// Returns the embedded editor; the class uses editor and CadEditor interchangeably.
        /// </summary>
        public Editor CadEditor
        {
            get
            {
                return editor;
            }
        }

        private void SetSectionByCad_SizeChanged(object sender, EventArgs e)
        {
            // The form has no border, so matching the form size makes the editor fill it.
            editor.Size = this.Size;
        }

        /// <summary>
        /// For each selected entity that is a section block, sets that section as SelectSection
        /// before awaiting SetSectionBLL.Delete().
        /// </summary>
        public async void DeleteSection()
        {
            
                List<long> ids = CadEditor.GetSelectedItemIds();


                foreach (long blockId in ids)
                {
                    foreach (SectionAsix sx in SectionAsixs)
                    {
                        if (sx.MxID == blockId)
                        {
                           SetSectionBLL.SelectSection = sx.Section;


                            // The section's study points are redrawn with no color, which gives
                            // them the default look again; this happens before the delete is
                            // awaited.
                            foreach (StudyPoint sp in SetSectionBLL.SelectSection.StudyPoints)
                            {
                                reDrawPoint(sp);
                            }


                            var result = await SetSectionBLL.Delete();
                            if (result)
                            {
                                editor.Clear(sx.MxID);
                                SectionAsixs.Remove(sx);
                                editor.AxMxDrawX.UpdateDisplay();
                            }

                            // The break also leaves the inner foreach before it resumes over
                            // SectionAsixs, which Remove may have modified; continuing that
                            // enumeration would throw.
                            break;

                        }
                    }
                }
            
        }

        /// <summary>
        /// Matches by ID rather than by reference, so a different Section object with the same ID
        /// still replaces the old block; the new block is appended to the end of SectionAsixs.
        /// </summary>
        public void ReDrawSection(Section section)
        {
            foreach (SectionAsix sx in SectionAsixs)
            {
                if (sx.Section.ID == section.ID)
                {
                    editor.Clear(sx.MxID);
                    SectionAsixs.Remove(sx);
                    break;
                }
            }
            DrawSection(section);
            editor.AxMxDrawX.UpdateDisplay();
        }

        public void Refresh(double PointDisplayWidth = 0.8)
        {
            // Markers and blocks are erased from the drawing while their ids are still in the
            // lists, and only then are the lists emptied.
            CadEditor.ClearPoints(Points.ToArray());
            Points.Clear();
            // Both the member entities and the block that groups them are cleared.
            SectionAsixs.ForEach(c => CadEditor.Clear(c.BlockIDs.ToArray()));
            SectionAsixs.ForEach(c => CadEditor.Clear(c.MxID));
            SectionAsixs.Clear();
            CadEditor.AxMxDrawX.ReDraw();        
            CadEditor.ClearDisplayBuffer();

            // Line width is a tenth of the point width: the default 0.8 gives 0.08.
            CadEditor.SpWidth = PointDisplayWidth;
            CadEditor.LineWidth = PointDisplayWidth / 10;

            foreach (StudyPoint p in SetSectionBLL.StudyPoints)
            {
                bool success = true;
                foreach (Section se in SetSectionBLL.SectionList)
                {
                    // Points that belong to any section are skipped here because DrawSection draws
                    // them in that section's color.
                    if (se.StudyPoints.Contains(p))
                    {
                        success = false;
                        break;
                    }
                }

                if (!success)
                {
                    continue;
                }

                // A point whose DrawPoint call fails is not tracked in Points.
                if (CadEditor.DrawPoint(new Cspoint() { POINT_NAME = p.POINT_NAME, Y = p.N, X = p.E, IsControlPoint = p.IsControlPoint, IsStation = p.IsStation }, out MyDrawPoint PdaPoint))
                {
                    Points.Add(PdaPoint);
                }
            }
            foreach (Section s in SetSectionBLL.SectionList)
            {
                DrawSection(s);
            }
            editor.ZoomAll();
        }

        /// <summary>
        /// Draws the given points in default colors and adds them to Points; unlike Refresh, it
        /// does not check section membership or existing markers.
        /// </summary>
        public void AppendMoreStudyPoints(List<StudyPoint> studyPoints)
        {
            foreach (StudyPoint p in studyPoints)
            {
                if (CadEditor.DrawPoint(new Cspoint() { POINT_NAME = p.POINT_NAME, Y = p.N, X = p.E, IsControlPoint = p.IsControlPoint, IsStation = p.IsStation }, out MyDrawPoint PdaPoint))
                {
                    Points.Add(PdaPoint);
                }
            }
        }

        public void PickUpSection()
        {
            isSettingSectionAxis = true;
            CadEditor.GetTwoPoint((point1, point2, success) =>
            {
                if (success)
                {
                    // Both picked points snap to study points; their names go to StartName and
                    // EDirPointName, and are empty when no point was close enough.
                    var startName = SetAsNearestPointXY(point1);
                    var endName = SetAsNearestPointXY(point2);

                    SetSectionBLL.StartName = startName;
                    SetSectionBLL.EDirPointName = endName;

                    // Add takes (N1, E1, N2, E2); on success the last entry of SectionList is
                    // drawn.
                    if (SetSectionBLL.Add(point1.Y, point1.X, point2.Y, point2.X))
                    {
                        DrawSection(SetSectionBLL.SectionList[SetSectionBLL.SectionList.Count - 1]);
                    }
                   
                }
                // The preview is erased and the flag reset whenever the callback runs, whether or
                // not picking succeeded.
                clearTempRectangleEdges();
                isSettingSectionAxis = false;
            },
            FormatHelper.GetWord("ChooseBasePointForTitle"),
            FormatHelper.GetWord("Select_X_axis_direction_title"));
        }

        public void CallRuler()
        {
            CadEditor.CallRuler();
        }

        public void OuputDwg()
        {
            SaveFileDialog sd = new SaveFileDialog();
            // The filter label is "DWG" joined to a localized word.
            sd.Filter = "DWG" + FormatHelper.GetWord("File") + "|*.dwg";
            if (sd.ShowDialog() == DialogResult.OK)
            {
                
                CadEditor.OutputDwg(sd.FileName);
            }
        }


        private void AxMxDrawX_ImplementCommandEvent(object sender, _DMxDrawXEvents_ImplementCommandEventEvent e)
        {
            short commandId = e.iCommandId;
        }

        /// <summary>
        /// Moves the point onto the first study point, in SetSectionBLL.StudyPoints order, whose
        /// AngCoordCaculater.GetHD value is under twice SpWidth; this is the first point in range,
        /// not the closest. With SpWidth 0.8 the range is 1.6. If no point is in range, the point
        /// is left unchanged.
        /// </summary>
        void SetAsNearestPointXY(MxDrawPoint point)
        {
            foreach (StudyPoint p in SetSectionBLL.StudyPoints)
            {
                if (AngCoordCaculater.GetHD(p.N, p.E, point.y, point.x) < CadEditor.SpWidth * 2)
                {
                    point.y = p.N;
                    point.x = p.E;
                    break;
                }
            }
        }

        /// <summary>
        /// Same matching as the overload above, and also returns the matched point's POINT_NAME, or
        /// string.Empty when none is in range.
        /// </summary>
        string SetAsNearestPointXY(Point point)
        {
            foreach (StudyPoint p in SetSectionBLL.StudyPoints)
            {
                if (AngCoordCaculater.GetHD(p.N, p.E, point.Y, point.X) < CadEditor.SpWidth * 2)
                {
                    point.Y = p.N;
                    point.X = p.E;
                    return p.POINT_NAME;
                }
            }
            return string.Empty; ;
        }

        /// <summary>
        /// One entry per drawn section, pairing the block id (MxID) and member entity ids with the
        /// Section.
        /// </summary>
        public List<SectionAsix> SectionAsixs
        {
            get;
        } = new List<SectionAsix>();

        /// <summary>
        /// Drawn point markers; reDrawPoint finds them by POINT_NAME.
        /// </summary>
        public List<MyDrawPoint> Points { get; } = new List<MyDrawPoint>();

        void DrawSection(Section section)
        {
            // Seeding Random with the section's position in SectionList gives the same color each
            // time that section is redrawn, as long as its position stays the same. Next(0, 255)
            // yields 0 to 254 per channel.
            int index = SetSectionBLL.SectionList.IndexOf(section);
            Random random = new Random(index);
            var color = Color.FromArgb(random.Next(0, 255), random.Next(0, 255), random.Next(0, 255));

            // Line runs from the section's begin to its end and is labelled N'; XAsix runs from
            // the begin to GetCoordinateOfXAxis and is labelled E' with the section name.
            MyDrawLine Line = new MyDrawLine
            {
                Point1Coord = new MyDrawPoint(new Cspoint() { Y = section.BeginN, X = section.BeginE }),
                Point2Coord = new MyDrawPoint(new Cspoint() { Y = section.EndN, X = section.EndE }),

            };

            var XAxisPoint = section.GetCoordinateOfXAxis();
            MyDrawLine XAsix = new MyDrawLine
            {
                Point1Coord = new MyDrawPoint(new Cspoint() { Y = section.BeginN, X = section.BeginE }),
                Point2Coord = new MyDrawPoint(new Cspoint() { Y = XAxisPoint.N, X = XAxisPoint.E }),
            };


            CadEditor.DrawArrowLine(Line,CadEditor.AddLayerWhileNoExisted("section",color));
            CadEditor.DrawArrowLine(XAsix, CadEditor.AddLayerWhileNoExisted("section", color));
            SectionAsix sectionAsix = new SectionAsix() { Section = section };
            sectionAsix.BlockIDs.Add(XAsix.MxID);
            sectionAsix.BlockIDs.Add(Line.MxID);
            // Labels sit SpWidth to the right of and above each arrow tip, with text height
            // SpWidth.
            sectionAsix.BlockIDs.Add(CadEditor.AxMxDrawX.DrawText(Line.ArrowTip.Point.X + CadEditor.SpWidth, Line.ArrowTip.Point.Y + CadEditor.SpWidth, "N'", CadEditor.SpWidth, CadEditor.SpWidth, 0, 0));
            sectionAsix.BlockIDs.Add(CadEditor.AxMxDrawX.DrawText(XAsix.ArrowTip.Point.X + CadEditor.SpWidth, XAsix.ArrowTip.Point.Y + CadEditor.SpWidth, $"E' {section.NAME}", CadEditor.SpWidth, CadEditor.SpWidth, 0, 0));
            // The four entities are grouped into a block named after the section; its id, MxID, is
            // what mouse clicks and DeleteSection match against.
            sectionAsix.MxID = CadEditor.MakeEntitysToBlock(section.NAME, false, sectionAsix.BlockIDs.ToArray());
            SectionAsixs.Add(sectionAsix);

            // The section's study points are redrawn in the section color.
            foreach (StudyPoint sp in section.StudyPoints)
            {
                reDrawPoint(sp, color);
            }

            CadEditor.AxMxDrawX.UpdateDisplay();
        }

        /// <summary>
        /// Replaces the first marker with the same POINT_NAME with a fresh one; a null color leaves
        /// the editor's default coloring. The new marker is tracked only when DrawPoint succeeds.
        /// </summary>
        void reDrawPoint(StudyPoint p, Color? color = null)
        {
            MyDrawPoint CadPoint = Points.Find(t => t.Point.POINT_NAME == p.POINT_NAME);
            if (CadPoint != null)
            {
                CadEditor.ClearPoints(CadPoint);
                Points.Remove(CadPoint);
            }
            if (CadEditor.DrawPoint(new Cspoint() { POINT_NAME = p.POINT_NAME, Y = p.N, X = p.E, IsControlPoint = p.IsControlPoint, IsStation = p.IsStation }, out MyDrawPoint drawnPoint, color))
            {
                Points.Add(drawnPoint);
            }
        }
     

     



        private void Frm_SetSectionByCad_Load(object sender, EventArgs e)
        {

        }

        private void num_DisplaySize_ValueChanged(object sender, EventArgs e)
        {

        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The editor is anchored to all four sides; SpWidth 2 and LineWidth 0.1 are starting
        /// values until Refresh sets them from the display width.
        /// </summary>
        private void InitializeComponent()
        {
            this.editor = new TraverseMxCadEditor.Editor();
            this.SuspendLayout();
            // 
            // editor
            // 
            this.editor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editor.BackColor = System.Drawing.Color.Black;
            this.editor.LineWidth = 0.1D;
            this.editor.Location = new System.Drawing.Point(0, 0);
            this.editor.Margin = new System.Windows.Forms.Padding(0);
            this.editor.Name = "editor";
            this.editor.Size = new System.Drawing.Size(1187, 687);
            this.editor.SpWidth = 2D;
            this.editor.TabIndex = 0;
            // 
            // SetSectionByCad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1187, 687);
            this.Controls.Add(this.editor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SetSectionByCad";
            this.Text = "Frm_SetSectionByCad";
            this.Load += new System.EventHandler(this.Frm_SetSectionByCad_Load);
            this.ResumeLayout(false);

        }

        private TraverseMxCadEditor.Editor editor;
    }
}
