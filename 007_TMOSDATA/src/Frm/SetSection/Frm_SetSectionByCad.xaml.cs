/*
 * Hosts one of two section-setting views inside grid_cad and passes the window's buttons to it
 * through the ISetSectionByCad field, so each handler works the same whichever view was chosen.
 * The constructor picks the view by CadType. With 1 it embeds a Windows Forms SetSectionByCad and
 * relays its editor's ruler length into the bindable RulerLenght property. With any other value it
 * adds a WPF Uc_SetSectionByCad. Actions that change data go to SetSectionBLL first, and the view
 * is then refreshed or redrawn.
 */
using JalvoNo;
using HelixToolkit.Wpf;
using MathNet.Numerics;
using MyUiLibrary.WPF;
using QuariLor;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Media.Media3D;
using VELVIVIK.Page;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using Window = System.Windows.Window;

namespace TMOS_DATA.Frm.SetSection
{
    /// <summary>
    /// Frm_SetSectionByCad.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetSectionByCad : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the constructor that takes a SetSectionBLL, and every button handler calls
        /// through it. When CadType is 1 it holds the SetSectionByCad form, and
        /// CadEditorPropertiesChanged relies on that when it casts back to that type.
        /// </summary>
        private ISetSectionByCad SetSectionByCad;
        private string rulerLenght;
        /// <summary>
        /// Size handed to every Refresh call on the view; starts at 0.8.
        /// </summary>
        private double pointSize = 0.8;

        public double PointSize
        {
            get { return pointSize; }
            set {
                if (pointSize != value)
                {
                    pointSize = value;
                }
            }
        }

        public SetSectionBLL BLL
        {
            get;
            set;
        }

        /// <summary>
        /// InitializeComponent must run before grid_cad and S_Size are touched. BLL is stored
        /// first, so the chosen view and the dialogs opened later share this same SetSectionBLL.
        /// </summary>
        public Frm_SetSectionByCad(SetSectionBLL bLL, int CadType = 0)
        {
            BLL = bLL;
            InitializeComponent();
            this.SetRenderMode();
            if (CadType == 1)
            {

                // TopLevel must be false before a Form can be placed as a child control inside the
                // WindowsFormsHost.
                SetSectionByCad view = new(BLL)
                {
                    TopLevel = false
                };

                // Only this branch subscribes, so the casts to SetSectionByCad inside the handler
                // always meet that type.
                view.CadEditor.PropertyChanged += CadEditorPropertiesChanged;

                this.SetSectionByCad = view;

                grid_cad.Children.Add(new WindowsFormsHost
                {
                    Child = view
                });
                // The size control is shown only for the Windows Forms view; in the other branch
                // it keeps its XAML visibility.
                S_Size.Visibility = Visibility.Visible;
            }
            else
            {
                // The WPF control receives the BLL through a property rather than a constructor
                // argument.
                Uc_SetSectionByCad uc_SetSectionBy = new Uc_SetSectionByCad();
                uc_SetSectionBy.SetSectionBLL = bLL;

                this.SetSectionByCad = uc_SetSectionBy;
                grid_cad.Children.Add(uc_SetSectionBy);
            }

        }

        public Frm_SetSectionByCad()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the editor's ruler length into RulerLenght with four decimals, so 12.34567
        /// becomes "12.3457"; a null length clears the text. Other property names are ignored.
        /// </summary>
        private void CadEditorPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(TraverseMxCadEditor.Editor.RulerLenght):
                    if (((SetSectionByCad)SetSectionByCad).CadEditor.RulerLenght.HasValue)
                    {
                        RulerLenght = ((SetSectionByCad)SetSectionByCad).CadEditor.RulerLenght.Value.ToString("F4");
                    }
                    else
                    {
                        RulerLenght = "";
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The first draw happens on Loaded, once the hosted view is in the visual tree.
        /// </summary>
        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            SetSectionByCad.Refresh(PointSize);
        }

        private void btn_DeleteSection_Click(object sender, RoutedEventArgs e)
        {
            SetSectionByCad.DeleteSection();
        }

        private void btn_AddSection_Click(object sender, RoutedEventArgs e)
        {
            // Picking on the view starts only if the add dialog returns true; cancelling leaves
            // everything unchanged.
            if (new Frm_AddSectionSet(BLL).ShowDialog() == true)
            {
                SetSectionByCad.PickUpSection();
            }
        }

        private void btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            SetSectionByCad.Refresh(PointSize);
        }

        private void btn_AutoSetTunnelSection_Click(object sender, RoutedEventArgs e)
        {
            // Asks for a diameter, prefilled with 6. If the text does not parse as a double,
            // nothing is set and no refresh happens.
            Frm_InputString inputString = new Frm_InputString()
            {
                Title = FormatHelper.GetWord("SectionDiameter"),
                InputString = "6"
            };

            if (inputString.ShowDialog() == true)
            {
                if (double.TryParse(inputString.InputString, out double dia))
                {
                    BLL.AutoSetTunnelSection(dia);
                    SetSectionByCad.Refresh(PointSize);
                }
            }
        }

        private void btn_CallRluer_Click(object sender, RoutedEventArgs e)
        {
            SetSectionByCad.CallRuler();
        }

        /// <summary>
        /// Every assignment raises PropertyChanged, even when the text is unchanged.
        /// </summary>
        public string RulerLenght
        {
            get { return rulerLenght; }
            set { rulerLenght = value;risPropertyChanged(nameof(RulerLenght)); }
        }


        private void risPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void btn_flip_Click(object sender, RoutedEventArgs e)
        {
            // The view redraws BLL.SelectSection only when Flip returns true; otherwise nothing is
            // redrawn.
            if (BLL.Flip())
            {
                SetSectionByCad.ReDrawSection(BLL.SelectSection);
            }
        }

        private void btn_move_Click(object sender, RoutedEventArgs e)
        {
            SetSectionByCad.MoveSection();
        }

        private void btn_outputDwg_Click(object sender, RoutedEventArgs e)
        {
            SetSectionByCad.OuputDwg();
        }

        private void btn_AppendMoreSp_Click(object sender, RoutedEventArgs e)
        {
            // The study points returned by the BLL are handed to the view to be drawn.
            List<StudyPoint> studyPoints = BLL.AppendMoreStudyPoint();
            SetSectionByCad.AppendMoreStudyPoints(studyPoints);
        }

        private void btn_AutoSetFoundationPitSection_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the tunnel case: the BLL sets the sections, then the view is
            // refreshed with the current PointSize.
            BLL.AutoSetFoundationPitSection();
            SetSectionByCad.Refresh(PointSize);
        }

    }
}
