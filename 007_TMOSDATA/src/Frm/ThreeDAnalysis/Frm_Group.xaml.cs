/*
 * Window for editing the point groups held by ThreeDAnalysisBLL: adding and removing groups,
 * adding and removing members of the selected group, and building one group from several selected
 * groups. Each button handler gathers input from the list controls or a child dialog and forwards
 * it to a single BLL method. The two member-list handlers do nothing while BLL.SelectGroup is
 * null. Picking members on the map is left entirely to OnPickUpOnMapCallBack.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using MyUiLibrary.WPF;
using QuariLor;
using TMOS;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_Group.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Group : Window
    {
        public TMOS_BLL.DataBrowseBLL.ThreeDAnalysisBLL BLL { get; set; }
        public List<string> FitTypes
        {
            get
            {
                return fitTypes;
            }
        }
        /// <summary>
        /// Static, so the localized names are fetched through FormatHelper.GetWord once, when the
        /// type is first initialized, and the same list is shared by every instance.
        /// </summary>
        private static List<string> fitTypes = new List<string>
        {
            { FormatHelper.GetWord("Circle") },
            { FormatHelper.GetWord("Ellipse") },
            { FormatHelper.GetWord("Plane")},
            { FormatHelper.GetWord("Tunnel")},
            { FormatHelper.GetWord("Line")}
        };
        public Frm_Group(TMOS_BLL.DataBrowseBLL.ThreeDAnalysisBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        public Frm_Group()
        {
            InitializeComponent();
        }
        private void btn_removeGroup_Click(object sender, RoutedEventArgs e)
        { 
            BLL.RemoveGroup(); 
        }

        private void btn_addGroup_Click(object sender, RoutedEventArgs e)
        {
            Frm_InputString frm = new Frm_InputString() { Title = FormatHelper.GetWord("Name")};
            // ShowDialog returns a nullable bool and GetValueOrDefault treats null as false, so
            // only a confirmed dialog adds the group.
            if (frm.ShowDialog().GetValueOrDefault())
            {
                BLL.AddGroup(frm.InputString);
            }
        }


        private void btn_removeMember_Click(object sender, RoutedEventArgs e)
        {
            if(BLL.SelectGroup == null) { return; }
            List<ThreeDPointGroupMember> sortList = new List<ThreeDPointGroupMember>();
            // Only selected rows that are ThreeDPointGroupMember instances are collected and other
            // items are skipped, so RemoveMember may receive an empty list.
            for (int i= 0;i<gd_members.SelectedItems.Count; i++)
            {
                ThreeDPointGroupMember thr = gd_members.SelectedItems[i] as ThreeDPointGroupMember;
                if (thr != null) { sortList.Add(thr); }
            }
            BLL.RemoveMember(sortList); 
        }

        private void btn_addMember_Click(object sender, RoutedEventArgs e)
        {
            if(BLL.SelectGroup == null) { return; }
            Frm_SelectStudyPoints frm = new Frm_SelectStudyPoints(BLL.GetSelectableSps());
            if (frm.ShowDialog().GetValueOrDefault())
            {
                BLL.AddGroupMember(frm.SelectPoints);
            }
        }

        /// <summary>
        /// While unset, the pick button does nothing.
        /// </summary>
        public Action OnPickUpOnMapCallBack { get; set; }
        private void btn_addMemberByPick_Click(object sender, RoutedEventArgs e)
        {
            if(OnPickUpOnMapCallBack!=null)
            {
                OnPickUpOnMapCallBack();
            }
        }

        private void btn_addByMultGroup_Click(object sender, RoutedEventArgs e)
        {
            List<ThreeDPointGroup> selectGroups = new List<ThreeDPointGroup>();
        
            for (int i = 0; i < list_Group.SelectedItems.Count; i++)
            {
                ThreeDPointGroup thr = list_Group.SelectedItems[i] as ThreeDPointGroup;
                if (thr != null) { selectGroups.Add(thr); }
            }
            // Topmost is cleared only while the name dialog is open and set back to true
            // afterwards whether or not it was confirmed. selectGroups is passed on even when it
            // is empty.
            Topmost = false;
            Frm_InputString frm = new Frm_InputString() { Title = FormatHelper.GetWord("Name") };
            if (frm.ShowDialog().GetValueOrDefault())
            {
                BLL.AddGroupByMultGroup(selectGroups,frm.InputString);
            }
            Topmost = true;
            
        }
    }
}
