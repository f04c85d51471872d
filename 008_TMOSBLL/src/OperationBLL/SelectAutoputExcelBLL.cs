/*
 * Backs a screen that lists which Excel reports are registered for automatic export under a TMOS
 * setting. The constructor reads the opening database from DBSetting, binds an AutoReportRegistBLL
 * to it with this object's broadcaster, and collects every exportable report name by reflection.
 * Assigning TMOSSetting loads that setting's registrations and syncs RemoveNullRow. AddNew and
 * Delete change the database first and only mirror a successful change into AutoOutPutReports.
 * TMOSSetting must be assigned before AddNew or a RemoveNullRow change, because both read it.
 */
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using TMOS_BLL.ExcelReport;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class SelectAutoputExcelBLL : MsgBroadcaster
    {
        private AutoReportRegistBLL abll;
        private bool removeNullRow;
        public bool RemoveNullRow
        {
            get { return removeNullRow; }
            set
            {
                // Only a real change is saved and announced. When the TMOSSetting setter copies a
                // differing flag, this writes the same value back into the setting and saves it.
                if (removeNullRow != value)
                {
                    removeNullRow = value;
                    TMOSSetting.RemoveDBNullRow = value;
                    new TMOSSettingBLL(OpenningDB).Update(TMOSSetting);
                    risPropertyChanged("RemoveNullRow");
                }
            }
        }
        private TMOSSetting tmosSetting;
        public TMOSSetting TMOSSetting
        {
            get { return tmosSetting; }
            set
            {
                tmosSetting = value;
                // Loaded registrations are appended without clearing, so assigning a second
                // setting adds its entries to the ones already listed.
                if (abll.List(m => m.SettingName == value.Name, out List<AutoReportRegist> autos))
                {
                    AutoOutPutReports.AddRange(autos);
                }
                RemoveNullRow = value.RemoveDBNullRow;
            }
        }
        private AutoReportRegist selectAutoOutPutReport;
        public  AutoReportRegist SelectAutoOutPutReport
        {
            get { return selectAutoOutPutReport; }
            set
            {
                // A null value, or one that Equals the current selection, is ignored, so this
                // property cannot clear the selection.
                if (value != null && !value.Equals(selectAutoOutPutReport))
                {
                    selectAutoOutPutReport = value;
                    risPropertyChanged("SelectAutoOutPutReport");
                }
            }
        }
        private ObservableRangeCollection<AutoReportRegist> autoOutPutReports;
        public ObservableRangeCollection<AutoReportRegist> AutoOutPutReports
        {
            get => autoOutPutReports;
            set
            {
                autoOutPutReports = value;
                risPropertyChanged("AutoOutPutReports");
            }
        }
        private ObservableRangeCollection<string> allAutoOutPutReports;
        public ObservableRangeCollection<string> AllAutoOutPutReports
        {
            get => allAutoOutPutReports;
            set
            {
                allAutoOutPutReports = value;
                risPropertyChanged("AllAutoOutPutReports");
            }
        }
        public SelectAutoputExcelBLL()
        {
            // The selection starts as a blank registration rather than null.
            selectAutoOutPutReport = new AutoReportRegist();
            autoOutPutReports = new ObservableRangeCollection<AutoReportRegist>();
            allAutoOutPutReports = new ObservableRangeCollection<string>();
            // This must come before the AutoReportRegistBLL is created, because that object is
            // built from OpenningDB.
            openningDB = DBSetting.GetSetting().OpeningDB;
            abll = new AutoReportRegistBLL(OpenningDB)
            {
                MsgBroadCast = risMsgBroadCast
            };
            GetAutoOutputExcel();
        }

        private string selectReportName;
        public string SelectReportName
        {
            get { return selectReportName; }
            set { selectReportName = value; }
        }

        public void AddNew()
        {
            // An empty name or a name already in the list is skipped, so each report appears at
            // most once for the setting.
            if (string.IsNullOrEmpty(SelectReportName))
            {
                return;
            }
            if (autoOutPutReports.Exists(a => a.ReportName == SelectReportName))
            {
                return;
            }
            var newReport = new AutoReportRegist()
            {
                SettingName = TMOSSetting.Name,
                ReportName = SelectReportName,
                SettingId = TMOSSetting.ID,
            };
            // The new entry is shown only if the database insert reports success.
            if (abll.Add(newReport))
            {
                AutoOutPutReports.Add(newReport);
            }
        }
        public void Delete()
        {
            if (selectAutoOutPutReport == null)
            {
                return;
            }
            // Rows are matched by both setting name and report name, and the selected object is
            // then removed from the shown list.
            if (abll.Delete(m => m.SettingName == SelectAutoOutPutReport.SettingName && m.ReportName == SelectAutoOutPutReport.ReportName))
            {
                AutoOutPutReports.Remove(SelectAutoOutPutReport);
            }
        }
        private string openningDB;
        public string OpenningDB
        {
            get { return openningDB; }
            set { openningDB = value; }
        }
        /// <summary>
        /// 获取所有能自动导出到Excel的类
        /// </summary>
        private void GetAutoOutputExcel()
        {
            // The DLL is loaded by file name from the application's base directory, not from types
            // already loaded.
            var assembly = Assembly.LoadFrom(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "T-MOS.BLL.dll"));
            var types = assembly.GetTypes();
            foreach (var type in types)
            {
                // The interface is matched by name, and each match must have a parameterless
                // constructor. The instance is only used to read its Name and is then dropped.
                if (type.GetInterface("IAutoOutExcel") != null)
                {
                    if (Activator.CreateInstance(type) is IAutoOutExcel excel)
                    {
                        AllAutoOutPutReports.Add(excel.Name);
                    }
                }
            }
        }
    }
}
